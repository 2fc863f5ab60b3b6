using System.Collections.Generic;

public class SellerLimits : CommonReader
{
    private static readonly SellerLimits instance = new SellerLimits();

    private SellerLimits() : base("sellerLimit_")
    {
    }

    public static SellerLimits Instance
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
