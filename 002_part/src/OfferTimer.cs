/*
 * Shows the current discount's percentage and a countdown to its end. A coroutine runs only while
 * the component is enabled and a discount exists, and it samples DiscountTimeleft every frame.
 * Refresh restarts it after the discount changes.
 */
using System;
using System.Collections;
using UnityEngine;

public class OfferTimer : MonoBehaviour
{
	public void Refresh()
	{
		if (this.discount != null)
		{
			this.discount.text = DiscountsManager.Instance.DiscountPercentText;
		}
		this.StartTimerCoroutine();
	}

	private void OnEnable()
	{
		this.isEnabled = true;
		this.StartTimerCoroutine();
	}

	private void OnDisable()
	{
		this.isEnabled = false;
		this.StopTimerCoroutine();
	}

	private void StartTimerCoroutine()
	{
		// Stopping first keeps at most one timer coroutine running when both Refresh and OnEnable
		// start one.
		this.StopTimerCoroutine();
		if (!this.isEnabled)
		{
			return;
		}
		if (DiscountsManager.Instance.CurrentDiscount == null)
		{
			return;
		}
		this.timerUpdate = base.StartCoroutine(this.CoUpdateTimer());
	}

	private void StopTimerCoroutine()
	{
		if (this.timerUpdate == null)
		{
			return;
		}
		base.StopCoroutine(this.timerUpdate);
		this.timerUpdate = null;
	}

	private void SetTimerText(TimeSpan remainingTime)
	{
		if (remainingTime.Ticks == 0L)
		{
			// -2 marks that the last-chance text is already shown, so it is written only once.
			if (this.totalSeconds != -2)
			{
				this.totalSeconds = -2;
				this.timer.text = LocalizationManager.Instance.Get("offers.lastChance");
			}
		}
		else
		{
			// The label is rewritten only when the whole-second count changes: 65.7 s and 65.2 s
			// both give 65, so only the first writes. The starting value of -1 can never match,
			// which forces the first write.
			int seconds = (int)remainingTime.TotalSeconds;
			if (seconds != this.totalSeconds)
			{
				this.totalSeconds = seconds;
				this.timer.text = TimeUtils.GetFormatTimerTextHMS(remainingTime);
			}
		}
	}

	private IEnumerator CoUpdateTimer()
	{
		for (;;)
		{
			this.SetTimerText(DiscountsManager.Instance.DiscountTimeleft);
			yield return null;
		}
	}

	[SerializeField]
	private TextV2 timer;

	[SerializeField]
	private TextV2 discount;

	private Coroutine timerUpdate;

	private bool isEnabled;

	private int totalSeconds = -1;
}
