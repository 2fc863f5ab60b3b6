using System.Collections.Generic;

public class UnitUpgradeManager : CommonReader
{
    private static readonly UnitUpgradeManager instance = new UnitUpgradeManager();

    private UnitUpgradeManager() : base("unitUpgrade_")
    {
    }

    public static UnitUpgradeManager Instance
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
