// Stand-in for the Unity engine (not Unity's code): objects, components, transforms and their
// messages, as far as the project's files call them. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object {
		internal bool _destroyed;

		public virtual string name { get; set; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			Host.pendingDestroys.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			// Casts to GameObject, so passing a component throws here, whereas Unity moves that
			// component's GameObject.
			SceneManager.MoveGameObjectToScene((GameObject)target, SceneManager.dontDestroyOnLoad);
		}

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a._destroyed;
			bool bNull = (object)b == null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}
	}

	public class GameObject : Object {
		internal List<Component> _components = new List<Component>();
		internal Scene _rootScene;
		bool _activeSelf = true;

		/// <summary>Lands as an active root of the active scene.</summary>
		public GameObject(string name) {
			this.name = name;
			// Every object gets a RectTransform in this stub, while Unity gives a plain Transform
			// unless it is a UI object.
			transform = new RectTransform { gameObject = this };
			_components.Add(transform);
			_rootScene = SceneManager.GetActiveScene();
			_rootScene.roots.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal Scene scene {
			get { return transform.parent == null ? _rootScene : transform.parent.gameObject.scene; }
		}

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			_activeSelf = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a missing [RequireComponent] type first; Awake and OnEnable run now when active.</summary>
		internal Component AddComponent(Type type) {
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (!_components.Exists(c => required.type.IsInstanceOfType(c))) AddComponent(required.type);
			}
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			_components.Add(component);
			Host.FillSerialized(component);
			if (component is MonoBehaviour behaviour) Host.Refresh(behaviour);
			return component;
		}

		public T GetComponent<T>() {
			foreach (var c in _components) {
				if (c is T found) return found;
			}
			return default(T);
		}

		public void GetComponents<T>(List<T> results) {
			results.Clear();
			foreach (var c in _components) {
				if (c is T found) results.Add(found);
			}
		}

		/// <summary>
		/// Inactive parents are searched too, unlike Unity, whose GetComponentInParent skips
		/// inactive GameObjects by default.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parent) {
				var found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		/// <summary>Calls the named parameterless method on every MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			int received = 0;
			foreach (var c in _components.ToArray()) {
				if (c is MonoBehaviour b && Host.Send(b, methodName)) received++;
			}
			if (received == 0 && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.SendMessage(methodName, options);
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour b) Host.Refresh(b);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool _awoken, _onEnabled, _started;

		/// <summary>Runs to the first yield now, then on with the frames.</summary>
		public void StartCoroutine(IEnumerator routine) {
			var running = new Host.Routine { owner = this };
			running.stack.Push(routine);
			// Starts even on an inactive object, running to the first yield before Host.Frame
			// drops it, whereas Unity refuses to start it and logs an error.
			if (running.Step()) Host.routines.Add(running);
		}
	}

	public class Transform : Component {
		Transform _parent;
		internal List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		/// <summary>The parents' local positions added up: no rotation or scale.</summary>
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }

		public Transform Find(string name) {
			// Matches only a direct child's name, unlike Unity, where Find also takes a
			// slash-separated path.
			return _children.Find(c => c.name == name);
		}

		public void DetachChildren() {
			foreach (var child in _children.ToArray()) child.parent = null;
		}

		public Transform parent {
			get { return _parent; }
			set {
				if (_parent == value) return;
				var old = _parent;
				var scene = gameObject.scene;
				gameObject.SendMessage("OnBeforeTransformParentChanged", SendMessageOptions.DontRequireReceiver);
				Detach();
				_parent = value;
				if (value != null) {
					value._children.Add(this);
				} else {
					gameObject._rootScene = scene;
					scene.roots.Add(gameObject);
				}
				Host.Refresh(gameObject);
				gameObject.SendMessage("OnTransformParentChanged", SendMessageOptions.DontRequireReceiver);
				if (old != null) old.gameObject.SendMessage("OnTransformChildrenChanged", SendMessageOptions.DontRequireReceiver);
				if (value != null) value.gameObject.SendMessage("OnTransformChildrenChanged", SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Leaves the parent's children or the scene's roots.</summary>
		internal void Detach() {
			if (_parent != null) {
				_parent._children.Remove(this);
			} else {
				gameObject.scene.roots.Remove(gameObject);
			}
		}
	}

	/// <summary>Every GameObject's transform; anchoredPosition is the local position's x and y.</summary>
	public class RectTransform : Transform {
		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
