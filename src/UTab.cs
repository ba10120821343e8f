using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Tab bar whose buttons are the active child Buttons, in child order; exactly one index is tracked
/// as selected.
/// </summary>
public class UTab : MonoBehaviour {
	[Serializable]
	public class EventTab : UnityEvent<Button, int>{
		
	}

	[SerializeField]
	private EventTab _onTabSelected;

	[SerializeField]
	private EventTab _onTabUnselected;

	[SerializeField]
	private Color _selectedColor;

	[SerializeField]
	private Color _normalColor;


	[SerializeField]
	private List<Button> _buttons = new List<Button>();

	private int _selectedIndex = -1;
	/// <summary>
	/// Buttons that already have the click listener, so none gets it twice.
	/// </summary>
	private HashSet<Button> _listened = new HashSet<Button>();
	/// <summary>
	/// Starts dirty so the first Select rebuilds the list from the children, replacing the
	/// serialized one.
	/// </summary>
	private bool _dirty = true;

	void Start() {
		// Runs before listeners are added; it triggers Collect, so listeners attach to the
		// collected buttons.
		Select(0);
		for (int i = 0; i < _buttons.Count; ++i){
			Listen(_buttons[i]);
		}
	}

	/// <summary>
	/// A click selects the button at its place after any rebuild.
	/// </summary>
	private void Listen(Button button) {
		if (_listened.Add(button)) {
			button.onClick.AddListener(()=>{
				UpdateIfDirty();
				Select(_buttons.IndexOf(button));
			});
		}
	}

	private void UpdateIfDirty() {
		if (_dirty) {
			Collect();
			_dirty = false;
		}
	}

	private void Collect() {
		// Read before clearing so the selected button keeps its selection at its new position
		// after a rebuild; when it is gone, nothing stays selected.
		Button selected = selectedButton;
		_selectedIndex = -1;
		_buttons.Clear();
		for (int i = 0; i < transform.childCount; ++i) {
			Transform child = transform.GetChild(i);
			Button childButton = child.GetComponent<Button>();
			if (childButton != null && child.gameObject.activeSelf) {
				_buttons.Add(childButton);
				if (childButton == selected) {
					_selectedIndex = _buttons.Count - 1;
				}
			}
		}
	}

	public Button selectedButton {
		get {
			// Returns null when nothing is selected, including the initial -1.
			if (_selectedIndex < 0 || _selectedIndex >= _buttons.Count) {
				return null;
			}
			return _buttons[_selectedIndex];
		}
	}

	/// <summary>
	/// Any child added, removed or reordered forces a rebuild on the next Select; an added button
	/// gets the click listener.
	/// </summary>
	void OnTransformChildrenChanged() {
		_dirty = true;
		for (int i = 0; i < transform.childCount; ++i) {
			Button button = transform.GetChild(i).GetComponent<Button>();
			if (button != null) {
				Listen(button);
			}
		}
	}

	/// <summary>
	/// Out-of-range indexes, such as -1, deselect everything without selecting a new tab.
	/// </summary>
	public void Select(int index) {
		UpdateIfDirty();
		if (_selectedIndex >= 0 && _selectedIndex < _buttons.Count) {
			Button b = _buttons[_selectedIndex];
			onTabUnselected.Invoke(b, _selectedIndex);
			b.GetComponent<Graphic>().color = _normalColor;
			b.SendMessage("OnTabUnselected", SendMessageOptions.DontRequireReceiver);
		}
		_selectedIndex = index;
		if (_selectedIndex >= 0 && _selectedIndex < _buttons.Count) {
			Button b = _buttons[_selectedIndex];
			onTabSelected.Invoke(_buttons[index], _selectedIndex);
			b.GetComponent<Graphic>().color = _selectedColor;
			b.SendMessage("OnTabSelected", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public EventTab onTabSelected {
		get {
			return _onTabSelected;
		}
	}

	public EventTab onTabUnselected {
		get {
			return _onTabUnselected;
		}
	}
}
