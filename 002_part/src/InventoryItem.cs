/// <summary>
/// An item the player owns.
/// </summary>
public class InventoryItem
{
    public InventoryItem(CollectableItem item)
    {
        Item = item;
    }

    public CollectableItem Item { get; private set; }
}
