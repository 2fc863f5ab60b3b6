/// <summary>
/// An item of the config (ItemStorage): one instance an id, so rewards count items by instance.
/// </summary>
public class CollectableItem
{
    public CollectableItem(string id, int buyPrice)
    {
        Id = id;
        BuyPrice = buyPrice;
    }

    public string Id { get; private set; }

    /// <summary>
    /// What the seller pays the player for one.
    /// </summary>
    public int BuyPrice { get; private set; }

    /// <summary>
    /// The config's items are all common items.
    /// </summary>
    public ItemType Type { get; private set; }
}
