/*
 * Turns the OnTabSelected and OnTabUnselected messages that UTab sends to a tab button's object
 * into inspector events.
 */
using UnityEngine;
using UnityEngine.Events;

public class UTabItem : MonoBehaviour {
	[SerializeField]
	private UnityEvent onSelected;

	[SerializeField]
	private UnityEvent onUnselected;

	private void OnTabSelected() {
		if (onSelected != null) {
			onSelected.Invoke();
		}
	}

	private void OnTabUnselected() {
		if (onUnselected != null) {
			onUnselected.Invoke();
		}
	}
}
