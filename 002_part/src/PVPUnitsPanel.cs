using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A page of the deck editor's units: it takes buttons until it holds Capacity of them.
/// </summary>
public class PVPUnitsPanel : MonoBehaviour
{
    private const int Capacity = 8;

    private List<PVPHireButton> buttons = new List<PVPHireButton>();

    public bool TryAddButton(PVPHireButton button)
    {
        if (buttons.Count >= Capacity)
        {
            return false;
        }
        buttons.Add(button);
        button.transform.SetParent(transform, false);
        return true;
    }

    public void Reset()
    {
        buttons.Clear();
    }
}
