using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's world is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers that play Unity's part: a fresh scene, frames, objects, and the console log.
/// </summary>
static class World {
	static int _scenes;

	/// <summary>Loads a new empty scene Single, so the objects of earlier tests are gone.</summary>
	public static Scene Fresh() {
		SceneManager.LoadSceneAsync("Test" + ++_scenes, LoadSceneMode.Single);
		Frames(4);
		return SceneManager.GetActiveScene();
	}

	public static void Frames(int count, float deltaTime = 0.05f) {
		for (int i = 0; i < count; ++i) {
			Host.Frame(deltaTime);
		}
	}

	public static GameObject Make(string name, GameObject parent = null, bool active = true) {
		var go = new GameObject(name);
		go.SetActive(active);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		return go;
	}

	/// <summary>What the action prints to the console, where the stand-in logs.</summary>
	public static string Log(Action action) {
		var old = Console.Out;
		var text = new StringWriter();
		Console.SetOut(text);
		try {
			action();
		} finally {
			Console.SetOut(old);
		}
		return text.ToString();
	}
}

/// <summary>A behaviour to run a test's coroutines on.</summary>
public class Runner : MonoBehaviour { }
