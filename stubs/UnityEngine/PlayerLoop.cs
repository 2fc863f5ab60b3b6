// The engine's frame loop, driven by the host and tests: each frame advances Time, loads a
// requested scene, calls Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines,
// then destroys what Destroy asked for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		class PendingInvoke
		{
			public MonoBehaviour target;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static float sceneLoadTime;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Every exception the engine caught and logged (Update, coroutines, messages), as Unity logs them.</summary>
		public static readonly List<Exception> LoggedExceptions = new List<Exception>();

		internal static void Register(MonoBehaviour behaviour) { behaviours.Add(behaviour); }

		internal static void Unregister(MonoBehaviour behaviour) { behaviours.Remove(behaviour); }

		internal static void ScheduleDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
		{
			invokes.Add(new PendingInvoke { target = target, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string methodName)
		{
			invokes.RemoveAll(i => i.target == target && (methodName == null || i.methodName == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour target, string methodName)
		{
			return invokes.Any(i => i.target == target && i.methodName == methodName);
		}

		public static void RunFrames(int frames, float deltaTime = 1f / 30f)
		{
			for (var i = 0; i < frames; i++) RunFrame(deltaTime);
		}

		/// <summary>Runs frames until the condition holds; false if it didn't within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000, float deltaTime = 1f / 30f)
		{
			for (var i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				RunFrame(deltaTime);
			}
			return condition();
		}

		public static void RunFrame(float deltaTime)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			SceneManagement.SceneManager.LoadPendingScene();
			foreach (var b in Snapshot())
			{
				if (b.Runs && !b.started)
				{
					b.started = true;
					b.CallMessage("Start");
				}
			}
			foreach (var b in Snapshot()) if (b.Runs) b.CallMessage("FixedUpdate");
			foreach (var b in Snapshot()) if (b.Runs) b.CallMessage("Update");
			foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToArray())
			{
				if (invoke.repeatRate < 0) invokes.Remove(invoke); else invoke.time += Mathf.Max(invoke.repeatRate, 0.0001f);
				if (!invoke.target) { invokes.Remove(invoke); continue; }
				var method = invoke.target.FindMessage(invoke.methodName);
				if (method != null) invoke.target.CallMessage(invoke.methodName);
			}
			foreach (var b in Snapshot())
			{
				foreach (var c in b.coroutines.ToArray()) if (!c.WaitsForEndOfFrame) c.Step();
			}
			foreach (var b in Snapshot()) if (b.Runs) b.CallMessage("LateUpdate");
			foreach (var b in Snapshot())
			{
				foreach (var c in b.coroutines.ToArray()) if (c.WaitsForEndOfFrame) c.Step();
			}
			foreach (var pair in destroyQueue.Where(p => p.Value <= Time.time).ToArray())
			{
				destroyQueue.Remove(pair);
				if (pair.Key) pair.Key.DestroyNow();
			}
		}

		static MonoBehaviour[] Snapshot() { return behaviours.ToArray(); }

		/// <summary>What the device tells every script when the app goes to or comes from the background.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (var b in Snapshot()) if (b.Runs) b.CallMessage("OnApplicationPause", paused);
		}

		public static void SendApplicationFocus(bool focus)
		{
			foreach (var b in Snapshot()) if (b.Runs) b.CallMessage("OnApplicationFocus", focus);
		}

		public static void SendApplicationQuit()
		{
			foreach (var b in Snapshot()) if (b.Runs) b.CallMessage("OnApplicationQuit");
		}

		/// <summary>Destroys every object and forgets all state of the frame loop, as a new start of the app.</summary>
		public static void Reset()
		{
			foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToArray()) go.DestroyNow();
			behaviours.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			LoggedExceptions.Clear();
			QuitRequested = false;
			Time.timeScale = 1f;
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			sceneLoadTime = 0f;
			SceneManagement.SceneManager.Reset();
		}
	}
}
