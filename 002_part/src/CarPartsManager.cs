using System.Collections.Generic;

public class CarPartsManager : CommonReader
{
    private static readonly CarPartsManager instance = new CarPartsManager();

    private CarPartsManager() : base("carPart_")
    {
    }

    public static CarPartsManager Instance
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
