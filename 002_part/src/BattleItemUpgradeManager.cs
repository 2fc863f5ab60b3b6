using System.Collections.Generic;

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

    private readonly Dictionary<CreatureTemplate.CreatureType, int> levels = new Dictionary<CreatureTemplate.CreatureType, int>();

    /// <summary>
    /// The battle item's upgrade level; 0 for an item not upgraded.
    /// </summary>
    public int GetCurrentLevel(CreatureTemplate.CreatureType item)
    {
        int level;
        levels.TryGetValue(item, out level);
        return level;
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }
}
