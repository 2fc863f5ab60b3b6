using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A unit of the deck editor's list; a tap hands it to the editor.
/// </summary>
public class PVPHireButton : MonoBehaviour
{
    [SerializeField]
    private Button button;

    private Action<PVPHireButton> clicked;

    public CreatureTemplate.CreatureType CreatureType { get; private set; }

    private void Awake()
    {
        button.onClick.AddListener(() => clicked(this));
    }

    public void SetValue(CreatureTemplate.CreatureType creatureType, Action<PVPHireButton> onClick)
    {
        CreatureType = creatureType;
        clicked = onClick;
    }
}
