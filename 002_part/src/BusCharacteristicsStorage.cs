using System.Collections.Generic;

public class BusCharacteristicsStorage : CommonReader
{
    private static readonly BusCharacteristicsStorage instance = new BusCharacteristicsStorage();

    private BusCharacteristicsStorage() : base("bus_")
    {
    }

    public static BusCharacteristicsStorage Instance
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
