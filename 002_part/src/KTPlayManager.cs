using System.Collections.Generic;

public class KTPlayManager : CommonReader
{
    private static readonly KTPlayManager instance = new KTPlayManager();

    private KTPlayManager() : base("ktplay_")
    {
    }

    public static KTPlayManager Instance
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
