/*
 * Exercises CynoVik helpers one at a time: DropAnim's launch, fall and self-removal, Pool's reuse
 * order and refusals, UIStatusControl's leave-then-enter events, AsyncOP as a coroutine wait,
 * Bezier2D and TransformUtilExt. Tests that need objects start from World.Fresh and move time with
 * World.Frames, some with a 0.01 s step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CynoVik;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class UtilityTests {
	[Fact]
	public void DropAnimLaunchesFallsAndStopsAtTarget() {
		World.Fresh();
		var go = World.Make("Item");
		var drop = go.AddComponent<DropAnim>();
		// Dividing the first 0.01 s frame's displacement by the step gives units per second. For
		// example, y = 3.5 becomes 350, inside the expected 200 to 599, so the item starts upward
		// and to either side.
		World.Frames(1, 0.01f);
		Vector3 first = go.transform.localPosition;
		Assert.InRange(Math.Round(first.x / 0.01f), -200, 199);
		Assert.InRange(Math.Round(first.y / 0.01f), 200, 599);

		int arrived = 0;
		drop.onTargetArrived = () => arrived++;
		drop.targetY = -50;
		// Sixty frames of 0.01 s is 0.6 s; arrival must be reported exactly once and y must land
		// exactly on -50.
		World.Frames(60, 0.01f);
		Assert.Equal(1, arrived);
		Assert.Equal(-50, go.transform.localPosition.y);

		go.SetActive(false);
		World.Frames(1);
		// Deactivating removes the component; == null uses Unity's equality, which is true for a
		// destroyed component.
		Assert.True(go.GetComponent<DropAnim>() == null);

		int disappeared = 0;
		go.SetActive(true);
		go.AddComponent<DropAnim>().onDisappear = () => disappeared++;
		go.SendMessage("OnBecameInvisible");
		World.Frames(1);
		Assert.Equal(1, disappeared);
		Assert.True(go.GetComponent<DropAnim>() == null);
	}

	static Pool<object> MakePool(List<string> log) {
		var pool = new Pool<object>();
		int made = 0;
		// New elements are named from a counter the closure keeps: e0, e1, e2.
		pool.onRequestNewElement = () => "e" + made++;
		pool.onElementAllocate = e => log.Add("allocate " + e);
		pool.onElementRecycled = e => log.Add("recycle " + e);
		return pool;
	}

	[Fact]
	public void PoolReusesTheOldestFreeElement() {
		var log = new List<string>();
		var pool = MakePool(log);
		var a = pool.allocate();
		var b = pool.allocate();
		pool.Recycle(b);
		pool.Recycle(a);
		// b was recycled before a and comes back first: the free element recycled earliest is
		// reused first, and a new one is made only when none is free.
		Assert.Same(b, pool.allocate());
		Assert.Same(a, pool.allocate());
		Assert.Equal("e2", pool.allocate());
		Assert.Equal(new[] { "allocate e0", "allocate e1", "recycle e1", "recycle e0", "allocate e1", "allocate e0", "allocate e2" }, log);
		log.Clear();
		pool.RecycleAll();
		// Sorted because the order in which RecycleAll visits elements is not asserted.
		Assert.Equal(new[] { "recycle e0", "recycle e1", "recycle e2" }, log.OrderBy(e => e));
	}

	[Fact]
	public void PoolRefusesForeignAndTwiceRecycledElements() {
		var pool = MakePool(new List<string>());
		var a = pool.allocate();
		Assert.Throws<Exception>(() => pool.Recycle("foreign"));
		pool.Recycle(a);
		Assert.Throws<Exception>(() => pool.Recycle(a));
		pool.RecycleAll();
		Assert.Throws<Exception>(() => pool.Recycle(a));
	}

	static UIStatusControl MakeStatus(List<string> log) {
		World.Fresh();
		var control = World.Make("Status").AddComponent<UIStatusControl>();
		var states = new List<(string, object)[]>();
		foreach (var name in new[] { "Idle", "Busy" }) {
			var events = new List<(string, object)[]>();
			foreach (var type in new[] { UIStatusControl.StatusEventType.Enter, UIStatusControl.StatusEventType.Leave }) {
				var evt = new UnityEvent();
				// Each foreach iteration has its own type and name variables, so every listener
				// logs its own pair, such as Enter Idle.
				evt.AddListener(() => log.Add(type + " " + name));
				events.Add(new (string, object)[] { ("_eventType", type), ("_event", evt) });
			}
			states.Add(new (string, object)[] { ("_name", name), ("_events", events) });
		}
		states.Add(new (string, object)[] { ("_name", "Off") });
		Host.Set(control, ("_statusList", states));
		return control;
	}

	[Fact]
	public void StatusLeavesTheOldStateThenEntersTheNew() {
		var log = new List<string>();
		var control = MakeStatus(log);
		Assert.Equal(new[] { "Idle", "Busy", "Off" }, control.GetAllStatusNames());
		control.status = "Idle";
		control.status = "Busy";
		Assert.Equal("Busy", control.status);
		// The first assignment only enters; each later change leaves the old state before entering
		// the new one.
		Assert.Equal(new[] { "Enter Idle", "Leave Idle", "Enter Busy" }, log);
		Assert.Equal(2, control.GetStatus("Busy").eventCount);

		// An entry made at run time runs too.
		control.GetStatus("Off").EnsureEntry(UIStatusControl.StatusEventType.Enter).evt.AddListener(() => log.Add("Enter Off"));
		control.status = "Off";
		Assert.Equal(new[] { "Enter Idle", "Leave Idle", "Enter Busy", "Leave Busy", "Enter Off" }, log);
	}

	[Fact]
	public void StatusIgnoresTheSameNameAndRefusesAnUnknownOne() {
		var log = new List<string>();
		var control = MakeStatus(log);
		control.status = "Busy";
		control.status = "Busy";
		// An unknown name throws and leaves both the status and the log unchanged.
		Assert.Throws<Exception>(() => control.status = "Missing");
		Assert.Equal("Busy", control.status);
		Assert.Equal(new[] { "Enter Busy" }, log);
	}

	static IEnumerator WaitFor(AsyncOP op, List<string> log) {
		yield return op;
		log.Add("resumed " + op.result);
	}

	[Fact]
	public void CoroutineWaitsForAsyncOPUntilComplete() {
		World.Fresh();
		var log = new List<string>();
		var op = new AsyncOP();
		op.AddOnCompleted(() => log.Add("callback"));
		World.Make("Runner").AddComponent<Runner>().StartCoroutine(WaitFor(op, log));
		World.Frames(3);
		Assert.Empty(log);

		// Complete runs the callback at once. The second Complete neither reruns it nor replaces
		// result 42. The coroutine resumes only on the next frame, and a callback added after
		// completion runs immediately.
		op.Complete(42);
		op.Complete();
		Assert.Equal(new[] { "callback" }, log);
		World.Frames(1);
		op.AddOnCompleted(() => log.Add("late"));
		Assert.Equal(new[] { "callback", "resumed 42", "late" }, log);
	}

	[Fact]
	public void BezierEvaluatesTheQuadraticCurve() {
		var curve = new Bezier2D(new Vector2(0, 0), new Vector2(4, 0), new Vector2(2, 4));
		Assert.Equal(new Vector2(0, 0), curve.Evaluate(0));
		// The third point is the control: 0.25*(0,0) + 0.5*(2,4) + 0.25*(4,0) = (2,2).
		Assert.Equal(new Vector2(2, 2), curve.Evaluate(0.5f));
		Assert.Equal(new Vector2(4, 0), curve.Evaluate(1));
	}

	[Fact]
	public void LocalPositionInAnotherRect() {
		World.Fresh();
		var rect = World.Make("Rect", World.Make("Canvas")).GetComponent<RectTransform>();
		rect.parent.localPosition = new Vector3(10, 10, 0);
		rect.anchoredPosition = new Vector2(100, 50);
		var target = World.Make("Target").GetComponent<RectTransform>();
		target.anchoredPosition = new Vector2(30, 20);
		// Rect sits at (10,10) + (100,50) = (110,60), so the target at (30,20) is (-80,-40) from
		// it; with a Camera, the point (0,0) likewise gives (-110,-60).
		Assert.Equal(new Vector2(-80, -40), TransformUtilExt.CalculateLocalPositionInRect(target, rect));

		World.Make("Camera").AddComponent<Camera>();
		Assert.Equal(new Vector2(-110, -60), TransformUtilExt.CalculateLocalPositionInRect(new Vector2(0, 0), rect));
	}
}
