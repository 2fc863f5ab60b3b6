using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a reward: a text for each currency, one for the items and packs, and an info toggle.
/// </summary>
public class RewardPanel : MonoBehaviour
{
    [SerializeField]
    private TextV2 textCoins;
    [SerializeField]
    private TextV2 textPrem;
    [SerializeField]
    private TextV2 textItems;
    [SerializeField]
    private Toggle toggleInfo;

    private QuestReward reward;

    public event Action<Toggle> ToggleInfoClicked = delegate { };

    public Toggle ToggleInfo
    {
        get { return toggleInfo; }
    }

    private void Awake()
    {
        toggleInfo.onValueChanged.AddListener(isOn => ToggleInfoClicked(toggleInfo));
    }

    /// <summary>
    /// A currency's text shows only when the reward holds it; showInfo shows the info toggle. The
    /// numbers show at once; animated is for the menus that count them up.
    /// </summary>
    public void Set(QuestReward reward, bool animated = false, bool showInfo = true)
    {
        this.reward = reward;
        textCoins.gameObject.SetActive(reward.Currencies[InGameCurrencies.Coins] != 0);
        textCoins.text = FxMoneyFormatter.FormatMoney(reward.Currencies[InGameCurrencies.Coins]);
        textPrem.gameObject.SetActive(reward.Currencies[InGameCurrencies.Prem] != 0);
        textPrem.text = FxMoneyFormatter.FormatMoney(reward.Currencies[InGameCurrencies.Prem]);

        var entries = new List<string>();
        entries.AddRange(reward.Items.Select(i => LocalizationManager.Instance.Get("item." + i.Key.Id) + " x" + i.Value));
        entries.AddRange(reward.RandomItems.Select(r => LocalizationManager.Instance.Get("random." + r.ItemCategory.ToString().ToLowerInvariant()) + " x" + r.Count));
        entries.AddRange(reward.Packs.Select(p => LocalizationManager.Instance.Get("shopbox." + p.Key.ToString().ToLowerInvariant()) + " x" + p.Value));
        textItems.text = string.Join(", ", entries.ToArray());

        toggleInfo.gameObject.SetActive(showInfo);
    }

    /// <summary>
    /// Counts the coins up from zero, then calls onComplete.
    /// </summary>
    public void AnimateNumbers(Action onComplete)
    {
        DOTween.To(() => 0f, x => textCoins.text = FxMoneyFormatter.FormatMoney((int)x), reward.Currencies[InGameCurrencies.Coins], 0.5f)
            .OnComplete(() => onComplete());
    }

    /// <summary>
    /// Counts the coins up from zero.
    /// </summary>
    public void AnimateNumbers()
    {
        AnimateNumbers(delegate { });
    }

    /// <summary>
    /// The given reward's flight to the bars; the bars already show it, so it lands at once.
    /// </summary>
    public void AnimateFlyingReward(QuestReward reward, Action onFinished, bool fromCenter)
    {
        if (onFinished != null)
        {
            onFinished();
        }
    }

    public TextV2 GetTextForCurrency(InGameCurrencies currency)
    {
        return currency == InGameCurrencies.Prem ? textPrem : textCoins;
    }
}
