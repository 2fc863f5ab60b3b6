using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SaveGame;

public class UnitUpgradeManager : CommonReader, ISaveable
{
    private static readonly UnitUpgradeManager instance = new UnitUpgradeManager();

    private UnitUpgradeManager() : base("unitUpgrade_")
    {
    }

    public static UnitUpgradeManager Instance
    {
        get { return instance; }
    }

    public enum UpgradeType
    {
        None = 0,
        Health,
        Melee,
        Ranged,
        Speed,
        Fortune
    }

    /// <summary>
    /// A unit's upgrades: each rank gained adds its values to the totals.
    /// </summary>
    public class UnitUpgradeRecord
    {
        private readonly BonusTotal total = new BonusTotal();

        public int CurrentRank { get; set; }

        public void GainNextRank(BonusTotal rank)
        {
            foreach (var pair in rank.Values)
            {
                total.SetValue(pair.Key, total.GetValue(pair.Key) + pair.Value);
            }
            CurrentRank++;
        }

        public int GetTotalUpgrade(UpgradeType type)
        {
            return total.GetValue(type);
        }
    }

    /// <summary>
    /// Upgrade values by type; a type not set is 0.
    /// </summary>
    public class BonusTotal
    {
        private readonly Dictionary<UpgradeType, int> values = new Dictionary<UpgradeType, int>();

        public IEnumerable<KeyValuePair<UpgradeType, int>> Values
        {
            get { return values; }
        }

        public void SetValue(UpgradeType type, int value)
        {
            values[type] = value;
        }

        public int GetValue(UpgradeType type)
        {
            int value;
            values.TryGetValue(type, out value);
            return value;
        }

        public void AddItemBonus(CollectableItem item)
        {
            SetValue(item.UpgradeType, GetValue(item.UpgradeType) + item.Bonus);
        }
    }

    /// <summary>
    /// What a unit's upgrades add to its stats in battle. Fortune is half crit chance (in tenths)
    /// and half agility, so a fortune point adds a point of agility and a tenth of crit chance.
    /// </summary>
    public class BonusBattle
    {
        public int Health { get; set; }
        public int MeleeDamage { get; set; }
        public float MeleeDamageCritChance { get; set; }
        public int RangedDamage { get; set; }
        public int MoveSpeedVisual { get; set; }
        public int Agility { get; set; }

        public void SetFromUpgradeRecord(UnitUpgradeRecord record)
        {
            Health = record.GetTotalUpgrade(UpgradeType.Health);
            MeleeDamage = record.GetTotalUpgrade(UpgradeType.Melee);
            RangedDamage = record.GetTotalUpgrade(UpgradeType.Ranged);
            MoveSpeedVisual = record.GetTotalUpgrade(UpgradeType.Speed);
            Agility = record.GetTotalUpgrade(UpgradeType.Fortune);
            MeleeDamageCritChance = record.GetTotalUpgrade(UpgradeType.Fortune) * 0.1f;
        }
    }

    /// <summary>
    /// The stat of a unit's slot: health, the unit's attack (melee or ranged), fortune.
    /// </summary>
    public static UpgradeType GetUpgradeTypeForSlot(int slotIndex, CreatureTemplate unit)
    {
        switch (slotIndex)
        {
            case 0: return UpgradeType.Health;
            case 1: return unit.IsMeleeUnit ? UpgradeType.Melee : UpgradeType.Ranged;
            default: return UpgradeType.Fortune;
        }
    }

    /// <summary>
    /// unitUpgrade_maxRank: the rank past which a unit can't be upgraded.
    /// </summary>
    public int MaxRank { get; private set; }

    private readonly Dictionary<CreatureTemplate.CreatureType, UnitUpgradeRecord> records = new Dictionary<CreatureTemplate.CreatureType, UnitUpgradeRecord>();

    /// <summary>
    /// The unit's upgrade record; a unit not upgraded yet gets an empty one (rank 0, no upgrades).
    /// </summary>
    public UnitUpgradeRecord GetRecord(CreatureTemplate.CreatureType unit)
    {
        UnitUpgradeRecord record;
        if (!records.TryGetValue(unit, out record))
        {
            record = new UnitUpgradeRecord();
            records[unit] = record;
        }
        return record;
    }

    /// <summary>
    /// The unit's upgrades and the items reserved in its slots as battle bonuses.
    /// </summary>
    public BonusBattle GetBonusBattle(CreatureTemplate.CreatureType unit)
    {
        var total = ItemStorage.Instance.UnitReservedItems.GetReservedItemsBonusTotal(unit);
        UnitUpgradeRecord record = GetRecord(unit);
        if (record != null)
        {
            foreach (UpgradeType type in System.Enum.GetValues(typeof(UpgradeType)))
            {
                total.SetValue(type, total.GetValue(type) + record.GetTotalUpgrade(type));
            }
        }
        // The ranks' and the items' totals as one rank of a record of their own.
        var upgrades = new UnitUpgradeRecord();
        upgrades.GainNextRank(total);
        var bonus = new BonusBattle();
        bonus.SetFromUpgradeRecord(upgrades);
        return bonus;
    }

    public override void ClearLoadedItems()
    {
        MaxRank = 0;
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        MaxRank = GetPrefixedIntValue(dict, "maxRank", 0, required: false);
        return true;
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        records.Clear();
    }

    /// <summary>
    /// "UnitUpgradeManager.Ranks": a unit's rank by its id.
    /// </summary>
    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        foreach (var pair in loaderServer.LoadItem("UnitUpgradeManager.Ranks", new JObject()))
        {
            records[CreatureTemplate.ParseUnit(pair.Key)] = new UnitUpgradeRecord { CurrentRank = (int)pair.Value };
        }
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        var ranks = new JObject();
        foreach (var pair in records)
        {
            ranks[pair.Key.ToString()] = pair.Value.CurrentRank;
        }
        saverServer.SaveItem("UnitUpgradeManager.Ranks", ranks);
    }
}
