using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;

public class UnitsManager : CommonReader, ISaveable
{
    private static readonly UnitsManager instance = new UnitsManager();

    /// <summary>
    /// The units that always reach the bus, so a mission with them earns its stars by any bus hp left.
    /// </summary>
    private readonly List<CreatureTemplate.CreatureType> guaranteedBusDamageUnits = new List<CreatureTemplate.CreatureType>();

    /// <summary>
    /// The units the player has; saved as "UnitsManager.ClaimedUnits", ids separated by spaces.
    /// </summary>
    private readonly HashSet<CreatureTemplate.CreatureType> claimedUnits = new HashSet<CreatureTemplate.CreatureType>();

    /// <summary>
    /// The claimed units the player has seen; saved as "UnitsManager.ShownUnits".
    /// </summary>
    private readonly HashSet<CreatureTemplate.CreatureType> shownUnits = new HashSet<CreatureTemplate.CreatureType>();

    /// <summary>
    /// The player's battle deck; saved as "UnitsManager.UnitsSelectedForBattle", ids separated by
    /// spaces. A save without one starts with the config's unit_startDeck.
    /// </summary>
    private readonly List<CreatureTemplate.CreatureType> unitsSelectedForBattle = new List<CreatureTemplate.CreatureType>();

    private string startDeck = string.Empty;

    /// <summary>
    /// The unit templates of the config, one "unit_&lt;type&gt;" entry each.
    /// </summary>
    private readonly Dictionary<CreatureTemplate.CreatureType, CreatureTemplate> creatures = new Dictionary<CreatureTemplate.CreatureType, CreatureTemplate>();

    private readonly Dictionary<CreatureTemplate.CreatureType, CreatureTemplate.CreatureGender> genders = new Dictionary<CreatureTemplate.CreatureType, CreatureTemplate.CreatureGender>();

    private UnitsManager() : base("unit_")
    {
    }

    public event Action<CreatureTemplate.CreatureType> UnitShowedFirstTime = delegate { };

    public static UnitsManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The player's battle deck.
    /// </summary>
    public IEnumerable<CreatureTemplate.CreatureType> UnitsSelectedForBattle
    {
        get { return unitsSelectedForBattle; }
    }

    /// <summary>
    /// The claimed humans, the units a PVP deck is made of.
    /// </summary>
    public IEnumerable<CreatureTemplate.CreatureType> UnitsAvailableForPVP
    {
        get { return claimedUnits.Where(IsHumanPerson); }
    }

    public static bool IsHumanPerson(CreatureTemplate.CreatureType unit)
    {
        return unit > CreatureTemplate.CreatureType.HumanPeopleBegin && unit < CreatureTemplate.CreatureType.HumanPeopleEnd;
    }

    public static bool IsHumanItem(CreatureTemplate.CreatureType unit)
    {
        return unit > CreatureTemplate.CreatureType.HumanItemsBegin && unit < CreatureTemplate.CreatureType.HumanItemsEnd;
    }

    public static bool IsBandit(CreatureTemplate.CreatureType unit)
    {
        return unit > CreatureTemplate.CreatureType.BanditsBegin && unit < CreatureTemplate.CreatureType.BanditsEnd;
    }

    public static bool IsZombie(CreatureTemplate.CreatureType unit)
    {
        return unit > CreatureTemplate.CreatureType.ZombiesBegin && unit < CreatureTemplate.CreatureType.ZombiesEnd;
    }

    public static bool IsBase(CreatureTemplate.CreatureType unit)
    {
        return unit == CreatureTemplate.CreatureType.h_base || unit == CreatureTemplate.CreatureType.z_base;
    }

    /// <summary>
    /// A unit whose config gives no gender is Male.
    /// </summary>
    public static CreatureTemplate.CreatureGender GetGender(CreatureTemplate.CreatureType unit)
    {
        CreatureTemplate.CreatureGender gender;
        return Instance.genders.TryGetValue(unit, out gender) ? gender : CreatureTemplate.CreatureGender.Male;
    }

    /// <summary>
    /// The unit's template; null for a unit the config has none of.
    /// </summary>
    public CreatureTemplate GetCreature(CreatureTemplate.CreatureType unit)
    {
        CreatureTemplate creature;
        creatures.TryGetValue(unit, out creature);
        return creature;
    }

    public CreatureTemplate.CostInfo GetUnitCost(CreatureTemplate.CreatureType unit)
    {
        return GetCreature(unit).Cost;
    }

    /// <summary>
    /// A unit drawn in a holiday or second look fights as the unit it dresses up; any other unit
    /// is its own type.
    /// </summary>
    public static CreatureTemplate.CreatureType GetRealType(CreatureTemplate.CreatureType visualType)
    {
        CreatureTemplate.CreatureType realType;
        return VisualTypes.TryGetValue(visualType, out realType) ? realType : visualType;
    }

    private static readonly Dictionary<CreatureTemplate.CreatureType, CreatureTemplate.CreatureType> VisualTypes = new Dictionary<CreatureTemplate.CreatureType, CreatureTemplate.CreatureType>
    {
        { CreatureTemplate.CreatureType.z_xmasNaked, CreatureTemplate.CreatureType.z_naked },
        { CreatureTemplate.CreatureType.z_xmasNakedRun, CreatureTemplate.CreatureType.z_nakedRun },
        { CreatureTemplate.CreatureType.z_xmasCop, CreatureTemplate.CreatureType.z_cop },
        { CreatureTemplate.CreatureType.z_xmasGirl, CreatureTemplate.CreatureType.z_girl },
        { CreatureTemplate.CreatureType.z_pumpkinNaked, CreatureTemplate.CreatureType.z_naked },
        { CreatureTemplate.CreatureType.z_pumpkinNakedRun, CreatureTemplate.CreatureType.z_nakedRun },
        { CreatureTemplate.CreatureType.h_glenn2, CreatureTemplate.CreatureType.h_glenn },
        { CreatureTemplate.CreatureType.h_heavyGuard2, CreatureTemplate.CreatureType.h_heavyGuard },
    };

    public static bool IsBoss(CreatureTemplate.CreatureType unit)
    {
        return unit == CreatureTemplate.CreatureType.z_boss;
    }

    public static bool IsUnitMakeGuaranteedBusDamage(CreatureTemplate.CreatureType unit)
    {
        return Instance.guaranteedBusDamageUnits.Contains(unit);
    }

    public override void ClearLoadedItems()
    {
        guaranteedBusDamageUnits.Clear();
        creatures.Clear();
        genders.Clear();
    }

    /// <summary>
    /// unit_guaranteedBusDamage: unit ids separated by spaces.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        startDeck = (string)GetPrefixedValue(dict, "startDeck", string.Empty, required: false);
        string units = (string)GetPrefixedValue(dict, "guaranteedBusDamage", string.Empty, required: false);
        foreach (string name in units.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            CreatureTemplate.CreatureType unit;
            CreatureTemplate.ParseUnit(name, out unit);
            guaranteedBusDamageUnits.Add(unit);
        }
        foreach (var pair in dict)
        {
            var data = pair.Value as Dictionary<string, object>;
            CreatureTemplate.CreatureType unit;
            if (data == null || !pair.Key.StartsWith(ItemPrefix) || !CreatureTemplate.ParseUnit(pair.Key.Substring(ItemPrefix.Length), out unit, false))
            {
                continue;
            }
            creatures[unit] = ReadCreature(unit, data);
            object gender;
            if (data.TryGetValue("gender", out gender))
            {
                genders[unit] = (CreatureTemplate.CreatureGender)Enum.Parse(typeof(CreatureTemplate.CreatureGender), (string)gender);
            }
        }
        return true;
    }

    /// <summary>
    /// unit_&lt;type&gt;: hp, shield, damage (melee), crit, water or rage (the cost; a unit the
    /// enemy sends has none), cooldown (seconds), speed, agility, aggression, noise, resist and
    /// antiResist (damage type to fraction), unlock&lt;Currency&gt; (its price to hire) and rank (the
    /// player's rank it needs), aoeRadius and aoeHalfRadiusZ (an area's half-size), and for a gunner
    /// weapon (a Weapon.WeaponType),
    /// weaponDamage, weaponCrit, range, clip (rounds), reload (seconds).
    /// </summary>
    private static CreatureTemplate ReadCreature(CreatureTemplate.CreatureType unit, Dictionary<string, object> data)
    {
        var creature = new CreatureTemplate();
        creature.UnitId = unit;
        creature.MaxHP = ReadInt(data, "hp");
        creature.MaxShield = ReadInt(data, "shield");
        creature.MeleeDamage.TryLoadConfigDamage(data, "damage");
        creature.MeleeDamage.LoadConfigCrit(ReadFloat(data, "crit"));
        int water = ReadInt(data, "water");
        int rage = ReadInt(data, "rage");
        if (water != 0 || rage != 0)
        {
            creature.Cost = new CreatureTemplate.CostInfo(water, rage);
        }
        creature.Cooldown = TimeSpan.FromSeconds(ReadFloat(data, "cooldown"));
        creature.MoveSpeedVisual = ReadInt(data, "speed");
        creature.Agility = ReadInt(data, "agility");
        creature.Aggression = ReadInt(data, "aggression");
        creature.Noise = ReadInt(data, "noise");
        creature.BuyCondition = CreatureTemplate.UnitBuyCondition.Parse(data);
        creature.PlayerRank = ReadInt(data, "rank");
        creature.AoeRadius = ReadFloat(data, "aoeRadius");
        creature.AoeHalfRadiusZ = ReadFloat(data, "aoeHalfRadiusZ");
        ReadResists(data, "resist", creature.DamageResist.SetResist);
        ReadResists(data, "antiResist", creature.DamageResist.SetAntiResist);

        object weaponName;
        if (data.TryGetValue("weapon", out weaponName))
        {
            var weapon = new Weapon();
            weapon.Name = (string)weaponName;
            weapon.Damage.TryLoadConfigDamage(data, "weaponDamage");
            weapon.Damage.LoadConfigCrit(ReadFloat(data, "weaponCrit"));
            weapon.RangeRadius = ReadFloat(data, "range");
            weapon.Cage = new AmmoCage(ReadInt(data, "clip")) { ReloadTime = ReadFloat(data, "reload") };
            creature.Weapon = weapon;
        }
        return creature;
    }

    private static int ReadInt(Dictionary<string, object> data, string key)
    {
        object value;
        return data.TryGetValue(key, out value) ? Convert.ToInt32(value) : 0;
    }

    private static float ReadFloat(Dictionary<string, object> data, string key)
    {
        object value;
        return data.TryGetValue(key, out value) ? Convert.ToSingle(value) : 0f;
    }

    private static void ReadResists(Dictionary<string, object> data, string key, Action<DamageType, float> set)
    {
        object value;
        if (!data.TryGetValue(key, out value))
        {
            return;
        }
        foreach (var resist in (Dictionary<string, object>)value)
        {
            set((DamageType)Enum.Parse(typeof(DamageType), resist.Key), Convert.ToSingle(resist.Value));
        }
    }

    /// <summary>
    /// The units the player has that are not in the battle deck.
    /// </summary>
    public IEnumerable<CreatureTemplate.CreatureType> GetAvailableUnselectedUnits()
    {
        return claimedUnits.Where(u => !unitsSelectedForBattle.Contains(u)).OrderBy(u => u);
    }

    /// <summary>
    /// Fills units (cleared first) with the people the player doesn't have that can be bought
    /// (unlock&lt;Currency&gt; in the config) at the player's rank.
    /// </summary>
    public void GetLockedUnitsAvailableToHire(List<CreatureTemplate.CreatureType> units)
    {
        units.Clear();
        units.AddRange(creatures.Values.Where(c => IsHumanPerson(c.UnitId) && !IsOwned(c.UnitId) && c.BuyCondition != null && c.PlayerRank <= RankStorage.Instance.PlayerLevel).Select(c => c.UnitId).OrderBy(u => u));
    }

    /// <summary>
    /// A person the player has, below the last rank.
    /// </summary>
    public bool CanUpgradeHumanUnit(CreatureTemplate.CreatureType unit)
    {
        var record = UnitUpgradeManager.Instance.GetRecord(unit);
        return IsHumanPerson(unit) && IsOwned(unit) && (record == null ? 0 : record.CurrentRank) < UnitUpgradeManager.Instance.MaxRank;
    }

    /// <summary>
    /// The player gets every person.
    /// </summary>
    public void UnlockAllUnits()
    {
        claimedUnits.UnionWith(creatures.Keys.Where(IsHumanPerson));
        SaveGameService.Instance.SaveUserData("All units unlocked");
    }

    private bool IsOwned(CreatureTemplate.CreatureType unit)
    {
        return claimedUnits.Contains(unit) || unitsSelectedForBattle.Contains(unit);
    }

    public UnitUnlockInfo GetUnitUnlockInfo(CreatureTemplate.CreatureType unit)
    {
        return new UnitUnlockInfo(!claimedUnits.Contains(unit));
    }

    /// <summary>
    /// A human the player has claimed but not seen yet.
    /// </summary>
    public bool IsNewHumanUnit(CreatureTemplate.CreatureType unit)
    {
        return IsHumanPerson(unit) && claimedUnits.Contains(unit) && !shownUnits.Contains(unit);
    }

    /// <summary>
    /// The first time a unit is shown to the player, UnitShowedFirstTime is raised.
    /// </summary>
    public void SetUnitShowed(CreatureTemplate.CreatureType unit)
    {
        if (shownUnits.Add(unit))
        {
            UnitShowedFirstTime(unit);
        }
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        claimedUnits.Clear();
        unitsSelectedForBattle.Clear();
        shownUnits.Clear();
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        foreach (var name in loaderServer.LoadItem("UnitsManager.ClaimedUnits", string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            CreatureTemplate.CreatureType unit;
            if (CreatureTemplate.ParseUnit(name, out unit))
            {
                claimedUnits.Add(unit);
            }
        }
        foreach (var name in loaderServer.LoadItem("UnitsManager.UnitsSelectedForBattle", startDeck).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            CreatureTemplate.CreatureType unit;
            if (CreatureTemplate.ParseUnit(name, out unit))
            {
                unitsSelectedForBattle.Add(unit);
            }
        }
        foreach (var name in loaderServer.LoadItem("UnitsManager.ShownUnits", string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            shownUnits.Add(CreatureTemplate.ParseUnit(name));
        }
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("UnitsManager.ClaimedUnits", string.Join(" ", claimedUnits.Select(u => u.ToString()).ToArray()));
        saverServer.SaveItem("UnitsManager.UnitsSelectedForBattle", string.Join(" ", unitsSelectedForBattle.Select(u => u.ToString()).ToArray()));
        saverServer.SaveItem("UnitsManager.ShownUnits", string.Join(" ", shownUnits.Select(u => u.ToString()).ToArray()));
    }

    public class UnitUnlockInfo
    {
        public UnitUnlockInfo(bool isLocked)
        {
            IsLocked = isLocked;
        }

        public bool IsLocked { get; private set; }
    }
}
