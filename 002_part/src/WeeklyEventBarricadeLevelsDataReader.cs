/*
 * Fills the weekly event's shared list of barricade waves from config keys made of the prefix and
 * an integer, in ascending numeric order; clearing empties that same list.
 */
using System.Collections.Generic;
using System.Linq;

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
        WeeklyEventManager.BarricadeLevels.Waves.Clear();
    }

    /// <summary>
    /// barricadeLevel_&lt;n&gt;: the level's wave (a deck string), in the order of n.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        int level;
        // Sorts by the parsed number, not the key text: barricadeLevel_10 and barricadeLevel_2
        // give level 2's wave first. Keys whose suffix isn't an integer are skipped.
        var levels = dict.Where(p => p.Key.StartsWith(ItemPrefix) && int.TryParse(p.Key.Substring(ItemPrefix.Length), out level))
            .OrderBy(p => int.Parse(p.Key.Substring(ItemPrefix.Length)));
        foreach (var pair in levels)
        {
            WeeklyEventManager.BarricadeLevels.Waves.Add((string)pair.Value);
        }
        return true;
    }
}
