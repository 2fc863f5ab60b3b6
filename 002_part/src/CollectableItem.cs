/// <summary>
/// An item of the config (ItemStorage) that the player can collect.
/// </summary>
public class CollectableItem
{
    public CollectableItem(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
}
