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

    /// <summary>
    /// A unit's upgrades.
    /// </summary>
    public class UnitUpgradeRecord
    {
        public int CurrentRank { get; set; }
    }

    private readonly Dictionary<CreatureTemplate.CreatureType, UnitUpgradeRecord> records = new Dictionary<CreatureTemplate.CreatureType, UnitUpgradeRecord>();

    /// <summary>
    /// The unit's upgrade record; null for a unit that has none.
    /// </summary>
    public UnitUpgradeRecord GetRecord(CreatureTemplate.CreatureType unit)
    {
        UnitUpgradeRecord record;
        records.TryGetValue(unit, out record);
        return record;
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }
}
