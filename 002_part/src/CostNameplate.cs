/*
 * Shows a price in one in-game currency and colours it by whether the player's displayed balance
 * covers it, raising HasEnoughCurrencyChanged when that answer flips. Both SetCost overloads lead
 * into SetCostPrivate. While the component is enabled, it subscribes to MoneyManager's
 * per-currency visual-change list, and every change re-runs UpdateState. The subscribed and
 * isActive flags keep at most one handler registered and defer subscription until OnEnable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CostNameplate : MonoBehaviour
{
	public event Action<bool> HasEnoughCurrencyChanged = delegate(bool a)
	{
	};

	public bool HasEnoughCurrency
	{
		get
		{
			return this.hasEnoughCurrency;
		}
		private set
		{
			// The event fires only on a real change. The field starts false, so a first check that
			// finds too little money raises nothing.
			if (this.hasEnoughCurrency == value)
			{
				return;
			}
			this.hasEnoughCurrency = value;
			this.HasEnoughCurrencyChanged(value);
		}
	}

	public void SetCost(QuestReward costReward, RewardPanel rewardPanel)
	{
		this.rewardPanel = rewardPanel;
		rewardPanel.Set(costReward, false, false);
		this.SetCostPrivate(costReward.CurrencyType, costReward.CurrencyAmount);
	}

	public void SetCost(InGameCurrencies currency, int value)
	{
		// This overload writes the text itself, so it may only be used on a nameplate that was
		// never bound to a reward panel.
		if (!object.ReferenceEquals(this.rewardPanel, null))
		{
			throw new Exception();
		}
		this.GetText().text = FxMoneyFormatter.FormatMoney(value, false);
		this.SetCostPrivate(currency, value);
	}

	private void SetCostPrivate(InGameCurrencies newCurrency, int newValue)
	{
		// Unsubscribing must happen before currentCurrency is overwritten, because it removes the
		// handler from the old currency's entry.
		if (this.currentCurrency != newCurrency || this.cost != newValue)
		{
			this.Unsubscribe();
		}
		if (newCurrency == InGameCurrencies.None)
		{
			Debug.LogWarningFormat("CostNameplate.SetCost: Currency == None");
			return;
		}
		if (newValue < 0)
		{
			Debug.LogWarningFormat("CostNameplate.SetCost: Value < 0");
		}
		this.currentCurrency = newCurrency;
		this.cost = newValue;
		if (this.isActive)
		{
			this.Subscribe();
		}
	}

	private void OnEnable()
	{
		this.isActive = true;
		this.Subscribe();
	}

	private void OnDisable()
	{
		this.Unsubscribe();
		this.isActive = false;
	}

	private void Subscribe()
	{
		if (this.currentCurrency == InGameCurrencies.None || this.subscribed)
		{
			return;
		}
		SortedList<InGameCurrencies, MoneyManager.ChangedDelegate> currencyVisualChanged = MoneyManager.Instance.CurrencyVisualChanged;
		currencyVisualChanged[this.currentCurrency] += this.OnCurrencyChanged;
		this.subscribed = true;
		// Refreshes at once so the colour and flag match the balance without waiting for the next
		// change.
		this.UpdateState();
	}

	private void Unsubscribe()
	{
		if (this.currentCurrency == InGameCurrencies.None || !this.subscribed)
		{
			return;
		}
		SortedList<InGameCurrencies, MoneyManager.ChangedDelegate> currencyVisualChanged = MoneyManager.Instance.CurrencyVisualChanged;
		currencyVisualChanged[this.currentCurrency] -= this.OnCurrencyChanged;
		this.subscribed = false;
	}

	private TextV2 GetText()
	{
		if (this.realText != null)
		{
			return this.realText;
		}
		if (this.rewardPanel != null)
		{
			this.realText = this.rewardPanel.GetTextForCurrency(this.currentCurrency);
		}
		else
		{
			this.realText = (this.text ?? base.GetComponent<TextV2>());
		}
		return this.realText;
	}

	private void OnCurrencyChanged(int current, int delta)
	{
		this.UpdateState();
	}

	private void UpdateState()
	{
		// Example: a cost of 100 against a visual balance of 80 gives false and the insufficient
		// colour.
		bool hasEnough = this.cost <= MoneyManager.Instance.CurrencyVisualAmount(this.currentCurrency);
		Color color = (!hasEnough) ? Colors.MoneyTextInsufficient : Colors.InGameCurrenciesColors[this.currentCurrency];
		this.GetText().color = color;
		this.HasEnoughCurrency = hasEnough;
	}

	[SerializeField]
	private TextV2 text;

	private TextV2 realText;

	private int cost;

	private bool subscribed;

	private bool isActive;

	private bool hasEnoughCurrency;

	private RewardPanel rewardPanel;

	private InGameCurrencies currentCurrency = InGameCurrencies.None;
}
