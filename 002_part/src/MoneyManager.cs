using System.Collections.Generic;
using SaveGame;

/// <summary>
/// The player's currencies. They are saved in the server save as "MoneyManager.&lt;currency&gt;_acc".
/// </summary>
public class MoneyManager : ISaveable
{
    public static readonly InGameCurrencies[] AllCurrencies = { InGameCurrencies.Coins, InGameCurrencies.Prem };

    private static readonly MoneyManager instance = new MoneyManager();

    private readonly Dictionary<InGameCurrencies, int> amounts = new Dictionary<InGameCurrencies, int>();

    public static MoneyManager Instance
    {
        get { return instance; }
    }

    public void AddCurrency(InGameCurrencies currency, int amount)
    {
        int current;
        amounts.TryGetValue(currency, out current);
        amounts[currency] = current + amount;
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
        }
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        foreach (var currency in AllCurrencies)
        {
            int amount;
            amounts.TryGetValue(currency, out amount);
            saverServer.SaveItem(SaveKey(currency), amount);
        }
    }
}
