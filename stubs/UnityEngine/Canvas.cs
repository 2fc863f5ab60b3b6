// Stand-ins for UnityEngine.Canvas, CanvasGroup and CanvasRenderer: plain values, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	/// <summary>A root canvas that isn't in world space gives its RectTransform the screen's size (divided by scaleFactor).</summary>
	public sealed class Canvas : Behaviour
	{
		[SerializeField] RenderMode m_RenderMode;
		[SerializeField] float m_ScaleFactor = 1f;

		public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }

		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

		/// <summary>Whether the enabled groups from this object up allow interaction.</summary>
		internal static bool AllowsInteraction(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable) return false;
				}
			}
			return true;
		}
	}

	public sealed class CanvasRenderer : Component
	{
		readonly List<Material> materials = new List<Material>();

		public int materialCount
		{
			get { return materials.Count; }
			set
			{
				while (materials.Count < value) materials.Add(null);
				if (materials.Count > value) materials.RemoveRange(value, materials.Count - value);
			}
		}

		public void SetMaterial(Material material, int index)
		{
			if (index >= materials.Count) materialCount = index + 1;
			materials[index] = material;
		}
	}
}
