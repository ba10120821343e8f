/*
 * Throws the object with a random upward velocity on enable and applies constant downward
 * acceleration each frame, stopping at targetY if it is set; the component removes itself when
 * disabled or off screen.
 */
using UnityEngine;
using UAnimation;
using System;

public class DropAnim : MonoBehaviour {
	private Vector2 _velocity;

	public System.Action onDisappear;

	public System.Action onTargetArrived;

	private float _targetY;
	private bool _enableTargetY;

	private float _acc = -2940f;
	private bool _running = true;


	public float targetY {
		set {
			_targetY = value;
			_enableTargetY = true;
		}
	}

	void OnEnable() {
		// The int overload excludes the max, so x is -200..199 and y is 200..598.
		_velocity = new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(100, 300) * 2);
	}

	void OnDisable() {
		GameObject.Destroy(this);
	}

	void OnBecameInvisible() {
		if (onDisappear != null) {
			onDisappear();
		}
		GameObject.Destroy(this);
	}

	void Update() {
		if (!_running) {
			return;
		}
		Vector3 p = transform.localPosition;
		p += (Vector3)_velocity * Time.deltaTime;
		if (_enableTargetY && p.y < _targetY) {
			p.y = _targetY;
			_running = false;
			if (onTargetArrived != null) {
				onTargetArrived();
			}
		}
		transform.localPosition = p;
		// Gravity is applied after the move, so each frame steps with the previous velocity.
		_velocity.y += _acc * Time.deltaTime;
	}
}
