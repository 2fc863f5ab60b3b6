// Stand-ins for DOTween's shortcut extensions (ShortcutExtensions and the UI module): tweens of a
// component's value with the component as target, so destroying it kills them.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Tweener To(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
		}

		static Tweener To(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
		}

		static Tweener To(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
		}

		static Tweener To(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
		}

		static Color WithAlpha(Color c, float a)
		{
			c.a = a;
			return c;
		}

		// Transform

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			// This shortcut and the other shortcuts ignore the snapping flag, while in DOTween
			// true rounds each tweened value to whole numbers.
			return To(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		// RectTransform

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);
		}

		// UI

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return To(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
		{
			return To(target, () => new Vector2(target.preferredWidth, target.preferredHeight), v =>
			{
				target.preferredWidth = v.x;
				target.preferredHeight = v.y;
			}, endValue, duration);
		}
	}
}
