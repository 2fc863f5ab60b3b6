using System.Collections.Generic;

public class ItemStorage : CommonReader
{
    private static readonly ItemStorage instance = new ItemStorage();

    private ItemStorage() : base("item_")
    {
    }

    public static ItemStorage Instance
    {
        get { return instance; }
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }
}
