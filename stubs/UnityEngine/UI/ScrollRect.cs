// Stand-in for UnityEngine.UI.ScrollRect: no dragging, inertia or events. The normalized position
// is worked out from the content's and the viewport's rects as Unity does; setting it moves the content.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }

		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

		public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }

		public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		/// <summary>The rect's lower corner and size on an axis, in world space.</summary>
		static void Bounds(RectTransform rt, int axis, out float min, out float size)
		{
			var corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			min = axis == 0 ? corners[0].x : corners[0].y;
			size = axis == 0 ? corners[2].x - corners[0].x : corners[2].y - corners[0].y;
		}

		float GetNormalizedPosition(int axis)
		{
			if (m_Content == null) return 0f;
			float contentMin, contentSize, viewMin, viewSize;
			Bounds(m_Content, axis, out contentMin, out contentSize);
			Bounds(ViewRect, axis, out viewMin, out viewSize);
			if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null) return;
			float contentMin, contentSize, viewMin, viewSize;
			Bounds(m_Content, axis, out contentMin, out contentSize);
			Bounds(ViewRect, axis, out viewMin, out viewSize);
			var delta = viewMin - value * (contentSize - viewSize) - contentMin;
			if (Mathf.Abs(delta) <= 0.01f) return;
			var position = m_Content.position;
			if (axis == 0) position.x += delta; else position.y += delta;
			m_Content.position = position;
		}
	}
}
