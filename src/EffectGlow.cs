/*
 * Writes the glow value into the normal of every vertex of the attached UI graphic. While the
 * component is enabled, it also swaps the graphic's material for one shared material built from
 * the "UI/Glow" shader. Changing glow or toggling the component marks both the material and the
 * vertices dirty, so the graphic calls ModifyMesh and GetModifiedMaterial again.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EffectGlow : BaseMeshEffect, IMaterialModifier {

    public float		glow = 2.0f;

    /// <summary>
    /// The material is static, so every EffectGlow shares one instance, created lazily the first
    /// time glowMaterial is read.
    /// </summary>
    static Material		_glowMaterial;
	bool				_enabled;

    public void SetGlow(float glow)
    {
        this.glow = glow;
		// Marking the material dirty makes the graphic ask GetModifiedMaterial again, and marking
		// the vertices dirty reruns ModifyMesh so the new value reaches the normals.
		GetComponent<Graphic>().SetMaterialDirty();
		GetComponent<Graphic>().SetVerticesDirty();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            var vi = new UIVertex();
            vh.PopulateUIVertex(ref vi, i);
            // All three normal components carry the same value; for example, glow 2 gives the
            // normal (2, 2, 2) on every vertex.
            vi.normal = new Vector3(glow, glow, glow);
            vh.SetUIVertex(vi, i);
        }
    }

    public static Material glowMaterial
    {
        get
        {
            if (_glowMaterial == null )
            {
                _glowMaterial = new Material(Shader.Find("UI/Glow"));
            }
            return _glowMaterial;
        }
    }
	public Material GetModifiedMaterial(Material baseMaterial)
	{
		if( _enabled )
		{
			return glowMaterial;
		}
		return baseMaterial;
	}

	void OnEnable()
	{
		// Only _enabled decides which material GetModifiedMaterial returns, so OnEnable and
		// OnDisable must flip it and then dirty the graphic for the swap to show.
		_enabled = true;
		GetComponent<Graphic>().SetMaterialDirty();
		GetComponent<Graphic>().SetVerticesDirty();
	}

	void OnDisable()
	{
		_enabled = false;
      	GetComponent<Graphic>().SetMaterialDirty();
      	GetComponent<Graphic>().SetVerticesDirty();
    }
}
