/*
 * Links the pooled hire buttons, the panel controller and the fixed row of cells. Show fills the
 * panels with buttons and Hide returns them. UpdateDeck loads a saved deck into the cells, and
 * saving writes the cells back to PVPManager before telling the parent mediator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PVPMenu's deck editor: the player's PVP units on pages of hire buttons and the deck's cells. A
/// tapped unit takes the first empty cell, a tapped cell is emptied; saving sends the deck.
/// </summary>
public class EditDeckView : MonoBehaviour
{
    [SerializeField]
    private PVPHireButtonsPool hireButtonsPool;
    [SerializeField]
    private PVPUnitsPanelsController unitsPanelsController;
    [SerializeField]
    private PVPMenuPlaceHolder[] cells;
    [SerializeField]
    private Button saveButton;
    [SerializeField]
    private Button cancelButton;

    /// <summary>
    /// Buttons taken from the pool by Show. Hide returns and clears them, so none is returned
    /// twice.
    /// </summary>
    private List<PVPHireButton> hireButtons = new List<PVPHireButton>();

    private IViewMediator Mediator
    {
        get { return GetComponentInParent<IViewMediator>(); }
    }

    private void Awake()
    {
        saveButton.onClick.AddListener(OnSaveClicked);
        cancelButton.onClick.AddListener(() => Mediator.CancelSaveDeck());
        foreach (PVPMenuPlaceHolder cell in cells)
        {
            // A per-iteration copy, so each listener empties its own cell.
            PVPMenuPlaceHolder c = cell;
            c.GetComponent<Button>().onClick.AddListener(() => c.SetValue(CreatureTemplate.CreatureType.None));
        }
    }

    public void Show(float duration = 0f)
    {
        gameObject.SetActive(true);
        foreach (CreatureTemplate.CreatureType unit in UnitsManager.Instance.UnitsAvailableForPVP)
        {
            PVPHireButton button = hireButtonsPool.Get();
            button.SetValue(unit, OnHireClicked);
            hireButtons.Add(button);
        }
        unitsPanelsController.FillPanels(hireButtons);
    }

    public void Hide(float duration = 0f)
    {
        unitsPanelsController.EmptyPanels();
        foreach (PVPHireButton button in hireButtons)
        {
            hireButtonsPool.ReturnObject(button);
        }
        hireButtons.Clear();
        gameObject.SetActive(false);
    }

    public void UpdateDeck(List<PVPUnit> deck)
    {
        for (int i = 0; i < cells.Length; ++i)
        {
            // A cell shows the unit whose Position equals its index, or None; e.g. units at 0 and
            // 2 leave cell 1 empty.
            PVPUnit unit = deck.FirstOrDefault(u => u.Position == i);
            cells[i].SetValue(unit != null ? unit.CreatureType : CreatureTemplate.CreatureType.None);
        }
    }

    private void OnHireClicked(PVPHireButton button)
    {
        // A unit already placed is ignored, so each type fills at most one cell; when every cell
        // is full, a tap does nothing.
        if (cells.Any(c => c.SelectedUnit == button.CreatureType))
        {
            return;
        }
        PVPMenuPlaceHolder cell = cells.FirstOrDefault(c => c.SelectedUnit == CreatureTemplate.CreatureType.None);
        if (cell != null)
        {
            cell.SetValue(button.CreatureType);
        }
    }

    private void OnSaveClicked()
    {
        List<PVPUnit> deck = new List<PVPUnit>();
        for (int i = 0; i < cells.Length; ++i)
        {
            if (cells[i].SelectedUnit != CreatureTemplate.CreatureType.None)
            {
                // The cell index is the position, so gaps remain: cells A, empty, B save A at 0
                // and B at 2.
                deck.Add(new PVPUnit(cells[i].SelectedUnit, (byte)i));
            }
        }
        PVPManager.Instance.PVPDeck = deck;
        // Set before the mediator is told, marking the deck for sending.
        PVPManager.Instance.NeedSendDeck = true;
        Mediator.SaveDeck();
    }
}
