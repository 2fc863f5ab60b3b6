using System.Collections.Generic;

public class BuffManager : CommonReader
{
    private static readonly BuffManager instance = new BuffManager();

    private BuffManager() : base("buff_")
    {
    }

    public static BuffManager Instance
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
