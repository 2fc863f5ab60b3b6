using System.Collections.Generic;

public class DiscountsManager : CommonReader
{
    private static readonly DiscountsManager instance = new DiscountsManager();

    private DiscountsManager() : base("discount_")
    {
    }

    public static DiscountsManager Instance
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
