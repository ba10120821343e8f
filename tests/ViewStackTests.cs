/*
 * Checks UIStack: the view history that PushView and PopView keep in Additive and Replace modes,
 * UIStackActionButton clicks, the show and hide events sent to IUIEventListener components, and
 * UnloadStrategy destroying views. MakeStack builds the stack and its views under an inactive
 * canvas, so they are configured before they start. Start then activates the canvas and runs one
 * frame.
 */
using System;
using System.Collections.Generic;
using CynoVik;
using UnityEngine;
using UnityEngine.UI;
using USharp.UI;
using Xunit;

/// <summary>Records the UI events a view sends to its listeners.</summary>
public class EventRecorder : MonoBehaviour, IUIEventListener {
	public List<string> events = new List<string>();
	public Action<UIEvent> onEvent;

	/// <summary>
	/// Stores name:type so the order can be checked; onEvent lets a test act while the event is
	/// still being delivered, as the push from OnShowEnd does.
	/// </summary>
	public void OnUIEvent(UIEvent evt) {
		events.Add(name + ":" + evt.type);
		if (onEvent != null) {
			onEvent(evt);
		}
	}
}

public class ViewStackTests {
	/// <summary>A stack under an inactive canvas, its first view the default, as a scene holds it.</summary>
	static UIStack MakeStack(string id, params string[] views) {
		World.Fresh();
		var stack = World.Make("Stack", World.Make("Canvas", null, false)).AddComponent<UIStack>();
		Host.Set(stack, ("_id", id), ("_defaultViewName", views[0]));
		foreach (var view in views) {
			// Each view is a child of the stack; the first name given was set as the default.
			World.Make(view, stack.gameObject).AddComponent<UIView>();
		}
		return stack;
	}

	static GameObject View(UIStack stack, string name) {
		return stack.transform.Find(name).gameObject;
	}

	static void Start(UIStack stack) {
		stack.transform.parent.gameObject.SetActive(true);
		World.Frames(1);
	}

	static GameObject ActionButton(GameObject view, UIStackActionButton.Action action, string viewName = null) {
		var go = World.Make("Button", view);
		go.AddComponent<Button>();
		Host.Set(go.AddComponent<UIStackActionButton>(), ("_action", action), ("_pushViewName", viewName), ("_pushMode", PushMode.Replace));
		return go;
	}

	[Fact]
	public void ButtonsPushAndPopTheStackAboveThem() {
		var stack = MakeStack("job", "Home", "Settings");
		var recorder = View(stack, "Settings").AddComponent<EventRecorder>();
		var push = ActionButton(View(stack, "Home"), UIStackActionButton.Action.Push, "Settings");
		var pop = ActionButton(View(stack, "Settings"), UIStackActionButton.Action.Pop);
		Start(stack);
		Assert.True(View(stack, "Home").activeSelf);
		Assert.False(View(stack, "Settings").activeSelf);

		Host.Click(push);
		Assert.False(View(stack, "Home").activeSelf);
		Assert.True(View(stack, "Settings").activeSelf);
		Assert.Equal("Settings", stack.GetViewName(0));
		Assert.Equal("Home", stack.GetViewName(1));
		World.Frames(1);

		Host.Click(pop);
		Assert.True(View(stack, "Home").activeSelf);
		Assert.False(View(stack, "Settings").activeSelf);
		Assert.False(stack.hasPreView);
		// Settings is hidden once at startup, shown on the push and hidden on the pop, each time
		// with Begin before End.
		Assert.Equal(new[] {
			"Settings:OnHideBegin", "Settings:OnHideEnd", "Settings:OnShowBegin", "Settings:OnShowEnd",
			"Settings:OnHideBegin", "Settings:OnHideEnd" }, recorder.events);
	}

	[Fact]
	public void StackRulesAndErrors() {
		var stack = MakeStack("rules", "A", "B", "C");
		Start(stack);
		Assert.Same(stack, UIStack.Find("rules"));
		Assert.Null(UIStack.Find("unknown"));
		Assert.Throws<Exception>(() => stack.FindView("Missing"));

		// Additive keeps the current view shown; Replace hides it. Both remember it.
		stack.PushView("B", PushMode.Additive);
		Assert.True(View(stack, "A").activeSelf);
		stack.PushView("C", PushMode.Replace);
		Assert.False(View(stack, "B").activeSelf);
		// The history from current down is C, B, A: 1 gives the previous view B, and -1 gives the
		// oldest, A.
		Assert.Equal("A", stack.GetViewName(-1));
		Assert.Equal("B", stack.GetViewName(1));

		// A view moved to another parent leaves the history and hides.
		var moved = View(stack, "B");
		moved.SetActive(true);
		// Moving B out of the stack hides it and drops it from the history, so the pop skips B and
		// returns A.
		moved.transform.parent = null;
		Assert.False(moved.activeSelf);
		Assert.Equal("A", stack.PopView());
		Assert.False(View(stack, "C").activeSelf);
		Assert.True(View(stack, "A").activeSelf);

		// With no earlier view, pop hides the current one and gives null.
		Assert.Null(stack.PopView());
		Assert.False(View(stack, "A").activeSelf);

		// A listener may push another view while its own view is shown.
		View(stack, "C").AddComponent<EventRecorder>().onEvent = evt => {
			if (evt.type == UIEventType.OnShowEnd) {
				// Pushing from inside C's OnShowEnd leaves both views shown, with C as the
				// previous view.
				stack.PushView("A", PushMode.Additive);
			}
		};
		stack.PushView("C", PushMode.Replace);
		Assert.True(View(stack, "A").activeSelf);
		Assert.True(View(stack, "C").activeSelf);
		Assert.Equal("C", stack.GetViewName(1));
	}

	/// <summary>
	/// Adds an UnloadStrategy with the given mode, first adding a UIPage when page is set.
	/// </summary>
	static void Strategy(GameObject view, UnloadStrategy.Strategy strategy, bool page) {
		if (page) {
			view.AddComponent<UIPage>();
		}
		Host.Set(view.AddComponent<UnloadStrategy>(), ("_strategy", strategy));
	}

	[Fact]
	public void UnloadStrategyDestroysAHiddenView() {
		var stack = MakeStack("unload", "A", "B");
		Strategy(View(stack, "A"), UnloadStrategy.Strategy.WhenHide, false);
		Strategy(View(stack, "B"), UnloadStrategy.Strategy.Never, false);
		Start(stack);
		var a = View(stack, "A");
		Assert.NotNull(View(stack, "B"));

		stack.PushView("B", PushMode.Replace);
		// A still exists right after the push and is gone, also from the stack's children, one
		// frame later.
		Assert.NotNull(a);
		World.Frames(1);
		Assert.True(a == null);
		Assert.Null(stack.transform.Find("A"));
		Assert.True(View(stack, "B").activeSelf);
	}

	[Fact]
	public void WhenPopDestroysAPoppedPageOnly() {
		var stack = MakeStack("pop", "A", "B");
		Strategy(View(stack, "A"), UnloadStrategy.Strategy.WhenPop, true);
		Strategy(View(stack, "B"), UnloadStrategy.Strategy.WhenPop, true);
		Start(stack);
		var b = View(stack, "B");

		stack.PushView("B", PushMode.Replace);
		World.Frames(1);
		// WhenPop keeps A alive when B replaces it; only the popped B is destroyed on the next
		// frame.
		Assert.NotNull(View(stack, "A"));

		Assert.Equal("A", stack.PopView());
		World.Frames(1);
		Assert.True(b == null);
		Assert.True(View(stack, "A").activeSelf);
	}
}
