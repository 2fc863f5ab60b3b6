using System.Collections.Generic;

public class WebConfigParams : CommonReader
{
    private static readonly WebConfigParams instance = new WebConfigParams();

    private WebConfigParams() : base("param_")
    {
    }

    public static WebConfigParams Instance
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
