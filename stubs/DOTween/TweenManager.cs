// DOTween's frame driver, on the engine stand-in: a hidden DontDestroyOnLoad object, made with the
// first tween, whose FixedUpdate/Update/LateUpdate step the running tweens by Time.deltaTime (or
// Time.unscaledDeltaTime for SetUpdate(true)). A tween whose target is a destroyed object is
// killed. Destroying the object (PlayerLoop.Reset) drops every tween.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		void FixedUpdate() { TweenManager.Update(UpdateType.Fixed); }

		void Update() { TweenManager.Update(UpdateType.Normal); }

		void LateUpdate() { TweenManager.Update(UpdateType.Late); }

		void OnDestroy() { TweenManager.Clear(this); }
	}

	static class TweenManager
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent component;

		static DOTweenComponent Component
		{
			get
			{
				if (component == null)
				{
					var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
					UnityEngine.Object.DontDestroyOnLoad(go);
					component = go.AddComponent<DOTweenComponent>();
				}
				return component;
			}
		}

		internal static T Add<T>(T tween) where T : Tween
		{
			if (Component != null) tweens.Add(tween);
			return tween;
		}

		internal static YieldInstruction WaitForCompletion(Tween tween) { return Component.StartCoroutine(WaitWhileRunning(tween)); }

		static IEnumerator WaitWhileRunning(Tween tween)
		{
			while (tween.active && !tween.completed) yield return null;
		}

		internal static void Remove(Tween tween) { tweens.Remove(tween); }

		internal static void Update(UpdateType updateType)
		{
			foreach (var t in tweens.Where(t => t.updateType == updateType).ToArray())
			{
				if (!t.active) continue;
				try
				{
					if (t.TargetDestroyed())
					{
						t.DoKill(false);
						continue;
					}
					t.Step((t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.DoKill(false);
				}
			}
			tweens.RemoveAll(t => !t.active);
		}

		internal static void Clear(DOTweenComponent destroyed)
		{
			if (!ReferenceEquals(destroyed, component)) return;
			foreach (var t in tweens) t.active = false;
			tweens.Clear();
			component = null;
		}
	}
}
