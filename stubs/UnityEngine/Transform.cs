// Stand-in for UnityEngine.Transform: the parent/children tree, with plain positions (a child's
// position is its parent's plus its scaled local position; rotation is not applied to positions).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		public virtual Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentValue; }
			set { SetParent(value); }
		}

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
			set { localPosition = parentValue == null ? value : Vector3.Scale(Inverse(parentValue.lossyScale), value - parentValue.position); }
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		static Vector3 Inverse(Vector3 v) { return new Vector3(v.x == 0 ? 0 : 1 / v.x, v.y == 0 ? 0 : 1 / v.y, v.z == 0 ? 0 : 1 / v.z); }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentValue) return;
			var wasActive = gameObject.activeInHierarchy;
			var worldPosition = position;
			DetachFromParent();
			parentValue = newParent;
			if (newParent != null) newParent.children.Add(this);
			// Only the world position is carried over here, while Unity with worldPositionStays
			// also keeps the world rotation and scale by changing localRotation and localScale.
			if (worldPositionStays) position = worldPosition;
			if (wasActive != gameObject.activeInHierarchy) HierarchyActiveChanged(!wasActive);
		}

		internal void AttachForClone(Transform newParent)
		{
			parentValue = newParent;
			newParent.children.Add(this);
		}

		internal void DetachFromParent()
		{
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = null;
		}

		public void DetachChildren()
		{
			foreach (var child in children.ToArray()) child.SetParent(null);
		}

		public bool IsChildOf(Transform other)
		{
			for (var t = this; t != null; t = t.parentValue)
			{
				if (t == other) return true;
			}
			return false;
		}

		/// <summary>
		/// A root gives 0 here, while Unity gives its index among the scene's root objects;
		/// likewise SetSiblingIndex does nothing on a root, where Unity reorders the roots.
		/// </summary>
		public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (parentValue == null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		/// <summary>A child by name, or by a path of names separated by '/'.</summary>
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// Moves along the world axes, while Unity's one-argument Translate uses Space.Self and
		/// moves along the transform's own rotated axes.
		/// </summary>
		public void Translate(Vector3 translation) { position += translation; }

		/// <summary>A world point in this transform's space (its position and scale; rotation is not applied).</summary>
		public Vector3 InverseTransformPoint(Vector3 position) { return Vector3.Scale(Inverse(lossyScale), position - this.position); }

		internal void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			found.AddRange(gameObject.GetComponents<T>());
			foreach (var child in children.ToArray()) child.Collect(found, includeInactive);
		}

		/// <summary>Calls Awake/OnEnable or OnDisable down the subtree whose active state changed.</summary>
		internal void HierarchyActiveChanged(bool nowActive)
		{
			foreach (var c in gameObject.components.ToArray())
			{
				if (gameObject.destroyed || nowActive != gameObject.activeInHierarchy) return;
				if (nowActive) c.Activate(); else c.Deactivate(true);
			}
			foreach (var child in children.ToArray())
			{
				if (child.gameObject.activeSelf) child.HierarchyActiveChanged(nowActive);
			}
		}
	}
}
