using System.Collections.Generic;

public class ItemStorage : CommonReader
{
    private static readonly ItemStorage instance = new ItemStorage();

    /// <summary>
    /// Id -> item, one an item_&lt;id&gt; key.
    /// </summary>
    private readonly Dictionary<string, CollectableItem> items = new Dictionary<string, CollectableItem>();

    private ItemStorage() : base("item_")
    {
    }

    public static ItemStorage Instance
    {
        get { return instance; }
    }

    public bool IsValidItemId(string id)
    {
        return items.ContainsKey(id);
    }

    public CollectableItem GetAbstractItem(string id)
    {
        return items[id];
    }

    public override void ClearLoadedItems()
    {
        items.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return false;
    }

    public override bool LoadItem(string unparsedKey, object value)
    {
        string id = unparsedKey.Substring(ItemPrefix.Length);
        items[id] = new CollectableItem(id);
        return true;
    }
}
