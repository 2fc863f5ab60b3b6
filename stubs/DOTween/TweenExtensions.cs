// Stand-ins for DOTween's TweenSettingsExtensions (settings, callbacks and the Sequence builders,
// chainable) and TweenExtensions (control: Kill, Complete, state queries, WaitForCompletion).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		/// <summary>-1 loops for ever; 0 counts as 1, as in DOTween.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loopType = loopType;
			return t.SetLoops(loops);
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.ignoreTimeScale = isIndependentUpdate;
			return t;
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			t.updateType = updateType;
			t.ignoreTimeScale = isIndependentUpdate;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onKill = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t) { return s.DoAppend(t); }

		public static Sequence Join(this Sequence s, Tween t) { return s.DoJoin(t); }

		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.DoInsert(atPosition, t); }

		public static Sequence AppendInterval(this Sequence s, float interval) { return s.DoAppendInterval(interval); }

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.DoAppendCallback(callback); }

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { return s.DoInsertCallback(atPosition, callback); }
	}

	public static class TweenExtensions
	{
		/// <summary>Stops the tween for good (first going to its end when complete); OnKill is called. A tween nested in a Sequence is killed with it only.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.sequenceParent != null) return;
			t.DoKill(complete);
		}

		public static void Complete(this Tween t)
		{
			if (t == null || t.sequenceParent != null) return;
			t.DoComplete();
		}

		public static bool IsActive(this Tween t) { return t != null && t.active; }

		/// <summary>For a coroutine: yields until the tween completes or is killed.</summary>
		public static YieldInstruction WaitForCompletion(this Tween t) { return TweenManager.WaitForCompletion(t); }
	}
}
