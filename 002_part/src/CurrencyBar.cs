using UnityEngine;

/// <summary>
/// A HUD bar that shows the amount of one currency as the UI shows it, following its changes.
/// </summary>
public class CurrencyBar : MonoBehaviour
{
    [SerializeField]
    private TextV2 textAmount;

    private InGameCurrencies currency = InGameCurrencies.None;

    /// <summary>
    /// The bar looks the same on the map and in a battle.
    /// </summary>
    public void Init(InGameCurrencies currency, bool isMap)
    {
        this.currency = currency;
        MoneyManager.Instance.CurrencyVisualChanged[currency] += OnCurrencyVisualChanged;
        OnCurrencyVisualChanged(MoneyManager.Instance.CurrencyVisualAmount(currency), 0);
    }

    private void OnDestroy()
    {
        if (currency != InGameCurrencies.None)
        {
            MoneyManager.Instance.CurrencyVisualChanged[currency] -= OnCurrencyVisualChanged;
        }
    }

    private void OnCurrencyVisualChanged(int current, int delta)
    {
        textAmount.text = FxMoneyFormatter.FormatMoney(current);
    }
}
