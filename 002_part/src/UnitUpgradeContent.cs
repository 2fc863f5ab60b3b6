using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A unit's card in CardMenu: its name, level icon and reserved items; the current card also shows
/// the unit's stats (the config's values plus the reserved items' bonuses) on upgrade panels.
/// </summary>
public class UnitUpgradeContent : UpgradeableContent<CreatureTemplate.CreatureType>
{
    [SerializeField]
    private TextV2 nameText;

    [SerializeField]
    private UnitLevelIcon levelIcon;

    [SerializeField]
    private TextV2[] slotTexts;

    [SerializeField]
    private RectTransform panelsParent;

    public void Init(CardMenu menu, CreatureTemplate.CreatureType unitId)
    {
        EssenceId = unitId;
        nameText.text = unitId.ToString();
        levelIcon.Init(unitId);
        var items = menu.ReservedItems.GetItems(unitId);
        for (var i = 0; i < slotTexts.Length; i++)
        {
            slotTexts[i].text = items[i] == null ? string.Empty : items[i].Id;
        }
    }

    public void Init(CardMenu menu, CreatureTemplate.CreatureType unitId, UnitUpgradePanelPool pool)
    {
        Init(menu, unitId);
        var creature = UnitsManager.Instance.GetCreature(unitId);
        var types = Enum.GetValues(typeof(UnitUpgradeManager.UpgradeType)).Cast<UnitUpgradeManager.UpgradeType>().Where(t => t != UnitUpgradeManager.UpgradeType.None).ToList();
        var panels = pool.Take(types.Count, panelsParent);
        for (var i = 0; i < types.Count; i++)
        {
            panels[i].text = types[i] + " " + ItemStorage.Instance.UnitReservedItems.GetRankAndItemsValue(creature, types[i]);
        }
    }
}
