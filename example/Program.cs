/*
 * Builds a small UIStack scene by hand and drives it through the Host stub. Objects are made and
 * parented, serialized fields are filled with Host.Set, and time passes only when Frames calls
 * Host.Frame. The canvas stays inactive during assembly, so Awake and OnEnable for the whole tree
 * run together at canvas.SetActive(true). Each click is followed by frames before results are
 * logged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using USharp.UI;

/// <summary>
/// Plays Unity's part for one small scene: a UIStack with Home and Settings, stack buttons and a
/// ToggleButton, then clicks push, the toggle and pop with frames between.
/// </summary>
public static class Program {
	/// <summary>
	/// A new object starts as a root of the active scene; a non-null parent moves it under that
	/// parent, while null leaves it a root.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active = true) {
		var go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent;
		return go;
	}

	static void Frames(int count) {
		for (int i = 0; i < count; ++i) {
			Host.Frame(0.05f);
		}
	}

	public static void Main() {
		SceneManager.LoadSceneAsync("Main", LoadSceneMode.Single);
		// Four frames are needed: the load's progress climbs to 0.3, 0.6 and 0.9, and only the
		// fourth step creates Main and makes it active. Without that, new GameObjects would have
		// no active scene to join.
		Frames(4);
		var canvas = Make("Canvas", null, false);
		var stackObject = Make("Stack", canvas.transform);
		var stack = stackObject.AddComponent<UIStack>();
		// Fields are matched by name up the class chain, so a misspelt name throws
		// MissingFieldException; OnAfterDeserialize then runs on components that implement it.
		Host.Set(stack, ("_id", "main"), ("_defaultViewName", "Home"));
		var home = Make("Home", stackObject.transform);
		home.AddComponent<UIView>();
		var settings = Make("Settings", stackObject.transform);
		settings.AddComponent<UIView>();

		var push = Make("PushSettings", home.transform);
		push.AddComponent<Button>();
		Host.Set(push.AddComponent<UIStackActionButton>(), ("_action", UIStackActionButton.Action.Push),
			("_pushViewName", "Settings"), ("_pushMode", PushMode.Replace));
		var pop = Make("Pop", settings.transform);
		pop.AddComponent<Button>();
		Host.Set(pop.AddComponent<UIStackActionButton>(), ("_action", UIStackActionButton.Action.Pop));

		var toggle = Make("Toggle", settings.transform);
		var toggleImage = toggle.AddComponent<Image>();
		toggle.AddComponent<Button>();
		var knob = Make("Knob", toggle.transform).AddComponent<Image>();
		var onPosition = Make("On", toggle.transform).transform;
		onPosition.localPosition = new Vector3(20, 0, 0);
		var offPosition = Make("Off", toggle.transform).transform;
		offPosition.localPosition = new Vector3(-20, 0, 0);
		var toggleButton = toggle.AddComponent<ToggleButton>();
		Host.Set(toggleButton, ("_toggle", knob), ("_onText", Make("OnText", toggle.transform).AddComponent<Text>()),
			("_offText", Make("OffText", toggle.transform).AddComponent<Text>()),
			("onPosition", onPosition), ("offPosition", offPosition),
			("_onColor", new Color(0, 1, 0)), ("_offColor", new Color(0.5f, 0.5f, 0.5f)));
		toggleButton.onAction.AddListener(() => Debug.Log("Toggle on"));
		toggleButton.offAction.AddListener(() => Debug.Log("Toggle off"));

		canvas.SetActive(true);
		Frames(1);
		Debug.Log("Click PushSettings");
		Host.Click(push);
		Frames(6);
		Debug.Log("Click Toggle");
		Host.Click(toggle);
		Frames(6);
		Debug.LogFormat("Toggle isOn = {0}, knob at {1}, colour {2}", toggleButton.isOn, knob.rectTransform.anchoredPosition, toggleImage.color);
		Debug.Log("Click Pop");
		Host.Click(pop);
		Frames(1);
		Debug.LogFormat("Home shown = {0}, Settings shown = {1}", home.activeSelf, settings.activeSelf);
	}
}
