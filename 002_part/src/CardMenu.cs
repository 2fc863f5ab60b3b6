/*
 * Shows a swipeable unit card. SetUnit builds the ordered list of unit ids the player can page
 * through. InitContent then gives the current content the chosen unit, and gives the left and
 * right contents that unit's neighbours in the list. The typed properties cast the base class's
 * generic contents to UnitUpgradeContent. SaveState stores a closure that replays SetUnit, so a
 * restored menu rebuilds the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardMenu : UpgradeableMenu<CreatureTemplate.CreatureType>
{
    [SerializeField]
    private UnitUpgradePanelPool unitUpgradePanelPool;

    /// <summary>
    /// Kept between calls instead of being reallocated; UnitsManager fills it with locked units
    /// that can still be hired.
    /// </summary>
    private List<CreatureTemplate.CreatureType> unavailableButViewableUnits;

    public CreatureTemplate.CreatureType UnitId
    {
        get { return EssenceId; }
    }

    protected UnitUpgradeContent CurrentUnitUpgradeContent
    {
        get { return (UnitUpgradeContent)CurrentUpgradeableContent; }
    }

    protected UnitUpgradeContent LeftUnitUpgradeContent
    {
        get { return (UnitUpgradeContent)LeftUpgradeableContent; }
    }

    protected UnitUpgradeContent RightUnitUpgradeContent
    {
        get { return (UnitUpgradeContent)RightUpgradeableContent; }
    }

    public void SetUnit(CreatureTemplate.CreatureType unitId, bool denySwipe)
    {
        Debug.LogFormat("CardMenu SetUnit: {0}", unitId);

        EssenceId = unitId;

        IEnumerable<CreatureTemplate.CreatureType> selectedUnits = UnitsManager.Instance.UnitsSelectedForBattle;
        IEnumerable<CreatureTemplate.CreatureType> unselectedUnits = UnitsManager.Instance.GetAvailableUnselectedUnits();

        if (unavailableButViewableUnits == null)
        {
            unavailableButViewableUnits = new List<CreatureTemplate.CreatureType>();
        }

        UnitsManager.Instance.GetLockedUnitsAvailableToHire(unavailableButViewableUnits);

        ReservedItems = ItemStorage.Instance.UnitReservedItems;

        Essences.Clear();

        SwipeDeny = denySwipe;

        // With swipe denied the list holds only the requested unit, so InitContent finds no
        // neighbours. Otherwise the order is units selected for battle, then available unselected
        // units, then locked hireable units.
        if (denySwipe)
        {
            Essences.Add(EssenceId);
        }
        else
        {
            Essences.AddRange(selectedUnits.Concat(unselectedUnits).Concat(unavailableButViewableUnits));
        }

        RefreshContent();

        InitContent();
    }

    protected override void InitContent()
    {
        UnitUpgradeContent currentUnitUpgradeContent = CurrentUnitUpgradeContent;
        UnitUpgradeContent leftUnitUpgradeContent = LeftUnitUpgradeContent;
        UnitUpgradeContent rightUnitUpgradeContent = RightUnitUpgradeContent;

        // The id is read back from the current content, so it follows whichever unit that content
        // now shows.
        EssenceId = currentUnitUpgradeContent.EssenceId;

        int currentUnitIndex = Essences.FindIndex(e => e.Equals(EssenceId));

        if (currentUnitIndex == -1)
        {
            throw new Exception(string.Format("{0}.InitContent, item '{1} not found in the list [{2}]", MenuName, EssenceId, string.Join(" ", Essences.Select(t => t.ToString()).ToArray())));
        }

        // Neighbours are set only where they exist: for [A, B, C] with B current, left gets A and
        // right gets C; with A current, only right gets B.
        if (currentUnitIndex > 0)
        {
            leftUnitUpgradeContent.Init(this, Essences[currentUnitIndex - 1]);
        }

        if (currentUnitIndex < Essences.Count - 1)
        {
            rightUnitUpgradeContent.Init(this, Essences[currentUnitIndex + 1]);
        }

        // Only the current content receives the panel pool.
        currentUnitUpgradeContent.Init(this, EssenceId, unitUpgradePanelPool);
    }

    public override void SaveState(out Action<CommonMenu> initializer, out Action<CommonMenu> actionAfterPresent, out bool stopSavingState)
    {
        // The lambda reads this menu's EssenceId and SwipeDeny when it runs, not when SaveState is
        // called.
        initializer = menu => { ((CardMenu)menu).SetUnit(EssenceId, SwipeDeny); };
        actionAfterPresent = null;
        stopSavingState = true;
    }
}
