/*
 * Checks scene moves made through SceneDirector and SceneDirectButton: what each move leaves
 * loaded, active or hidden, and which events it sends. Direct hooks a recorder onto the static
 * onDirectEvent, runs the move and advances 20 frames so the asynchronous load finishes. It then
 * unhooks the recorder, so no recorder outlives its test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using USharp.SceneManagement;
using Xunit;

public class SceneTests {
	static List<DirectEventType> Direct(System.Action move) {
		var events = new List<DirectEventType>();
		UnityEngine.Events.UnityAction<SceneDirectEventData> record = data => events.Add(data.eventType);
		SceneDirector.onDirectEvent += record;
		move();
		World.Frames(20);
		SceneDirector.onDirectEvent -= record;
		return events;
	}

	/// <summary>
	/// The object is activated only after its fields are set, so the button's enable-time code sees
	/// the configured type, scene name and mode rather than defaults.
	/// </summary>
	static GameObject DirectButton(SceneDirectButton.DirectType type, string sceneName, SceneMode mode) {
		var go = World.Make("Direct", null, false);
		Host.Set(go.AddComponent<SceneDirectButton>(), ("_directType", type), ("_sceneName", sceneName), ("_currentSceneDirectMode", mode));
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// All three must hold (scene disabled, root moved under _Disable, root inactive), so a
	/// half-hidden scene fails.
	/// </summary>
	static bool Hidden(Scene scene, GameObject root) {
		return !scene.IsEnabled() && root.transform.parent.name == "_Disable" && !root.activeInHierarchy;
	}

	[Fact]
	public void ButtonPushesWithDisableAndGoesBack() {
		var first = World.Fresh();
		var player = World.Make("Player");
		var push = DirectButton(SceneDirectButton.DirectType.Push, "Next", SceneMode.Disable);
		GameObject back = null;
		// The Back button is built from sceneLoaded, so it exists only once Next has loaded; the
		// handler is unhooked right after the push so later loads add no more buttons.
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> fill = (scene, mode) => back = DirectButton(SceneDirectButton.DirectType.Back, null, SceneMode.Unload);
		SceneManager.sceneLoaded += fill;
		var events = Direct(() => Host.Click(push));
		SceneManager.sceneLoaded -= fill;
		Assert.Equal(new[] { DirectEventType.Begin, DirectEventType.End }, events);
		Assert.Equal("Next", SceneManager.GetActiveScene().name);
		Assert.True(first.isLoaded);
		Assert.True(Hidden(first, player));

		Direct(() => Host.Click(back));
		Assert.False(SceneManager.GetSceneByName("Next").isLoaded);
		Assert.Same(first, SceneManager.GetActiveScene());
		Assert.True(first.IsEnabled());
		Assert.Null(player.transform.parent);
		Assert.True(player.activeInHierarchy);
		Assert.Contains(player, first.GetRootGameObjects());
	}

	[Fact]
	public void PushWithUnloadLoadsSingleAndBackReloads() {
		var first = World.Fresh();
		World.Make("Player");
		var director = SceneDirectorBehaviour.Instance;
		Direct(() => SceneDirector.PushAsync("Next", new SceneDirectConfig()));
		Assert.False(first.isLoaded);
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Equal("Next", SceneManager.GetActiveScene().name);
		// Compared with != because Unity's overloaded equality treats a destroyed object as null,
		// which Assert.NotNull would miss.
		Assert.True(director != null);
		Assert.Same(director, SceneDirectorBehaviour.Instance);

		Assert.Equal(new[] { DirectEventType.Begin, DirectEventType.End }, Direct(SceneDirector.BackAsync));
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Equal(first.name, SceneManager.GetActiveScene().name);
		// Back loads the first scene anew, so the Player made in the old copy is gone and the root
		// list is empty.
		Assert.Empty(SceneManager.GetActiveScene().GetRootGameObjects());
		Assert.True(director != null);
	}

	[Fact]
	public void AlreadyLoadedPushSendsNoBeginAndBackKeepsDisabledScenesHidden() {
		var first = World.Fresh();
		var player = World.Make("Player");
		Assert.Empty(Direct(() => SceneDirector.PushAsync(first.name, new SceneDirectConfig())));
		Assert.False(SceneDirector.isDirecting);

		Direct(() => SceneDirector.PushAsync("Second", new SceneDirectConfig().ConfigCurrent(SceneMode.Disable)));
		var second = SceneManager.GetActiveScene();
		var enemy = World.Make("Enemy");
		// Config also names the first scene, so this one push hides both earlier scenes.
		Direct(() => SceneDirector.PushAsync("Third", new SceneDirectConfig().ConfigCurrent(SceneMode.Disable).Config(first.name, SceneMode.Disable)));
		Assert.True(Hidden(first, player));
		Assert.True(Hidden(second, enemy));

		Direct(SceneDirector.BackAsync);
		Assert.Same(second, SceneManager.GetActiveScene());
		Assert.True(enemy.activeInHierarchy);
		Assert.True(Hidden(first, player));

		Direct(SceneDirector.BackAsync);
		Assert.Same(first, SceneManager.GetActiveScene());
		Assert.True(player.activeInHierarchy);
		Assert.False(second.isLoaded);
	}

	[Fact]
	public void MovesAreRefusedWhileBusyOrWithoutHistory() {
		World.Fresh();
		string log = World.Log(() => Assert.Empty(Direct(SceneDirector.BackAsync)));
		Assert.Contains("[Error] Can not back anymore!", log);

		// The push to Next starts. The push to Other and the Back made while it runs are each
		// refused, so one Begin/End pair is recorded.
		log = World.Log(() => Assert.Equal(new[] { DirectEventType.Begin, DirectEventType.End }, Direct(() => {
			SceneDirector.PushAsync("Next", new SceneDirectConfig());
			SceneDirector.PushAsync("Other", new SceneDirectConfig());
			SceneDirector.BackAsync();
		})));
		// Splitting gives one more piece than there are matches, so this counts two refusals.
		Assert.Equal(2, log.Split("[Error] Still in direct!").Length - 1);
		Assert.False(SceneManager.GetSceneByName("Other").isLoaded);
		Direct(SceneDirector.BackAsync);
	}
}
