using System.Collections.Generic;

public class XRayManager : CommonReader
{
    private static readonly XRayManager instance = new XRayManager();

    private XRayManager() : base("xray_")
    {
    }

    public static XRayManager Instance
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
