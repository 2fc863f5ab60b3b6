using System.Collections.Generic;
using System.Linq;
using SaveGame;

/// <summary>
/// The player's currencies. They are saved in the server save as "MoneyManager.&lt;currency&gt;_acc".
/// </summary>
public class MoneyManager : ISaveable
{
    public static readonly InGameCurrencies[] AllCurrencies = { InGameCurrencies.Coins, InGameCurrencies.Prem };

    private static readonly MoneyManager instance = new MoneyManager();

    private readonly Dictionary<InGameCurrencies, int> amounts = new Dictionary<InGameCurrencies, int>();

    private readonly SortedList<InGameCurrencies, ChangedDelegate> currencyVisualChanged =
        new SortedList<InGameCurrencies, ChangedDelegate>(AllCurrencies.ToDictionary(c => c, c => (ChangedDelegate)delegate { }));

    public delegate void ChangedDelegate(int current, int delta);

    public static MoneyManager Instance
    {
        get { return instance; }
    }

    public int Coins
    {
        get { return CurrencyAmount(InGameCurrencies.Coins); }
    }

    /// <summary>
    /// A handler for each currency, raised with the shown amount and its change whenever it changes.
    /// </summary>
    public SortedList<InGameCurrencies, ChangedDelegate> CurrencyVisualChanged
    {
        get { return currencyVisualChanged; }
    }

    public int CurrencyAmount(InGameCurrencies currency)
    {
        int amount;
        amounts.TryGetValue(currency, out amount);
        return amount;
    }

    /// <summary>
    /// The amount the UI shows; it follows the amount at once.
    /// </summary>
    public int CurrencyVisualAmount(InGameCurrencies currency)
    {
        return CurrencyAmount(currency);
    }

    /// <summary>
    /// Prem stays hidden unless the device's settings enable it, which only a debug build can.
    /// </summary>
    public bool IsCurrencyInvisible(InGameCurrencies currency)
    {
        return currency == InGameCurrencies.Prem && !Settings.Instance.LocalSave.IsPremEnabled;
    }

    public void AddCurrency(InGameCurrencies currency, int amount)
    {
        amounts[currency] = CurrencyAmount(currency) + amount;
        currencyVisualChanged[currency](amounts[currency], amount);
    }

    private static string SaveKey(InGameCurrencies currency)
    {
        return "MoneyManager." + currency.ToString().ToLowerInvariant() + "_acc";
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        amounts.Clear();
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        foreach (var currency in AllCurrencies)
        {
            amounts[currency] = loaderServer.LoadItem(SaveKey(currency), 0);
            currencyVisualChanged[currency](amounts[currency], 0);
        }
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        foreach (var currency in AllCurrencies)
        {
            saverServer.SaveItem(SaveKey(currency), CurrencyAmount(currency));
        }
    }
}
