using System.Collections.Generic;

public class TilesStorage : CommonReader
{
    private static readonly TilesStorage instance = new TilesStorage();

    private TilesStorage() : base("tile_")
    {
    }

    public static TilesStorage Instance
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
