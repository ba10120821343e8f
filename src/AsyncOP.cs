/*
 * Yieldable one-shot signal: a coroutine waits while keepWaiting is true, Complete sets the flag
 * once and runs stored callbacks, and result holds any value given to Complete.
 */
using UnityEngine;

public class AsyncOP : CustomYieldInstruction {
	private bool _isCompleted;
	private System.Action _onCompleted;

	private object _value;

	public AsyncOP() {
		_isCompleted = false;
	}

	public void AddOnCompleted(System.Action onCompleted) {
		// A callback added after completion runs at once instead of being stored, so late
		// subscribers are not missed.
		if (_isCompleted) {
			onCompleted();
			return;
		}
		_onCompleted += onCompleted;
	}

	public void RemoveOnCompleted(System.Action onCompleted) {
		_onCompleted -= onCompleted;
	}


	public override bool keepWaiting
	{
		get
		{
			return !_isCompleted;
		}
	}

	public void Complete() {
		if (_isCompleted) {
			return;
		}
		_isCompleted = true;
		if (_onCompleted != null) {
			_onCompleted();
		}
	}

	public void Complete(object value) {
		_value = value;
		Complete();
	}

	public object result {
		get {
			return _value;
		}
	}
}
