using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The bus's characteristics by level, from the config's "bus_" keys: each a list of values, the
/// first for level 1 ("bus_damage": "20 25 30").
/// </summary>
public class BusCharacteristicsStorage : CommonReader
{
    private static readonly BusCharacteristicsStorage instance = new BusCharacteristicsStorage();

    private readonly Dictionary<BusManager.Feature, int[]> values = new Dictionary<BusManager.Feature, int[]>();

    private BusCharacteristicsStorage() : base("bus_")
    {
    }

    public static BusCharacteristicsStorage Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// A level above the last gives the last level's value.
    /// </summary>
    public int GetValue(BusManager.Feature feature, int level)
    {
        int[] levels = values[feature];
        return levels[System.Math.Min(level, levels.Length) - 1];
    }

    public override void ClearLoadedItems()
    {
        values.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        values[BusManager.Feature.Damage] = Parse((string)GetPrefixedValue(dict, "damage", string.Empty, required: true));
        values[BusManager.Feature.Health] = Parse((string)GetPrefixedValue(dict, "health", string.Empty, required: true));
        return true;
    }

    private static int[] Parse(string levels)
    {
        return levels.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    }
}
