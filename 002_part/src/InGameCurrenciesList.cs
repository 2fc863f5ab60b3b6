using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An amount for each currency; a currency never set reads 0. Enumerates the amounts that aren't 0.
/// </summary>
public class InGameCurrenciesList : IEnumerable<KeyValuePair<InGameCurrencies, int>>
{
    private readonly SortedDictionary<InGameCurrencies, int> amounts = new SortedDictionary<InGameCurrencies, int>();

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

    public IEnumerator<KeyValuePair<InGameCurrencies, int>> GetEnumerator()
    {
        return amounts.Where(p => p.Value != 0).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
