// Stand-in for UnityEngine.RectTransform: a Transform with the UI layout values (anchors, pivot,
// anchored position, size) as plain numbers. As in Unity the anchored position is what is kept:
// localPosition is worked out from it, the anchors and the parent's rect, so a parent's resize moves
// the children anchored to its edges. A root Canvas's rect is the screen. Rotation is not applied.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchoredPosition;
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] float m_LocalPositionZ;

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }

		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		public override Vector3 localPosition
		{
			get
			{
				var offset = AnchorReferencePoint();
				return new Vector3(m_AnchoredPosition.x + offset.x, m_AnchoredPosition.y + offset.y, m_LocalPositionZ);
			}
			set
			{
				var offset = AnchorReferencePoint();
				m_AnchoredPosition = new Vector2(value.x - offset.x, value.y - offset.y);
				m_LocalPositionZ = value.z;
			}
		}

		/// <summary>The rect in local space: its size from the parent's rect, the anchors and sizeDelta; placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				var size = Size();
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin { get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); } }

		public Vector2 offsetMax { get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); } }

		/// <summary>Bottom left, top left, top right, bottom right.</summary>
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			var origin = position;
			var scale = lossyScale;
			for (var i = 0; i < 4; i++) fourCornersArray[i] = origin + Vector3.Scale(scale, fourCornersArray[i]);
		}

		Vector2 Size()
		{
			var parentRect = parent as RectTransform;
			if (parentRect != null) return Vector2.Scale(parentRect.rect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
			var canvas = gameObject.GetComponent<Canvas>();
			if (canvas != null && canvas.renderMode != RenderMode.WorldSpace) return new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
			return m_SizeDelta;
		}

		/// <summary>Where anchoredPosition (0, 0) is in the parent's space.</summary>
		Vector2 AnchorReferencePoint()
		{
			var parentRect = parent as RectTransform;
			if (parentRect == null) return Vector2.zero;
			var r = parentRect.rect;
			var point = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
			return new Vector2(r.x + r.width * point.x, r.y + r.height * point.y);
		}

		internal static bool IsRequiredBy(Type componentType)
		{
			return typeof(UIBehaviour).IsAssignableFrom(componentType) || typeof(Canvas).IsAssignableFrom(componentType);
		}

		/// <summary>
		/// AddComponent of a Transform type: a RectTransform takes the place of the object's
		/// Transform (same parent, sibling index, children and local values); otherwise the existing
		/// one is returned.
		/// </summary>
		internal static Transform ReplaceTransform(GameObject go, Type type)
		{
			var old = go.transform;
			if (type.IsInstanceOfType(old) || !old.GetType().IsAssignableFrom(type)) return old;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.gameObjectValue = go;
			var parentTransform = old.parent;
			var index = old.GetSiblingIndex();
			old.DetachFromParent();
			if (parentTransform != null)
			{
				t.AttachForClone(parentTransform);
				parentTransform.children.Remove(t);
				parentTransform.children.Insert(index, t);
			}
			foreach (var child in old.children.ToArray())
			{
				child.DetachFromParent();
				child.AttachForClone(t);
			}
			go.components[0] = t;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			old.destroyed = true;
			return t;
		}
	}
}
