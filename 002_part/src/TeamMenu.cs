/*
 * Builds the team window's unit buttons, each named and labelled by its unit id: units selected
 * for battle first, then the other available ones. Init may run again; it first destroys the
 * buttons it made before. A tap presents that unit's CardMenu, hiding all other menus.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's team: a button a unit (the battle deck, then the other units the player has); a tap
/// presents the unit's card.
/// </summary>
public class TeamMenu : WindowMenu
{
    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Button unitButtonPrefab;

    private readonly List<Button> unitButtons = new List<Button>();

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public void Init()
    {
        foreach (var button in unitButtons)
        {
            Destroy(button.gameObject);
        }
        unitButtons.Clear();
        foreach (var unit in UnitsManager.Instance.UnitsSelectedForBattle.Concat(UnitsManager.Instance.GetAvailableUnselectedUnits()))
        {
            // A per-iteration copy, so each button's click handler keeps its own unit id.
            var unitId = unit;
            var button = Instantiate(unitButtonPrefab, transform, false);
            button.name = unitId.ToString();
            button.GetComponentInChildren<TextV2>().text = unitId.ToString();
            button.onClick.AddListener(() => MenuManager.Instance.Present<CardMenu>(m => m.SetUnit(unitId, false), MenuManager.PresentMenuOptions.HideAllMenus));
            unitButtons.Add(button);
        }
    }

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
