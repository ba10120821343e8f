// Stand-in for the Unity engine (not Unity's code): events and actions, as far as the project's
// files call them. See README.md.
using System;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent {
		UnityAction _calls;

		public void AddListener(UnityAction call) { _calls += call; }
		public void RemoveListener(UnityAction call) { _calls -= call; }
		public void Invoke() { _calls?.Invoke(); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> {
		UnityAction<T0, T1> _calls;

		public void AddListener(UnityAction<T0, T1> call) { _calls += call; }
		public void RemoveListener(UnityAction<T0, T1> call) { _calls -= call; }
		public void Invoke(T0 arg0, T1 arg1) { _calls?.Invoke(arg0, arg1); }
	}
}
