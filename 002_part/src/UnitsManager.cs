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

    private readonly List<CreatureTemplate.CreatureType> unitsSelectedForBattle = new List<CreatureTemplate.CreatureType>();

    private UnitsManager() : base("unit_")
    {
    }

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
    }

    /// <summary>
    /// unit_guaranteedBusDamage: unit ids separated by spaces.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        string units = (string)GetPrefixedValue(dict, "guaranteedBusDamage", string.Empty, required: false);
        foreach (string name in units.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            CreatureTemplate.CreatureType unit;
            CreatureTemplate.ParseUnit(name, out unit);
            guaranteedBusDamageUnits.Add(unit);
        }
        return true;
    }

    public UnitUnlockInfo GetUnitUnlockInfo(CreatureTemplate.CreatureType unit)
    {
        return new UnitUnlockInfo(!claimedUnits.Contains(unit));
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        claimedUnits.Clear();
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        foreach (var name in loaderServer.LoadItem("UnitsManager.ClaimedUnits", string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            CreatureTemplate.CreatureType unit;
            CreatureTemplate.ParseUnit(name, out unit);
            claimedUnits.Add(unit);
        }
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("UnitsManager.ClaimedUnits", string.Join(" ", claimedUnits.Select(u => u.ToString()).ToArray()));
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
