/// <summary>
/// An item of the config (ItemStorage): one instance an id, so rewards count items by instance.
/// </summary>
public class CollectableItem
{
    public CollectableItem(string id, int buyPrice, UnitUpgradeManager.UpgradeType upgradeType = UnitUpgradeManager.UpgradeType.None, int bonus = 0)
    {
        Id = id;
        BuyPrice = buyPrice;
        UpgradeType = upgradeType;
        Bonus = bonus;
    }

    public string Id { get; private set; }

    /// <summary>
    /// What the seller pays the player for one.
    /// </summary>
    public int BuyPrice { get; private set; }

    /// <summary>
    /// The stat that the item, reserved in a unit's slot, raises by Bonus.
    /// </summary>
    public UnitUpgradeManager.UpgradeType UpgradeType { get; private set; }

    public int Bonus { get; private set; }

    /// <summary>
    /// The config's items are all common items.
    /// </summary>
    public ItemType Type { get; private set; }
}
