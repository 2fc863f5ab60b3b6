// Stand-in for UnityEngine.GameObject: a node of the scene tree holding components, with Unity's
// activation rules (Awake/OnEnable when it first becomes active in the hierarchy).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		bool activeSelfValue = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tag = "Untagged";
			AddComponentInternal(typeof(Transform));
			all.Add(this);
			foreach (var type in components)
			{
				AddComponent(type);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public string tag { get; set; }

		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool CompareTag(string value) { return tag == value; }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value || destroyed) return;
			var wasActive = activeInHierarchy;
			activeSelfValue = value;
			if (wasActive != activeInHierarchy)
			{
				transform.HierarchyActiveChanged(!wasActive);
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var component = AddComponentInternal(type);
			if (activeInHierarchy) component.Activate();
			return component;
		}

		internal Component AddComponentInternal(Type type)
		{
			// A RectTransform replaces the Transform, and the UI components bring one, as in Unity.
			if (components.Count > 0 && typeof(Transform).IsAssignableFrom(type)) return RectTransform.ReplaceTransform(this, type);
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObjectValue = this;
			components.Add(component);
			if (RectTransform.IsRequiredBy(type)) RectTransform.ReplaceTransform(this, typeof(RectTransform));
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			transform.Collect(found, includeInactive);
			return found.ToArray();
		}

		/// <summary>
		/// This also finds components on inactive parents, whereas Unity's call without an
		/// includeInactive argument skips inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// Only a whole-name match counts here, whereas Unity's Find also takes a path of names
		/// split by '/'.
		/// </summary>
		public static GameObject Find(string name) { return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name); }

		/// <summary>
		/// A tag that is not defined just gives null here, whereas Unity throws for a tag missing
		/// from the tag list.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tag == tag); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray(); }

		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in components.OfType<MonoBehaviour>().ToArray()) c.CallMessage(methodName, value);
		}

		public void BroadcastMessage(string methodName, object value = null)
		{
			foreach (var c in GetComponentsInChildren<MonoBehaviour>()) c.CallMessage(methodName, value);
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			var wasActive = activeInHierarchy;
			foreach (var c in components.ToArray())
			{
				c.Deactivate(wasActive);
			}
			destroyed = true;
			foreach (var c in components.ToArray())
			{
				c.CallOnDestroy();
				c.destroyed = true;
			}
			transform.DetachFromParent();
			all.Remove(this);
		}
	}
}
