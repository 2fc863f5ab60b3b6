using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The weekly event's rewards (WeeklyEventManager.EventRewards), from the config's
/// "weeklyEventReward_&lt;n&gt;" entries: a reward for a range of positions in the event's top list.
/// </summary>
public class WeeklyEventRewardsStorage
{
    private readonly List<Range> ranges = new List<Range>();

    public List<Range> Ranges
    {
        get { return ranges; }
    }

    /// <summary>
    /// The reward of the first range that holds the position; null past every range.
    /// </summary>
    public QuestReward GetReward(int position)
    {
        var range = ranges.FirstOrDefault(r => r.From <= position && position <= r.To);
        return range == null ? null : range.Reward;
    }

    public class Range
    {
        public int From { get; set; }
        public int To { get; set; }
        public QuestReward Reward { get; set; }
    }
}
