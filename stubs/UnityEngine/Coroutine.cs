// Stand-in for Unity's coroutines and yield instructions, stepped once a frame by PlayerLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		static readonly object NextFrame = new object();
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal int lastStepFrame = -1;
		object waitingFor;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool WaitsForEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		bool Ready()
		{
			var nested = waitingFor as Coroutine;
			if (nested != null) return nested.done;
			var custom = waitingFor as CustomYieldInstruction;
			if (custom != null) return !custom.keepWaiting;
			var operation = waitingFor as AsyncOperation;
			if (operation != null) return operation.isDone;
			if (waitingFor is WaitForSeconds) return Time.time >= resumeAt;
			return true;
		}

		/// <summary>Runs the routine to its next yield if what it waits for is over.</summary>
		internal void Step()
		{
			if (done || lastStepFrame == Time.frameCount && waitingFor != null && !WaitsForEndOfFrame || !Ready()) return;
			lastStepFrame = Time.frameCount;
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Stop();
				return;
			}
			waitingFor = routine.Current;
			var seconds = waitingFor as WaitForSeconds;
			if (seconds != null) resumeAt = Time.time + seconds.seconds;
			var inner = waitingFor as IEnumerator;
			if (inner != null && !(inner is CustomYieldInstruction)) waitingFor = owner.StartCoroutine(inner);
			if (waitingFor == null) waitingFor = NextFrame;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// Step treats this like any other unknown value, so the routine resumes on the next step,
	/// whereas Unity resumes it after the next fixed update.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;

		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; internal set; }

		public virtual float progress { get { return isDone ? 1f : 0f; } }

		/// <summary>
		/// This is only stored, and this class never reads it. In Unity, a scene load with this set
		/// false stops at progress 0.9 and doesn't complete until it is set true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed = delegate { };

		internal void Complete()
		{
			isDone = true;
			completed(this);
		}
	}
}
