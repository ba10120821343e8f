// Stand-in for the Unity engine (not Unity's code): the engine's own side. Its public members are
// the host-side calls that Unity makes and the project's files do not: a frame, setting serialized
// fields, a click, reading a graphic's mesh and material. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Host {
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static List<Object> pendingDestroys = new List<Object>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<AsyncOperation> operations = new List<AsyncOperation>();
		static Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// One frame: time advances, pending Starts run, then Updates, then coroutines and async
		/// operations move on, then the frame's destroys happen.
		/// </summary>
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var behaviours = new List<MonoBehaviour>();
			foreach (var go in Objects()) {
				foreach (var c in go._components) {
					if (c is MonoBehaviour b && b.isActiveAndEnabled) behaviours.Add(b);
				}
			}
			foreach (var b in behaviours) {
				if (!b._started && b.isActiveAndEnabled) {
					b._started = true;
					Send(b, "Start");
				}
			}
			foreach (var b in behaviours) {
				if (b._started && b.isActiveAndEnabled && !b._destroyed) Send(b, "Update");
			}
			foreach (var r in routines.ToArray()) {
				if (r.owner._destroyed || !r.owner.gameObject.activeInHierarchy) {
					routines.Remove(r);
				} else if (r.wait == null || r.wait.isDone) {
					if (!r.Step()) routines.Remove(r);
				}
			}
			foreach (var op in operations.ToArray()) {
				op.Step();
				if (op.isDone) operations.Remove(op);
			}
			while (pendingDestroys.Count > 0) {
				var obj = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		/// <summary>Sets a component's serialized fields by name, as a scene file does. A value given
		/// as (name, value) pairs builds a nested serialized object; a sequence fills a list.</summary>
		public static void Set(Component component, params (string field, object value)[] fields) {
			Assign(component, fields);
			AfterDeserialize(component);
		}

		/// <summary>Calls OnPointerClick on each enabled IPointerClickHandler of an active object.</summary>
		public static void Click(GameObject go) {
			if (!go.activeInHierarchy) return;
			foreach (var c in go._components.ToArray()) {
				if (c is IPointerClickHandler handler && ((Behaviour)c).isActiveAndEnabled) {
					handler.OnPointerClick(new PointerEventData());
				}
			}
		}

		public static IReadOnlyList<UIVertex> Mesh(Graphic graphic) { return graphic._mesh; }
		public static Material Material(Graphic graphic) { return graphic._renderMaterial; }

		internal class Routine {
			internal MonoBehaviour owner;
			internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal AsyncOperation wait;

			/// <summary>Runs to the next yield; a yielded IEnumerator runs first. False when done.</summary>
			internal bool Step() {
				while (stack.Count > 0) {
					var e = stack.Peek();
					if (!e.MoveNext()) {
						stack.Pop();
					} else if (e.Current is IEnumerator inner) {
						stack.Push(inner);
					} else {
						wait = e.Current as AsyncOperation;
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>Every object of the loaded scenes and of DontDestroyOnLoad, parents first.</summary>
		internal static List<GameObject> Objects() {
			var all = new List<GameObject>();
			var scenes = new List<Scene>(SceneManager.loaded) { SceneManager.dontDestroyOnLoad };
			foreach (var scene in scenes) {
				foreach (var root in scene.roots) Collect(root, all);
			}
			return all;
		}

		static void Collect(GameObject go, List<GameObject> all) {
			all.Add(go);
			foreach (var child in go.transform._children) Collect(child.gameObject, all);
		}

		/// <summary>Calls a parameterless method of that name, public or not, of the class or a base.</summary>
		internal static bool Send(MonoBehaviour b, string methodName) {
			var key = (b.GetType(), methodName);
			if (!_messages.TryGetValue(key, out var method)) {
				for (var t = key.Item1; method == null && t != null; t = t.BaseType) {
					method = t.GetMethod(methodName, Members, null, Type.EmptyTypes, null);
				}
				_messages[key] = method;
			}
			method?.Invoke(b, null);
			return method != null;
		}

		/// <summary>Brings Awake, OnEnable and OnDisable up to date for an object and its children.</summary>
		internal static void Refresh(GameObject go) {
			foreach (var c in go._components.ToArray()) {
				if (c is MonoBehaviour b) Refresh(b);
			}
			foreach (var child in go.transform._children.ToArray()) Refresh(child.gameObject);
		}

		internal static void Refresh(MonoBehaviour b) {
			if (b._destroyed) return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b._awoken) {
				b._awoken = true;
				Send(b, "Awake");
			}
			bool enable = active && b.enabled;
			if (enable != b._onEnabled) {
				b._onEnabled = enable;
				Send(b, enable ? "OnEnable" : "OnDisable");
			}
		}

		/// <summary>OnDisable where enabled, then OnDestroy, then the object leaves its parent or scene.</summary>
		internal static void DestroyNow(Object obj) {
			if (obj._destroyed) return;
			var go = obj as GameObject;
			var dying = new List<Object>();
			if (go != null) {
				foreach (var each in Subtree(go)) {
					dying.Add(each);
					dying.AddRange(each._components);
				}
			} else {
				dying.Add(obj);
			}
			foreach (var b in dying) {
				if (b is MonoBehaviour mb && mb._onEnabled) {
					mb._onEnabled = false;
					Send(mb, "OnDisable");
				}
			}
			foreach (var b in dying) {
				if (b is MonoBehaviour mb && mb._awoken) Send(mb, "OnDestroy");
			}
			if (go != null) {
				var parent = go.transform.parent;
				go.transform.Detach();
				if (parent != null) parent.gameObject.SendMessage("OnTransformChildrenChanged", SendMessageOptions.DontRequireReceiver);
			} else {
				((Component)obj).gameObject._components.Remove((Component)obj);
			}
			foreach (var each in dying) each._destroyed = true;
		}

		static List<GameObject> Subtree(GameObject go) {
			var all = new List<GameObject>();
			Collect(go, all);
			return all;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type) {
			for (var t = type; t != null; t = t.BaseType) {
				foreach (var f in t.GetFields(Members)) {
					if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
				}
			}
		}

		static FieldInfo Field(Type type, string name) {
			for (var t = type; t != null; t = t.BaseType) {
				var f = t.GetField(name, Members);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		static bool IsList(Type t) {
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>What Unity's serializer does: a serialized UnityEvent, [Serializable] class or list is never null.</summary>
		internal static void FillSerialized(object obj) {
			foreach (var f in SerializedFields(obj.GetType())) {
				var t = f.FieldType;
				bool made = IsList(t) || t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t);
				if (made && t.IsClass && !t.IsAbstract && f.GetValue(obj) == null) f.SetValue(obj, Create(t));
			}
		}

		static object Create(Type t) {
			var obj = t.GetConstructor(Members, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			FillSerialized(obj);
			return obj;
		}

		static void Assign(object obj, (string field, object value)[] fields) {
			foreach (var (name, value) in fields) {
				var f = Field(obj.GetType(), name);
				f.SetValue(obj, Convert(f.FieldType, value));
			}
		}

		static object Convert(Type t, object value) {
			if (value is (string, object)[] nested) {
				var obj = Create(t);
				Assign(obj, nested);
				return obj;
			}
			if (IsList(t) && value is IEnumerable items) {
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in items) list.Add(Convert(t.GetGenericArguments()[0], item));
				return list;
			}
			return value;
		}

		/// <summary>OnAfterDeserialize on each nested serialized object first, then on this one.</summary>
		static void AfterDeserialize(object obj) {
			foreach (var f in SerializedFields(obj.GetType())) {
				var value = f.GetValue(obj);
				foreach (var item in value is IList list ? list : new[] { value }) {
					if (item != null && !(item is Object) && item.GetType().IsDefined(typeof(SerializableAttribute), false)) AfterDeserialize(item);
				}
			}
			(obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}
	}
}
