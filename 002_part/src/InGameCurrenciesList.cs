using System.Collections.Generic;

/// <summary>
/// An amount of each currency; 0 where none is set.
/// </summary>
public class InGameCurrenciesList
{
    private readonly Dictionary<InGameCurrencies, int> amounts = new Dictionary<InGameCurrencies, int>();

    public int this[InGameCurrencies currency]
    {
        get
        {
            int amount;
            amounts.TryGetValue(currency, out amount);
            return amount;
        }
        set { amounts[currency] = value; }
    }
}
