/*
 * Turns each prefixed config entry into a position range with its parsed reward, appended to the
 * shared WeeklyEventManager.EventRewards list; clearing empties that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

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
        WeeklyEventManager.EventRewards.Ranges.Clear();
    }

    /// <summary>
    /// weeklyEventReward_&lt;n&gt;: {"From", "To", "Reward"}: the reward (QuestReward's form) of the
    /// top list's positions From to To.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        // Keys are neither sorted nor parsed, and GetReward takes the first matching range, so
        // where ranges overlap, the order of the dictionary's enumeration decides the reward.
        foreach (var pair in dict.Where(p => p.Key.StartsWith(ItemPrefix)))
        {
            // An entry that isn't a nested dictionary throws here, and so does one missing From,
            // To or Reward.
            var entry = (Dictionary<string, object>)pair.Value;
            WeeklyEventManager.EventRewards.Ranges.Add(new WeeklyEventRewardsStorage.Range
            {
                From = Convert.ToInt32(entry["From"]),
                To = Convert.ToInt32(entry["To"]),
                Reward = QuestReward.Parse((string)entry["Reward"], pair.Key)
            });
        }
        return true;
    }
}
