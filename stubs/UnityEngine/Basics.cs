// Stand-in for the Unity engine (not Unity's code): values, time, logging, yield instructions and
// the overlay-canvas rule for screen points, as far as the project's files call them. See README.md.
using System;
using System.Collections;

namespace UnityEngine {
	public record struct Vector2(float x, float y) {
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(d * a.x, d * a.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + t * (b - a); }
	}

	public record struct Vector3(float x, float y, float z) {
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public record struct Color(float r, float g, float b, float a = 1f) {
		public static Color Lerp(Color from, Color to, float t) {
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
				from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public struct UIVertex {
		public Vector3 normal;
	}

	public static class Mathf {
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
	}

	public static class Random {
		static System.Random _random = new System.Random();

		/// <summary>The maximum is excluded.</summary>
		public static int Range(int min, int max) { return _random.Next(min, max); }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("[Log] " + message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
		public static void LogWarningFormat(string format, params object[] args) { Console.WriteLine("[Warning] " + string.Format(format, args)); }
	}

	public interface ISerializationCallbackReceiver {
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	/// <summary>Holds a coroutine while keepWaiting.</summary>
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>A scene load or unload: progress climbs to 0.9 over frames and holds there while
	/// allowSceneActivation is false; then the work is done.</summary>
	public class AsyncOperation {
		Action _finish;

		internal AsyncOperation(Action finish) {
			_finish = finish;
			Host.operations.Add(this);
		}

		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public bool allowSceneActivation { get; set; } = true;

		internal void Step() {
			if (progress < 0.9f) {
				progress = Mathf.Min(0.9f, progress + 0.3f);
			} else if (allowSceneActivation) {
				_finish();
				progress = 1f;
				isDone = true;
			}
		}
	}

	/// <summary>No renderer: every shader name is found.</summary>
	public class Shader : Object {
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>No build settings or scene files: every scene name can be loaded.</summary>
	public static class Application {
		public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
	}

	public class Material : Object {
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; }
	}

	public class Camera : Behaviour {
		/// <summary>The first enabled Camera, or null.</summary>
		public static Camera main {
			get {
				foreach (var go in Host.Objects()) {
					var camera = go.GetComponent<Camera>();
					if (camera != null && camera.isActiveAndEnabled) return camera;
				}
				return null;
			}
		}
	}

	/// <summary>The overlay rule: a screen point is the world point's x and y, and a point local to
	/// a rect is the screen point less the rect's world position.</summary>
	public static class RectTransformUtility {
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = screenPoint - rect.position;
			return true;
		}
	}
}
