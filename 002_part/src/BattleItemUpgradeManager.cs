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

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }
}
