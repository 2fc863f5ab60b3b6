// DOTween's ease curves (Robert Penner's equations) as plain functions of the time fraction 0..1.
// Flash eases and custom curves run linear.
using System;

namespace DG.Tweening
{
	static class EaseFunctions
	{
		/// <summary>
		/// The Back overshoot is fixed at this default here, while DOTween lets SetEase give each
		/// tween its own overshoot and also has a global default for it.
		/// </summary>
		const float Overshoot = 1.70158f;
		const float HalfPi = (float)(Math.PI / 2);
		const float TwoPi = (float)(Math.PI * 2);

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
				case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: t -= 1f; return 1f - t * t * t * t;
				case Ease.InOutQuart: if (t < 0.5f) return 8f * t * t * t * t; t -= 1f; return 1f - 8f * t * t * t * t;
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.OutQuint: t -= 1f; return t * t * t * t * t + 1f;
				case Ease.InOutQuint: if (t < 0.5f) return 16f * t * t * t * t * t; t -= 1f; return 1f + 16f * t * t * t * t * t;
				case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
				case Ease.OutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo:
					if (t == 0f || t == 1f) return t;
					return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
				case Ease.InOutCirc:
					return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t)) : 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
				case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
				case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
				case Ease.InOutBack:
				{
					const float s = Overshoot * 1.525f;
					t *= 2f;
					if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
					t -= 2f;
					return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
				}
				// The Elastic period is fixed at 0.3 of the loop (0.45 in InOutElastic), which are
				// DOTween's defaults. DOTween can also take an amplitude and a period through
				// SetEase, and this stub does not.
				case Ease.InElastic: return t == 0f || t == 1f ? t : -(float)(Math.Pow(2, 10 * (t - 1f)) * Math.Sin((t - 1.075f) * TwoPi / 0.3f));
				case Ease.OutElastic: return t == 0f || t == 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * TwoPi / 0.3f)) + 1f;
				case Ease.InOutElastic:
				{
					if (t == 0f || t == 1f) return t;
					t = t * 2f - 1f;
					var p = 0.45f;
					if (t < 0f) return -0.5f * (float)(Math.Pow(2, 10 * t) * Math.Sin((t - p / 4f) * TwoPi / p));
					return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4f) * TwoPi / p)) * 0.5f + 1f;
				}
				case Ease.InBounce: return 1f - OutBounce(1f - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : OutBounce(2f * t - 1f) * 0.5f + 0.5f;
				case Ease.INTERNAL_Zero: return 1f;
				default: return t;
			}
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
