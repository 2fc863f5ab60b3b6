// Stand-in for DOTween (namespace DG.Tweening): the static entry (To, Sequence, Kill), the enums and
// callback types. Tweens run on the engine stand-in's frames; see Tween.cs and TweenManager.cs.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
		InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
		Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
	}

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum UpdateType { Normal, Late, Fixed, Manual }

	public delegate void TweenCallback();

	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;

		public static Sequence Sequence() { return TweenManager.Add(new Sequence()); }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			// Returns a plain Tweener that does a straight lerp from the start value to the end
			// value, where DOTween returns a TweenerCore that carries plugin options this stub
			// lacks.
			return TweenManager.Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Color>(getter, setter, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));
		}

		/// <summary>The alpha of a color from its current one to endValue.</summary>
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<float>(() => getter().a, a =>
			{
				var c = getter();
				c.a = a;
				setter(c);
			}, endValue, duration, (a, b, t) => a + (b - a) * t));
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);
}
