// Stand-in for UnityEngine.MonoBehaviour: Unity's message methods (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, ...) found by name, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal bool awoken;
		internal bool started;
		bool onEnableCalled;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public bool useGUILayout { get; set; }

		internal MethodInfo FindMessage(string methodName)
		{
			Dictionary<string, MethodInfo> methods;
			lock (messageCache)
			{
				if (!messageCache.TryGetValue(GetType(), out methods))
				{
					messageCache[GetType()] = methods = new Dictionary<string, MethodInfo>();
				}
				MethodInfo method;
				if (!methods.TryGetValue(methodName, out method))
				{
					for (var type = GetType(); type != null && method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					{
						method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
					}
					methods[methodName] = method;
				}
				return method;
			}
		}

		internal bool HasMessage(string methodName) { return FindMessage(methodName) != null; }

		/// <summary>Calls a Unity message; an exception is logged, as Unity does, and the frame goes on.</summary>
		internal void CallMessage(string methodName, object value = null)
		{
			var method = FindMessage(methodName);
			if (method == null) return;
			try
			{
				var result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
				var routine = result as IEnumerator;
				// Any message that returns an IEnumerator is run as a coroutine here, Awake and
				// Update included, while Unity does this only for Start and some event messages.
				if (routine != null) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal override void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				PlayerLoop.Register(this);
				CallMessage("Awake");
				if (destroyed || !gameObject.activeInHierarchy) return;
			}
			if (enabled && !onEnableCalled && gameObject.activeInHierarchy)
			{
				onEnableCalled = true;
				CallMessage("OnEnable");
			}
		}

		internal override void Deactivate(bool wasActive)
		{
			if (onEnableCalled)
			{
				onEnableCalled = false;
				CallMessage("OnDisable");
			}
			StopAllCoroutines();
		}

		internal override void EnabledChanged()
		{
			if (!awoken || !gameObject.activeInHierarchy) return;
			if (enabled && !onEnableCalled)
			{
				onEnableCalled = true;
				CallMessage("OnEnable");
			}
			else if (!enabled && onEnableCalled)
			{
				onEnableCalled = false;
				CallMessage("OnDisable");
			}
		}

		internal override void CallOnDestroy()
		{
			PlayerLoop.Unregister(this);
			if (awoken) CallMessage("OnDestroy");
		}

		internal bool Runs { get { return awoken && !destroyed && enabled && gameObject.activeInHierarchy; } }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			// A name that isn't found gives a NullReferenceException here, while Unity logs an
			// error that the coroutine couldn't be started.
			return StartCoroutine((IEnumerator)FindMessage(methodName).Invoke(this, null));
		}

		public void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine != null) coroutine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in coroutines.Where(c => c.routine == routine).ToArray()) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (var c in coroutines.ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }

		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
