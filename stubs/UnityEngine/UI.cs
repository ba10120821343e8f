// Stand-in for the Unity engine (not Unity's code): UI graphics, buttons and pointer events, with
// no renderer. A graphic rebuilds its mesh and its material at once when marked dirty. See README.md.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
	public class PointerEventData { }

	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.UI {
	public interface IMaterialModifier {
		Material GetModifiedMaterial(Material baseMaterial);
	}

	public class VertexHelper {
		internal List<UIVertex> _vertices = new List<UIVertex>();

		public int currentVertCount { get { return _vertices.Count; } }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = _vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { _vertices[i] = vertex; }
	}

	public abstract class BaseMeshEffect : MonoBehaviour {
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Graphic : MonoBehaviour {
		static Material _defaultMaterial = new Material(Shader.Find("UI/Default"));
		internal List<UIVertex> _mesh;
		internal Material _renderMaterial;

		public Color color { get; set; }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		void OnEnable() {
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>Rebuilds the quad through every enabled BaseMeshEffect on this object.</summary>
		public void SetVerticesDirty() {
			var vh = new VertexHelper();
			for (int i = 0; i < 4; i++) vh._vertices.Add(new UIVertex());
			foreach (var effect in Enabled<BaseMeshEffect>()) effect.ModifyMesh(vh);
			_mesh = vh._vertices;
		}

		/// <summary>Rebuilds the material for rendering through every enabled IMaterialModifier.</summary>
		public void SetMaterialDirty() {
			var material = _defaultMaterial;
			foreach (var modifier in Enabled<IMaterialModifier>()) material = modifier.GetModifiedMaterial(material);
			_renderMaterial = material;
		}

		List<T> Enabled<T>() {
			var all = new List<T>();
			gameObject.GetComponents(all);
			all.RemoveAll(c => !((Behaviour)(object)c).isActiveAndEnabled);
			return all;
		}
	}

	public class Image : Graphic { }

	public class Text : Graphic { }

	public class Button : MonoBehaviour, IPointerClickHandler {
		public UnityEvent onClick { get; } = new UnityEvent();

		public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }
	}
}
