/*
 * On/off switch on a Button: each click flips isOn, which moves the knob, recolors the button
 * image, shows the matching label and invokes onAction or offAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UAnimation;

public class ToggleButton : MonoBehaviour {
	[SerializeField]
	private Image _toggle;

	[SerializeField]
	private Text _onText;

	[SerializeField]
	private Text _offText;

	[SerializeField]
	private RectTransform onPosition;

	[SerializeField]
	private RectTransform offPosition;

	[SerializeField]
	private Color _onColor;

	[SerializeField]
	private Color _offColor;

	public UnityEvent onAction;

	public UnityEvent offAction;

	private bool _initialized;

	private bool _isOn = true;

	void Start() {
		GetComponent<Button>().onClick.AddListener(()=>{
			isOn = !isOn;
		});
		// If nothing set isOn before Start, this applies the on state once; the guard lets it
		// through only because _initialized is still false.
		if (!_initialized) {
			isOn = true;
			_initialized = true;
		}
	}


	public bool isOn {
		get {
			return _isOn;
		}
		set {
			if (_isOn == value && _initialized) {
				return;
			}
			_initialized = true;
			_isOn = value;
			Vector2 toPos = value ? onPosition.anchoredPosition : offPosition.anchoredPosition;
			Color toColor = value ? _onColor : _offColor;
			// An inactive object gets its end position and color set directly instead of tweened.
			if (this.gameObject.activeInHierarchy) {
				Tween.Make(_toggle.gameObject, true).Duration(0.2f).AnchorTo(toPos).Go();
				Tween.Make(this.gameObject).GraphicColorTo(toColor).Duration(0.2f).Go();
			} else {
				_toggle.rectTransform.anchoredPosition = toPos;
				GetComponent<Image>().color = toColor;
			}
			_onText.gameObject.SetActive(value);
			_offText.gameObject.SetActive(!value);
			if (value) {
				onAction.Invoke();
			} else {
				offAction.Invoke();
			}
		}
	}
}
