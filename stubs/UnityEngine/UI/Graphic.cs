// Stand-ins for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Image, RawImage, Text,
// VertexHelper and the outline effects (Shadow, Outline). They keep their values; nothing is drawn
// and no mesh is built unless a caller builds one.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultGraphicMaterial;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

		protected bool useLegacyMeshGeneration { get; set; } = true;

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial ?? (defaultGraphicMaterial = new Material((Shader)null) { name = "Default UI Material" }); }
		}

		/// <summary>The material set, or the default one when none is.</summary>
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { m_Material = value; }
		}

		public virtual Material materialForRendering { get { return material; } }

		public virtual Texture mainTexture { get { return null; } }

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
		}

		/// <summary>Not called here: nothing rebuilds graphics.</summary>
		protected virtual void UpdateMaterial()
		{
			if (!IsActive()) return;
			canvasRenderer.materialCount = 1;
			canvasRenderer.SetMaterial(materialForRendering, 0);
		}

		/// <summary>Not called here: nothing rebuilds graphics.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

		public virtual void SetNativeSize() { }

		public Rect GetPixelAdjustedRect() { return rectTransform.rect; }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		public Type type { get { return m_Type; } set { m_Type = value; } }

		/// <summary>Clamped to 0..1, as in Unity.</summary>
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }

		/// <summary>Sizes the rect to the sprite's pixel size (one pixel a unit); nothing without a sprite.</summary>
		public override void SetNativeSize()
		{
			if (m_Sprite == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

		public override Texture mainTexture { get { return m_Texture; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] TextAnchor m_Alignment;

		/// <summary>null is kept as an empty string, as in Unity.</summary>
		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
	}

	/// <summary>A graphic's mesh under construction: vertices and triangle indices.</summary>
	public class VertexHelper
	{
		readonly List<Vector3> positions = new List<Vector3>();
		readonly List<Color32> colors = new List<Color32>();
		readonly List<Vector2> uvs = new List<Vector2>();
		readonly List<int> indices = new List<int>();

		public int currentVertCount { get { return positions.Count; } }

		public int currentIndexCount { get { return indices.Count; } }

		public void Clear()
		{
			positions.Clear();
			colors.Clear();
			uvs.Clear();
			indices.Clear();
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			positions.Add(position);
			colors.Add(color);
			uvs.Add(uv0);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			indices.Add(idx0);
			indices.Add(idx1);
			indices.Add(idx2);
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }

		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }

		public override void ModifyMesh(VertexHelper vh) { }
	}

	public class Outline : Shadow
	{
	}
}
