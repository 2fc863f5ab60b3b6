/*
 * Represents a resource pickup dropped in battle. Init picks the glow sprite and start animation
 * and subscribes to BattleEnded. Non-water loot is collected by itself once timeToAutoPick seconds
 * of fixed time have passed since Awake, or when the battle ends. Water instead fades out after
 * BattleParams.TimeToAutoHideWater, or when the left team wins. Collect grants the resource once,
 * shows floating text and fades the item out.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FxLoot : MonoBehaviour
{
	[SerializeField] Button button;
	[SerializeField] SpriteRenderer icon;
	[SerializeField] Animator animator;

	[SerializeField] Sprite waterLightSprite;
	[SerializeField] Sprite coinsLightSprite;
	[SerializeField] Sprite defaultLightSprite;

	[SerializeField] SpriteRenderer lightRenderer;

	float timeToAutoPick = 6f;
	float autoDestroyFadeDuration = 3f;

	BattleLoot.InBattleItemType resType;
	int resCount;

	float started;

	void Awake()
	{
		// Timers count from spawn, not from Init.
		started = Time.fixedTime;
	}

	IEnumerator CoAutoDestroyWaiting()
	{
		while (Time.fixedTime - started < BattleParams.Instance.TimeToAutoHideWater)
		{
			yield return WaitFor.FixedUpdate;
		}
		HideItem(autoDestroyFadeDuration);
	}

	public void Init(BattleLoot.InBattleItemType resType, int resCount)
	{
		GameController.Instance.BattleEnded += OnBattleEnded;

		this.resType = resType;
		this.resCount = resCount;

		switch (resType)
		{
			case BattleLoot.InBattleItemType.Coins:
				{
					lightRenderer.sprite = coinsLightSprite;
					break;
				}

			case BattleLoot.InBattleItemType.Water:
				{
                    StartCoroutine(CoAutoDestroyWaiting());
					lightRenderer.sprite = waterLightSprite;
					break;
				}

			default:
				{
					lightRenderer.sprite = defaultLightSprite;
					break;
				}
		}

		// The animator state name comes from the lowercased enum name, e.g. Coins plays
		// "start_coins".
		animator.Play("start_" + resType.ToString().ToLowerInvariant());
	}

	public void OnDestroy()
	{
		if (GameController.Instance != null)
		{
			// Unsubscribes only while GameController still exists, keeping the destroyed item from
			// getting later BattleEnded calls.
			GameController.Instance.BattleEnded -= OnBattleEnded;
		}
	}

	void OnBattleEnded()
	{
		if (resType != BattleLoot.InBattleItemType.Water)
		{
			Collect();
		}
		else if (GameController.Instance.BattleState == GameController.BattleStateEnum.LeftTeamWon)
		{
			HideItem(0.5f);
		}
	}

	protected virtual void FixedUpdate()
	{
		// This fires on every step after the timeout; Collect's button check lets only the first
		// call through.
		if (resType != BattleLoot.InBattleItemType.Water && Time.fixedTime - started > timeToAutoPick)
		{
			Collect();
		}
	}

	public void HideItem(float duration)
	{
		DOTween
			.ToAlpha(() => icon.color, x => icon.color = x, 0f, duration)
			.SetUpdate(UpdateType.Fixed)
			.OnComplete(() => Destroy(gameObject));
	}

	public void Collect()
	{
		// The button's enabled flag doubles as a collected-once guard, shared by click, timeout
		// and battle end.
		if (!button.enabled)
		{
			return;
		}

		button.enabled = false;

		switch (resType)
		{
			case BattleLoot.InBattleItemType.Coins:
				{
                    MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, resCount);
					break;
				}

			case BattleLoot.InBattleItemType.Fuel:
				{
                    StaminaManager.Instance.Add(resCount);
					break;
				}

			case BattleLoot.InBattleItemType.Water:
				{
					GameController.Instance.LeftTeam.WaterManager.AddResources(new CreatureTemplate.CostInfo(resCount, 0));
					break;
				}

			case BattleLoot.InBattleItemType.XmasBox:
				{
					GameController.Instance.MenuManager.ZombiesCounter.ZombiesKilled++;
					break;
				}
		}

		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.DoLoot());

		var fx = Instantiate(GameController.Instance.BattleEffects.FxEarnedResourceText);
		// The text appears 30 units above the icon at z 10.
		fx.transform.position = new Vector3(icon.transform.position.x, icon.transform.position.y + 30, 10f);
		fx.ResourceCount = resCount;
		fx.ResourceType = resType;

		HideItem(0.1f);
	}
}
