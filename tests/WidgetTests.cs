/*
 * Checks ToggleButton, EffectGlow, UTab and Clickable by their visible results. Helpers build
 * objects inactive and set fields before activating, so components start configured. The toggle is
 * judged by knob position, colour, shown text and actions. The glow is judged by the mesh and
 * material the Graphic rebuilds through its enabled effects, and the tabs by colours,
 * selectedButton and listener order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class WidgetTests {
	static readonly Color OnColor = new Color(0, 1, 0), OffColor = new Color(1, 0, 0);
	static readonly Vector2 OnPosition = new Vector2(20, 0), OffPosition = new Vector2(-20, 0);

	class Toggle {
		public ToggleButton button;
		public Image image, knob;
		public Text onText, offText;
		public List<string> actions = new List<string>();
	}

	static Toggle MakeToggle() {
		World.Fresh();
		var t = new Toggle();
		var go = World.Make("Toggle", null, false);
		t.image = go.AddComponent<Image>();
		go.AddComponent<Button>();
		t.knob = World.Make("Knob", go).AddComponent<Image>();
		t.onText = World.Make("On", go).AddComponent<Text>();
		t.offText = World.Make("Off", go).AddComponent<Text>();
		// These marker rects hold the anchored positions the knob should take when on and off.
		var on = World.Make("OnPosition", go).GetComponent<RectTransform>();
		on.anchoredPosition = OnPosition;
		var off = World.Make("OffPosition", go).GetComponent<RectTransform>();
		off.anchoredPosition = OffPosition;
		t.button = go.AddComponent<ToggleButton>();
		Host.Set(t.button, ("_toggle", t.knob), ("_onText", t.onText), ("_offText", t.offText), ("onPosition", on),
			("offPosition", off), ("_onColor", OnColor), ("_offColor", OffColor));
		t.button.onAction.AddListener(() => t.actions.Add("on"));
		t.button.offAction.AddListener(() => t.actions.Add("off"));
		return t;
	}

	/// <summary>
	/// Checks every visible part together, so a half-applied state fails.
	/// </summary>
	static void AssertState(Toggle t, bool on) {
		Assert.Equal(on, t.button.isOn);
		Assert.Equal(on ? OnPosition : OffPosition, t.knob.rectTransform.anchoredPosition);
		Assert.Equal(on ? OnColor : OffColor, t.image.color);
		Assert.Equal(on, t.onText.gameObject.activeSelf);
		Assert.Equal(!on, t.offText.gameObject.activeSelf);
	}

	[Fact]
	public void ToggleSlidesRecoloursAndRaisesItsActions() {
		var t = MakeToggle();
		// Six frames at 0.05 s let it settle; the default state is on, and starting raises on
		// once.
		t.button.gameObject.SetActive(true);
		World.Frames(6);
		AssertState(t, true);
		Assert.Equal(new[] { "on" }, t.actions);

		Host.Click(t.button.gameObject);
		World.Frames(2);
		// After two frames the knob must be at least one unit from both ends, so it slides rather
		// than jumps; three more frames finish the move.
		float x = t.knob.rectTransform.anchoredPosition.x;
		Assert.InRange(x, OffPosition.x + 1, OnPosition.x - 1);
		World.Frames(3);
		AssertState(t, false);
		Assert.Equal(new[] { "on", "off" }, t.actions);
	}

	[Fact]
	public void ToggleWritesAtOnceWhenInactiveAndEndsOnTheLastQuickClick() {
		var t = MakeToggle();
		// While inactive, the state is written at once with no slide, and off is raised.
		t.button.isOn = false;
		AssertState(t, false);
		Assert.Equal(new[] { "off" }, t.actions);

		t.button.gameObject.SetActive(true);
		World.Frames(6);
		AssertState(t, false);
		Host.Click(t.button.gameObject);
		World.Frames(1);
		// The second click, one frame after the first, reverses the slide before the knob reaches
		// on; each change raises its own action.
		Host.Click(t.button.gameObject);
		World.Frames(1);
		Assert.InRange(t.knob.rectTransform.anchoredPosition.x, OffPosition.x, OnPosition.x - 1);
		World.Frames(5);
		AssertState(t, false);
		Assert.Equal(new[] { "off", "on", "off" }, t.actions);
	}

	[Fact]
	public void GlowSetsNormalsAndTheSharedMaterialWhileEnabled() {
		World.Fresh();
		var image = World.Make("Glow").AddComponent<Image>();
		var glow = image.gameObject.AddComponent<EffectGlow>();
		// With EffectGlow added, the Image uses the shared glowMaterial with shader UI/Glow, and
		// all four quad vertices get normal (2,2,2).
		Assert.Same(EffectGlow.glowMaterial, Host.Material(image));
		Assert.Equal("UI/Glow", Host.Material(image).shader.name);
		Assert.All(Host.Mesh(image), v => Assert.Equal(new Vector3(2, 2, 2), v.normal));
		Assert.Equal(4, Host.Mesh(image).Count);

		glow.SetGlow(5);
		Assert.All(Host.Mesh(image), v => Assert.Equal(new Vector3(5, 5, 5), v.normal));

		// Graphic skips disabled effects and modifiers, so the material falls back to UI/Default
		// and the rebuilt quad keeps zero normals.
		glow.enabled = false;
		Assert.Equal("UI/Default", Host.Material(image).shader.name);
		Assert.All(Host.Mesh(image), v => Assert.Equal(new Vector3(0, 0, 0), v.normal));
	}

	static readonly Color Selected = new Color(1, 1, 0), Normal = new Color(0.5f, 0.5f, 0.5f);

	static UTab MakeTabs(List<string> log, int count) {
		World.Fresh();
		var tab = World.Make("Tabs", null, false).AddComponent<UTab>();
		Host.Set(tab, ("_selectedColor", Selected), ("_normalColor", Normal));
		for (int i = 0; i < count; ++i) {
			AddTab(tab, "Tab" + i, log);
		}
		// Listeners are added after the tabs, and the first frame after activation selects Tab0.
		tab.onTabSelected.AddListener((b, i) => log.Add("selected " + i));
		tab.onTabUnselected.AddListener((b, i) => log.Add("unselected " + i));
		tab.gameObject.SetActive(true);
		World.Frames(1);
		return tab;
	}

	static Button AddTab(UTab tab, string name, List<string> log) {
		var go = World.Make(name);
		go.AddComponent<Image>();
		var item = go.AddComponent<UTabItem>();
		var onSelected = new UnityEvent();
		onSelected.AddListener(() => log.Add(name + " onSelected"));
		var onUnselected = new UnityEvent();
		onUnselected.AddListener(() => log.Add(name + " onUnselected"));
		Host.Set(item, ("onSelected", onSelected), ("onUnselected", onUnselected));
		var button = go.AddComponent<Button>();
		go.transform.parent = tab.transform;
		return button;
	}

	static Color ColorOf(UTab tab, int child) {
		return tab.transform.GetChild(child).GetComponent<Image>().color;
	}

	[Fact]
	public void TabClickSelectsItsButton() {
		var log = new List<string>();
		var tab = MakeTabs(log, 3);
		Assert.Same(tab.transform.GetChild(0).GetComponent<Button>(), tab.selectedButton);
		Assert.Equal(Selected, ColorOf(tab, 0));
		log.Clear();

		Host.Click(tab.transform.GetChild(2).gameObject);
		// The group's event comes before the item's own, for the deselection and again for the
		// selection.
		Assert.Equal(new[] { "unselected 0", "Tab0 onUnselected", "selected 2", "Tab2 onSelected" }, log);
		Assert.Equal(Normal, ColorOf(tab, 0));
		Assert.Equal(Selected, ColorOf(tab, 2));
		Assert.Same(tab.transform.GetChild(2).GetComponent<Button>(), tab.selectedButton);

		// After a child leaves or joins, a click still selects the button clicked.
		var tab1 = tab.transform.GetChild(1).GetComponent<Button>();
		// Removing a child shifts the indices, yet the click still selects the clicked button.
		tab.transform.GetChild(0).parent = null;
		Host.Click(tab1.gameObject);
		Assert.Same(tab1, tab.selectedButton);
		var added = AddTab(tab, "Added", log);
		Host.Click(added.gameObject);
		Assert.Same(added, tab.selectedButton);
	}

	[Fact]
	public void TabsFollowTheActiveChildrenAndSelectNothingOutOfRange() {
		var log = new List<string>();
		var tab = MakeTabs(log, 3);
		tab.transform.GetChild(1).gameObject.SetActive(false);
		var added = AddTab(tab, "Added", log);
		// The inactive Tab1 is skipped, so index 2 counts Tab0, Tab2, Added and picks Added.
		tab.Select(2);
		Assert.Same(added, tab.selectedButton);

		// Tab0 removed: the next Select rebuilds the list.
		tab.transform.GetChild(0).parent = null;
		tab.Select(0);
		// Without Tab0 the list is Tab2, Added; index 0 is Tab2, now child 1 after the inactive
		// Tab1.
		Assert.Same(tab.transform.GetChild(1).GetComponent<Button>(), tab.selectedButton);

		log.Clear();
		tab.Select(-1);
		Assert.Null(tab.selectedButton);
		// An index out of range deselects; Tab2 was list index 0, hence unselected 0 before its
		// own event.
		Assert.Equal(new[] { "unselected 0", "Tab2 onUnselected" }, log);
	}

	[Fact]
	public void ClickableCallsOnClickWhenSet() {
		World.Fresh();
		var clickable = World.Make("Clickable").AddComponent<Clickable>();
		// With onClick unset, a click does nothing and does not throw.
		Host.Click(clickable.gameObject);
		int clicks = 0;
		clickable.onClick = () => clicks++;
		Host.Click(clickable.gameObject);
		Assert.Equal(1, clicks);
	}
}
