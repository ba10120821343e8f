using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UAnimation {
	/// <summary>
	/// Moves a target's anchored position or its Graphic's colour in a straight line, from its value
	/// at Go to the end value, which it reaches exactly when the duration is over.
	/// </summary>
	public class Tween {
		private GameObject _target;
		private bool _stopRunning;
		private float _duration;
		private bool _anchor;
		private Vector2 _anchorTo;
		private bool _color;
		private Color _colorTo;
		private bool _stopped;

		/// <summary>
		/// With stopRunning, Go first stops the tweens still running on the target.
		/// </summary>
		public static Tween Make(GameObject target, bool stopRunning = false) {
			return new Tween { _target = target, _stopRunning = stopRunning };
		}

		public Tween Duration(float seconds) {
			_duration = seconds;
			return this;
		}

		public Tween AnchorTo(Vector2 to) {
			_anchor = true;
			_anchorTo = to;
			return this;
		}

		public Tween GraphicColorTo(Color to) {
			_color = true;
			_colorTo = to;
			return this;
		}

		/// <summary>
		/// Runs from a TweenRunner on the target, so only while the target is active.
		/// </summary>
		public void Go() {
			TweenRunner runner = _target.GetComponent<TweenRunner>();
			if (runner == null) {
				runner = _target.AddComponent<TweenRunner>();
			}
			if (_stopRunning) {
				foreach (Tween running in runner.tweens) {
					running._stopped = true;
				}
				runner.tweens.Clear();
			}
			runner.tweens.Add(this);
			runner.StartCoroutine(Run(runner));
		}

		private IEnumerator Run(TweenRunner runner) {
			RectTransform rect = _target.GetComponent<RectTransform>();
			Graphic graphic = _target.GetComponent<Graphic>();
			Vector2 fromPos = rect.anchoredPosition;
			Color fromColor = _color ? graphic.color : _colorTo;
			float elapsed = 0f;
			float t = 0f;
			while (t < 1f) {
				yield return null;
				if (_stopped) {
					yield break;
				}
				elapsed += Time.deltaTime;
				t = _duration > 0f ? Mathf.Min(1f, elapsed / _duration) : 1f;
				if (_anchor) {
					rect.anchoredPosition = t < 1f ? Vector2.Lerp(fromPos, _anchorTo, t) : _anchorTo;
				}
				if (_color) {
					graphic.color = t < 1f ? Color.Lerp(fromColor, _colorTo, t) : _colorTo;
				}
			}
			runner.tweens.Remove(this);
		}
	}

	/// <summary>
	/// Runs the tweens of the object it sits on.
	/// </summary>
	public class TweenRunner : MonoBehaviour {
		internal List<Tween> tweens = new List<Tween>();

		void OnDisable() {
			tweens.Clear();
		}
	}
}
