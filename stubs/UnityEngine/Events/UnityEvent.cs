// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent(<T>), which call their
// runtime listeners in the order they were added. Persistent (inspector) listeners don't exist here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();

		public void RemoveAllListeners() { listeners.Clear(); }

		internal void Add(Delegate listener) { listeners.Add(listener); }

		/// <summary>Removes every call of the same method on the same target, as Unity does.</summary>
		internal void Remove(Delegate listener) { listeners.RemoveAll(d => d.Equals(listener)); }

		/// <summary>The listeners as they are when the call starts: one added or removed by a listener counts from the next call.</summary>
		internal Delegate[] Snapshot() { return listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }

		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction call in Snapshot()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }

		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Snapshot()) call(arg0);
		}
	}
}
