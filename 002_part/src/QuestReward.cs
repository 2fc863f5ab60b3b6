using System.Collections.Generic;

/// <summary>
/// What the player is given: currencies and items.
/// </summary>
public class QuestReward
{
    public QuestReward()
    {
        Currencies = new InGameCurrenciesList();
        Items = new Dictionary<CollectableItem, int>();
    }

    public InGameCurrenciesList Currencies { get; set; }

    /// <summary>
    /// Item -> amount.
    /// </summary>
    public Dictionary<CollectableItem, int> Items { get; set; }
}
