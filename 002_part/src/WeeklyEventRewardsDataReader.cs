using System.Collections.Generic;

public class WeeklyEventRewardsDataReader : CommonReader
{
    private static readonly WeeklyEventRewardsDataReader instance = new WeeklyEventRewardsDataReader();

    private WeeklyEventRewardsDataReader() : base("weeklyEventReward_")
    {
    }

    public static WeeklyEventRewardsDataReader Instance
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
