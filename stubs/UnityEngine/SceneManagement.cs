// Stand-in for the Unity engine (not Unity's code): scenes with no scene files. A scene loads
// empty over a few frames, and a host fills it from sceneLoaded. See README.md.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public class Scene {
		internal List<GameObject> roots = new List<GameObject>();

		internal Scene(string name, bool isLoaded) {
			this.name = name;
			this.isLoaded = isLoaded;
		}

		public string name { get; }
		public bool isLoaded { get; internal set; }
		public GameObject[] GetRootGameObjects() { return roots.ToArray(); }
	}

	public static class SceneManager {
		internal static List<Scene> loaded = new List<Scene>();
		/// <summary>Holds DontDestroyOnLoad roots; not counted in sceneCount.</summary>
		internal static Scene dontDestroyOnLoad = new Scene("DontDestroyOnLoad", true);
		static Scene _active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetSceneAt(int index) { return loaded[index]; }
		public static Scene GetActiveScene() { return _active; }

		/// <summary>A scene that is not loaded gives one whose isLoaded is false.</summary>
		public static Scene GetSceneByName(string name) {
			return loaded.Find(s => s.name == name) ?? new Scene(name, false);
		}

		public static bool SetActiveScene(Scene scene) {
			if (!scene.isLoaded) return false;
			_active = scene;
			return true;
		}

		/// <summary>Single unloads every other scene and makes the new one active; Additive leaves
		/// the active scene as it was.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
			return new AsyncOperation(() => {
				if (mode == LoadSceneMode.Single) {
					foreach (var other in loaded.ToArray()) Unload(other);
				}
				var scene = new Scene(sceneName, true);
				loaded.Add(scene);
				if (_active == null) _active = scene;
				sceneLoaded?.Invoke(scene, mode);
			});
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) {
			var scene = GetSceneByName(sceneName);
			return new AsyncOperation(() => Unload(scene));
		}

		/// <summary>Destroys the scene's objects; when the active scene goes another loaded one
		/// becomes active.</summary>
		static void Unload(Scene scene) {
			foreach (var root in scene.GetRootGameObjects()) Host.DestroyNow(root);
			loaded.Remove(scene);
			scene.isLoaded = false;
			if (_active == scene) _active = loaded.Count > 0 ? loaded[0] : null;
			sceneUnloaded?.Invoke(scene);
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene) {
			go.transform.Detach();
			go._rootScene = scene;
			scene.roots.Add(go);
		}
	}
}
