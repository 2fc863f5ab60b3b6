/*
 * Shows the time left on the shop bundle offer, updated each frame by a coroutine started on
 * enable. When the time reaches zero, it shows the last-chance text (or clears the label when
 * EmptyText is set), raises SetAsBundleEnded and ends the coroutine. After a bundle purchase the
 * label stops updating, and this class does not clear that freeze.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopBundleTimer : MonoBehaviour
{
	private void OnEnable()
	{
		this.timerText = LocalizationManager.Instance.Get("gui.menu.shop.content.timerText") + " ";
		this.updateCoroutine = base.StartCoroutine(this.UpdateTimer());
		Shop.Instance.ShopBundleBought += this.OnShopBundleBought;
	}

	private void OnShopBundleBought(Shop.ShopBundleType bundle, List<CreatureTemplate.CreatureType> unlockedUnits)
	{
		this.freezeTimer = true;
	}

	private void OnDisable()
	{
		if (this.updateCoroutine != null)
		{
			base.StopCoroutine(this.updateCoroutine);
		}
		Shop.Instance.ShopBundleBought -= this.OnShopBundleBought;
	}

	private IEnumerator UpdateTimer()
	{
		for (;;)
		{
			TimeSpan timeleft = Shop.Instance.ShopBundleTimeleft;
			if (timeleft.Ticks == 0L)
			{
				// A frozen timer still stops at zero, but it neither changes the text nor raises
				// the event.
				if (!this.freezeTimer)
				{
					if (this.EmptyText)
					{
						this.timer.text = string.Empty;
					}
					else
					{
						this.timer.text = LocalizationManager.Instance.Get("gui.menu.shop.content.timer.lastChance");
					}
					this.SetAsBundleEnded();
				}
				this.updateCoroutine = null;
				break;
			}
			if (!this.freezeTimer)
			{
				if (this.EmptyText)
				{
					this.timer.text = TimeUtils.GetDurationText(timeleft, 2);
				}
				else
				{
					this.timer.text = this.timerText + TimeUtils.GetDurationText(timeleft, 2);
				}
			}
			yield return null;
		}
		yield break;
	}

	public event Action SetAsBundleEnded = delegate()
	{
	};

	[SerializeField]
	private TextV2 timer;

	private Coroutine updateCoroutine;

	private string timerText;

	private bool freezeTimer;

	public bool EmptyText { get; set; }
}
