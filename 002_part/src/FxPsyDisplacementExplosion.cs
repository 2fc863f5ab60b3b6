/*
 * Plays a one-shot burst that grows the sprite from 0.1 to 1.2 scale while fading it out over 0.6
 * seconds, then destroys it.
 */
using DG.Tweening;
using UnityEngine;

public class FxPsyDisplacementExplosion : MonoBehaviour
{
	static readonly Vector3 InitialScale = new Vector3(0.1f, 0.1f, 1f);
	static readonly Vector3 MaxScale = new Vector3(1.2f, 1.2f, 1f);

	[SerializeField] SpriteRenderer sprite;

	void Start()
	{
		sprite.transform.localScale = InitialScale;

		var sequence = DOTween.Sequence();

		// Both tweens are inserted at time 0, so the fade and the scale run together and the
		// sequence ends after 0.6 seconds.
		sequence.Insert(0, DOTween
			.ToAlpha(() => sprite.color, c => sprite.color = c, 0f, 0.6f)
			.SetEase(Ease.InOutQuad));
		sequence.Insert(0, sprite.transform
			.DOScale(MaxScale, 0.6f)
			.SetEase(Ease.OutExpo));

		sequence.OnComplete(() => Destroy(gameObject));
	}
}
