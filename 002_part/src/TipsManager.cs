using System.Collections.Generic;

public class TipsManager : CommonReader
{
    private static readonly TipsManager instance = new TipsManager();

    private TipsManager() : base("tip_")
    {
    }

    public static TipsManager Instance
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
