/*
 * Keeps battle item upgrade data read from config keys that start with itemUpgrade_: for each
 * item, an array of values by level for each upgrade type. LoadItems fills the table and
 * GetParameterValue indexes it by item, type and level. GetCurrentLevel supplies the default level
 * from the levels dictionary and returns 0 for an item with no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BattleItemUpgradeManager : CommonReader
{
    private static readonly BattleItemUpgradeManager instance = new BattleItemUpgradeManager();

    private BattleItemUpgradeManager() : base("itemUpgrade_")
    {
    }

    public static BattleItemUpgradeManager Instance
    {
        get { return instance; }
    }

    public enum UpgradeType
    {
        Explosive,
        FireDamage,
        Freeze,
    }

    private readonly Dictionary<CreatureTemplate.CreatureType, int> levels = new Dictionary<CreatureTemplate.CreatureType, int>();
    private readonly Dictionary<CreatureTemplate.CreatureType, Dictionary<UpgradeType, float[]>> parameters = new Dictionary<CreatureTemplate.CreatureType, Dictionary<UpgradeType, float[]>>();

    /// <summary>
    /// The battle item's upgrade level; 0 for an item not upgraded.
    /// </summary>
    public int GetCurrentLevel(CreatureTemplate.CreatureType item)
    {
        int level;
        levels.TryGetValue(item, out level);
        return level;
    }

    /// <summary>
    /// The item's parameter at its current upgrade level.
    /// </summary>
    public float GetParameterValue(CreatureTemplate.CreatureType item, UpgradeType type)
    {
        return GetParameterValue(item, type, GetCurrentLevel(item));
    }

    /// <summary>
    /// The item's parameter at the given upgrade level (0: not upgraded).
    /// </summary>
    public float GetParameterValue(CreatureTemplate.CreatureType item, UpgradeType type, int level)
    {
        // Throws when the item, the type or the level is missing; e.g. values [1, 1.5, 2] give 1.5
        // at level 1 and throw at level 3.
        return parameters[item][type][level];
    }

    public override void ClearLoadedItems()
    {
        parameters.Clear();
    }

    /// <summary>
    /// itemUpgrade_&lt;item&gt;: an UpgradeType to its values by level, from level 0.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        foreach (var pair in dict)
        {
            var data = pair.Value as Dictionary<string, object>;
            CreatureTemplate.CreatureType item;
            // Skips entries that are not dictionaries, lack the prefix or name no known unit.
            if (data == null || !pair.Key.StartsWith(ItemPrefix) || !CreatureTemplate.ParseUnit(pair.Key.Substring(ItemPrefix.Length), out item, false))
            {
                continue;
            }
            var values = new Dictionary<UpgradeType, float[]>();
            foreach (var parameter in data)
            {
                // Each upgrade name must parse as an UpgradeType and its value must be a list of
                // numbers, or loading throws. A later load of the same item replaces its whole
                // table.
                values[(UpgradeType)Enum.Parse(typeof(UpgradeType), parameter.Key)] = ((List<object>)parameter.Value).Select(Convert.ToSingle).ToArray();
            }
            parameters[item] = values;
        }
        return true;
    }
}
