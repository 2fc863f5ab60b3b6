/*
 * Registry of UI components stored under caller-chosen keys, used to redraw a view from scratch.
 * Push records a component along with its original anchored position or preferred size. ClearAll
 * resets every registered component and deactivates its object. The setter methods then look up an
 * element, reactivate its object and apply one value, so only elements touched after a ClearAll
 * end up visible.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RefreshHelper
{
	public void Push(object key, Component target)
	{
		RefreshHelper.ComponentData componentData = new RefreshHelper.ComponentData();
		componentData.Target = target;
		LayoutElement layoutElement = target as LayoutElement;
		if (layoutElement != null)
		{
			componentData.OriginalPreferedSize = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
		}
		RectTransform rectTransform = target as RectTransform;
		if (rectTransform != null)
		{
			componentData.OriginalAnchoredPosition = rectTransform.anchoredPosition;
		}
		// Dictionary.Add throws on a key that was already pushed, so each key is registered once.
		this.elements.Add(key, componentData);
	}

	public void ClearAll()
	{
		foreach (KeyValuePair<object, RefreshHelper.ComponentData> keyValuePair in this.elements)
		{
			this.ClearComponent(keyValuePair.Value);
			keyValuePair.Value.Target.gameObject.SetActive(false);
		}
	}

	private void ClearComponent(RefreshHelper.ComponentData data)
	{
		if (data.Tween != null)
		{
			Tween tween = data.Tween;
			TweenUtils.KillAndNull<Tween>(ref tween, false);
			data.Tween = null;
		}
		Component target = data.Target;
		// Each component type gets one reset and then returns. Animators are stopped and unbound,
		// rect transforms get unit scale and their pushed position back, canvas groups get full
		// opacity, and layout elements get their pushed preferred size.
		Animator animator = target as Animator;
		if (animator != null)
		{
			animator.enabled = false;
			animator.runtimeAnimatorController = null;
			return;
		}
		RectTransform rectTransform = target as RectTransform;
		if (rectTransform != null)
		{
			rectTransform.localScale = Vector3.one;
			rectTransform.anchoredPosition = data.OriginalAnchoredPosition;
			return;
		}
		CanvasGroup canvasGroup = target as CanvasGroup;
		if (canvasGroup != null)
		{
			canvasGroup.alpha = 1f;
			return;
		}
		LayoutElement layoutElement = target as LayoutElement;
		if (layoutElement != null)
		{
			layoutElement.preferredWidth = data.OriginalPreferedSize.x;
			layoutElement.preferredHeight = data.OriginalPreferedSize.y;
			return;
		}
	}

	public T GetElement<T>(object key) where T : Component
	{
		// If the stored component is not a T, the as-cast yields null, so each key must be read
		// with the type it was pushed as.
		return this.GetData(key).Target as T;
	}

	public RefreshHelper.ComponentData GetData(object key)
	{
		RefreshHelper.ComponentData result;
		if (!this.elements.TryGetValue(key, out result))
		{
			throw new Exception("Not found element for RefreshHelper: " + key);
		}
		return result;
	}

	public void Text(object key, string text)
	{
		TextV2 element = this.GetElement<TextV2>(key);
		element.gameObject.SetActive(true);
		element.text = text;
	}

	public void ImageColor(object key, Color color)
	{
		Image element = this.GetElement<Image>(key);
		element.gameObject.SetActive(true);
		element.color = color;
	}

	public void TextColor(object key, Color color)
	{
		TextV2 element = this.GetElement<TextV2>(key);
		element.gameObject.SetActive(true);
		element.color = color;
	}

	public void ImageSprite(object key, Sprite sprite)
	{
		Image element = this.GetElement<Image>(key);
		element.gameObject.SetActive(true);
		element.sprite = sprite;
		element.SetNativeSize();
	}

	public void LocalScale(object key, Vector3 scale)
	{
		RectTransform element = this.GetElement<RectTransform>(key);
		element.gameObject.SetActive(true);
		element.localScale = scale;
	}

	public void Activate(object key)
	{
		// Unlike the other setters, this indexes the dictionary directly, so an unknown key raises
		// KeyNotFoundException instead of the message from GetData.
		this.elements[key].Target.gameObject.SetActive(true);
	}

	public void Animator(object key, RuntimeAnimatorController animator, string stateName)
	{
		Animator element = this.GetElement<Animator>(key);
		element.gameObject.SetActive(true);
		element.runtimeAnimatorController = animator;
		element.enabled = true;
		// Starts the named state on layer 0 from its beginning. The object must also carry an
		// Image, which is resized to its sprite's native size.
		element.Play(stateName, 0, 0f);
		element.gameObject.GetComponent<Image>().SetNativeSize();
	}

	public void CanvasGroupAlpha(object key, float alpha)
	{
		CanvasGroup element = this.GetElement<CanvasGroup>(key);
		element.gameObject.SetActive(true);
		element.alpha = alpha;
	}

	public T GetInstance<T>(object key)
	{
		PrefabInstance element = this.GetElement<PrefabInstance>(key);
		element.gameObject.SetActive(true);
		return element.GetInstance<T>();
	}

	private Dictionary<object, RefreshHelper.ComponentData> elements = new Dictionary<object, RefreshHelper.ComponentData>();

	/// <summary>
	/// Per-key record holding the target, the values ClearAll restores and an optional tween that
	/// ClearAll kills.
	/// </summary>
	public class ComponentData
	{
		public Component Target { get; set; }

		public Vector2 OriginalPreferedSize { get; set; }

		public Vector2 OriginalAnchoredPosition { get; set; }

		public Tween Tween { get; set; }
	}
}
