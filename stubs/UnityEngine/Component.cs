// Stand-in for UnityEngine.Component and Behaviour.
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }

		public Transform transform { get { return gameObjectValue.transform; } }

		public override string name
		{
			get { return gameObjectValue != null ? gameObjectValue.name : base.name; }
			set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; }
		}

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public bool CompareTag(string value) { return gameObject.CompareTag(value); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public Component GetComponent(System.Type type) { return gameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		/// <summary>The object became active in the hierarchy, or the component was added to an active one.</summary>
		internal virtual void Activate() { }

		/// <summary>The object stops being active in the hierarchy, or is destroyed.</summary>
		internal virtual void Deactivate(bool wasActive) { }

		internal virtual void CallOnDestroy() { }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
			// destroy a Transform component and logs an error.
			if (this is Transform)
			{
				gameObject.DestroyNow();
				return;
			}
			Deactivate(gameObject.activeInHierarchy);
			CallOnDestroy();
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				EnabledChanged();
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }

		internal virtual void EnabledChanged() { }
	}
}
