/*
 * A single shared config reader for keys prefixed "personalReward_"; loading reads nothing from
 * the dictionary and reports success, and clearing has nothing to drop.
 */
using System.Collections.Generic;

public class PersonalWeeklyEventRewardsMgr : CommonReader
{
    private static readonly PersonalWeeklyEventRewardsMgr instance = new PersonalWeeklyEventRewardsMgr();

    /// <summary>
    /// Private, so the static instance is the only one.
    /// </summary>
    private PersonalWeeklyEventRewardsMgr() : base("personalReward_")
    {
    }

    public static PersonalWeeklyEventRewardsMgr Instance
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
