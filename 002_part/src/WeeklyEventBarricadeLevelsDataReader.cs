using System.Collections.Generic;

public class WeeklyEventBarricadeLevelsDataReader : CommonReader
{
    private static readonly WeeklyEventBarricadeLevelsDataReader instance = new WeeklyEventBarricadeLevelsDataReader();

    private WeeklyEventBarricadeLevelsDataReader() : base("barricadeLevel_")
    {
    }

    public static WeeklyEventBarricadeLevelsDataReader Instance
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
