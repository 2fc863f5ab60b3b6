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

    /// <summary>
    /// The next hint of the category to link from a menu; the config's tips hold none yet.
    /// </summary>
    public LinkHintData GetNextLinkHint(LinkHint.HintCategory category)
    {
        return null;
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }

    public class LinkHintData
    {
        public string HintDataType { get; private set; }
    }
}
