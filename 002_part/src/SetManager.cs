using System.Collections.Generic;

public class SetManager : CommonReader
{
    private static readonly SetManager instance = new SetManager();

    private SetManager() : base("set_")
    {
    }

    public static SetManager Instance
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
