using System.Collections.Generic;

public class UnitsManager : CommonReader
{
    private static readonly UnitsManager instance = new UnitsManager();

    private UnitsManager() : base("unit_")
    {
    }

    public static UnitsManager Instance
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
