/*
 * Specializes ReservedItems for creature types, with a fixed three slots per unit and keys parsed
 * through CreatureTemplate.ParseUnit. It sums the bonuses of a unit's reserved items and adds them
 * to a creature's upgradeable values. For debugging, it can also build a bonus that gives each
 * slot's upgrade type a fixed amount.
 */
using System.Linq;
using UnityEngine;

public class UnitReservedItems : ReservedItems<CreatureTemplate.CreatureType>
{
    private const int SlotCount = 3;

    public UnitReservedItems(ItemStorage itemStorage) : base(itemStorage, "UnitReservedItems")
    {
    }

    protected override bool ParseKey(string s, out CreatureTemplate.CreatureType key)
    {
        return CreatureTemplate.ParseUnit(s, out key, true);
    }

    /// <summary>
    /// Null entries in the unit's item list are skipped, so they add nothing.
    /// </summary>
    public UnitUpgradeManager.BonusTotal GetReservedItemsBonusTotal(CreatureTemplate.CreatureType unitId)
    {
        var result = new UnitUpgradeManager.BonusTotal();
        var unitItems = GetItems(unitId);
        foreach (var item in unitItems.Where(i => i != null))
        {
            result.AddItemBonus(item);
        }

        return result;
    }

    /// <summary>
    /// Each slot adds to whatever its type already holds, so repeated types add up. With itemsBonus
    /// 5, three slots sharing one upgrade type give that type 15, while three distinct types get 5
    /// each.
    /// </summary>
    public static UnitUpgradeManager.BonusTotal GetDebugBonus(CreatureTemplate.CreatureType unitId, int itemsBonus)
    {
        var result = new UnitUpgradeManager.BonusTotal();

        var unit = UnitsManager.Instance.GetCreature(unitId);

        for (var slotIndex = 0; slotIndex < SlotCount; ++slotIndex)
        {
            var upgradeType = UnitUpgradeManager.GetUpgradeTypeForSlot(slotIndex, unit);
            var previouseValue = result.GetValue(upgradeType);
            var newValue = previouseValue + itemsBonus;
            result.SetValue(upgradeType, newValue);
        }

        return result;
    }

    /// <summary>
    /// For example, an upgradeable value of 10 plus an item bonus of 4 returns 14.
    /// </summary>
    public int GetRankAndItemsValue(CreatureTemplate creature, UnitUpgradeManager.UpgradeType upgradeType)
    {
        var itemsBonus = GetReservedItemsBonusTotal(creature.UnitId);
        return creature.GetUpgradeableValue(upgradeType) + itemsBonus.GetValue(upgradeType);
    }

    /// <summary>
    /// Every unit gets the same count; unitId is not used.
    /// </summary>
    protected override int GetSlotCount(CreatureTemplate.CreatureType unitId)
    {
        return SlotCount;
    }
}
