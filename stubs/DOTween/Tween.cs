// Stand-ins for DOTween's Tween, Tweener and Sequence: a tween's time advances with the frames
// (TweenManager); after its delay it takes its start value (lazily, as DOTween does), eases towards
// the end value, loops, then completes (OnComplete) and is killed (OnKill). A Sequence places tweens
// and callbacks on one timeline and drives them itself.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease easeType = DOTween.defaultEaseType;
		internal bool ignoreTimeScale;
		internal UpdateType updateType;
		internal bool autoKill = true;
		internal object target;
		internal TweenCallback onStart, onUpdate, onComplete, onKill;

		internal bool active = true;
		internal bool startupDone;
		internal bool started;
		internal bool completed;
		internal Sequence sequenceParent;
		internal float delayElapsed;
		internal int completedLoops;
		internal float position;

		/// <summary>The tween's own speed: its time advances by the frame's time times this.</summary>
		public float timeScale = 1f;

		internal Tween() { }

		/// <summary>One loop's length times the loops (an endless tween counts one loop), without the delay.</summary>
		internal float FullDuration { get { return loops < 0 ? duration : duration * loops; } }

		/// <summary>A frame of the tween's own time.</summary>
		internal void Step(float deltaTime)
		{
			if (!active) return;
			deltaTime *= timeScale;
			if (delayElapsed < delay)
			{
				delayElapsed += deltaTime;
				if (delayElapsed < delay) return;
				deltaTime = delayElapsed - delay;
				delayElapsed = delay;
			}
			Goto(completedLoops * duration + position + deltaTime);
		}

		/// <summary>Goes to a time from the start (after the delay, loops included), applying the value and calling the callbacks passed.</summary>
		internal void Goto(float fullPosition)
		{
			if (!active) return;
			if (!startupDone)
			{
				startupDone = true;
				Startup();
			}
			if (!started)
			{
				started = true;
				Fire(onStart);
				if (!active) return;
			}
			var completing = loops >= 0 && fullPosition >= duration * loops;
			var previousLoops = completedLoops;
			if (completing)
			{
				completedLoops = loops;
				position = duration;
			}
			else if (duration > 0f)
			{
				completedLoops = (int)(fullPosition / duration);
				position = fullPosition - completedLoops * duration;
			}
			var loopIndex = completing ? Math.Max(loops - 1, 0) : completedLoops;
			// A loop passed in this step ends first, so what sits at its end is applied and called.
			if (loopIndex > previousLoops) Apply(previousLoops, duration);
			Apply(loopIndex, position);
			Fire(onUpdate);
			if (completing && !completed && active)
			{
				completed = true;
				Fire(onComplete);
				if (autoKill && sequenceParent == null) DoKill(false);
			}
		}

		/// <summary>Yoyo loops run backwards every second loop; Incremental loops run as Restart.</summary>
		internal void Apply(int loopIndex, float loopPosition)
		{
			var t = duration > 0f ? loopPosition / duration : 1f;
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
			ApplyEased(EaseFunctions.Evaluate(easeType, t), loopIndex);
		}

		/// <summary>Back to the start of the first loop, applying the start value.</summary>
		internal void Rewind()
		{
			completed = false;
			completedLoops = 0;
			position = 0f;
			if (startupDone) Apply(0, 0f);
		}

		internal abstract void Startup();

		internal abstract void ApplyEased(float easedTime, int loopIndex);

		/// <summary>Whether the tween's target (or a nested tween's) is a destroyed engine object.</summary>
		internal virtual bool TargetDestroyed()
		{
			var o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		internal void DoComplete()
		{
			if (!active || loops < 0) return;
			Goto(FullDuration);
		}

		internal void DoKill(bool complete)
		{
			if (!active) return;
			if (complete) DoComplete();
			if (!active) return;
			active = false;
			OnKilled();
			Fire(onKill);
		}

		internal virtual void OnKilled() { }

		/// <summary>An exception in a callback is logged and the tween goes on.</summary>
		internal static void Fire(TweenCallback callback)
		{
			if (callback == null) return;
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener() { }
	}

	/// <summary>A value of type T between its start (read when the tween starts) and end.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly T endValue;
		readonly Func<T, T, float, T> lerp;
		T startValue;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = Math.Max(duration, 0f);
			this.lerp = lerp;
		}

		internal override void Startup() { startValue = getter(); }

		internal override void ApplyEased(float easedTime, int loopIndex) { setter(lerp(startValue, endValue, easedTime)); }
	}

	public sealed class Sequence : Tween
	{
		class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		readonly List<Item> items = new List<Item>();
		float lastTweenInsertTime;
		int lastLoopIndex;
		float previousTime = -1f;

		internal Sequence() { easeType = Ease.Linear; }

		internal Sequence DoInsert(float atPosition, Tween t)
		{
			if (t == null || !t.active || t.sequenceParent != null) return this;
			TweenManager.Remove(t);
			t.sequenceParent = this;
			if (t.loops < 0) t.loops = 1;
			items.Add(new Item { at = atPosition + t.delay, tween = t });
			lastTweenInsertTime = atPosition;
			duration = Math.Max(duration, atPosition + t.delay + t.FullDuration);
			return this;
		}

		internal Sequence DoAppend(Tween t) { return DoInsert(duration, t); }

		internal Sequence DoJoin(Tween t) { return DoInsert(lastTweenInsertTime, t); }

		internal Sequence DoAppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		internal Sequence DoInsertCallback(float atPosition, TweenCallback callback)
		{
			items.Add(new Item { at = atPosition, callback = callback });
			duration = Math.Max(duration, atPosition);
			return this;
		}

		internal Sequence DoAppendCallback(TweenCallback callback) { return DoInsertCallback(duration, callback); }

		internal override void Startup() { }

		/// <summary>The items in the order they were added: a tween plays once its time is reached, a callback is called when its time is passed.</summary>
		internal override void ApplyEased(float easedTime, int loopIndex)
		{
			var time = easedTime * duration;
			if (loopIndex != lastLoopIndex)
			{
				for (var i = items.Count - 1; i >= 0; i--)
				{
					if (items[i].tween != null) items[i].tween.Rewind();
				}
				lastLoopIndex = loopIndex;
				previousTime = -1f;
			}
			foreach (var item in items.ToArray())
			{
				if (!active) return;
				if (item.callback != null)
				{
					if (item.at > previousTime && item.at <= time) Fire(item.callback);
					continue;
				}
				var local = time - item.at;
				if (local < 0f || item.tween.completed && local >= item.tween.FullDuration) continue;
				item.tween.completed = false;
				item.tween.Goto(Math.Min(local, item.tween.FullDuration));
			}
			previousTime = time;
		}

		internal override bool TargetDestroyed()
		{
			if (base.TargetDestroyed()) return true;
			foreach (var item in items)
			{
				if (item.tween != null && item.tween.TargetDestroyed()) return true;
			}
			return false;
		}

		internal override void OnKilled()
		{
			foreach (var item in items)
			{
				if (item.tween != null) item.tween.DoKill(false);
			}
		}
	}
}
