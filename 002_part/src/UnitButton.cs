using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A unit's button: its cost and background. In battle a tap sends the unit out of the bus when its
/// cost can be paid and its cooldown is over; an item's tap picks the item, which the player's next
/// tap on the field places.
/// </summary>
public class UnitButton : MonoBehaviour
{
    public enum ButtonType
    {
        Simple,
        Battle
    }

    public enum BackgroundType
    {
        Light,
        Dark
    }

    [SerializeField] private Image background;
    [SerializeField] private TextV2 costText;
    [SerializeField] private Color lightColor = Color.white;
    [SerializeField] private Color darkColor = Color.gray;

    private ButtonType buttonType;
    private Action<UnitButton> clicked;

    public CreatureTemplate.CreatureType CreatureType { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    /// <summary>
    /// clicked, when given, hears every tap.
    /// </summary>
    public void Init(CreatureTemplate.CreatureType creatureType, ButtonType buttonType, BackgroundType backgroundType, Action<UnitButton> clicked, bool showCost)
    {
        CreatureType = creatureType;
        this.buttonType = buttonType;
        this.clicked = clicked;
        background.color = backgroundType == BackgroundType.Light ? lightColor : darkColor;
        costText.gameObject.SetActive(showCost);
        if (showCost)
        {
            costText.text = UnitsManager.Instance.GetUnitCost(creatureType).Amount.ToString();
        }
    }

    private void OnClick()
    {
        if (clicked != null)
        {
            clicked(this);
        }
        if (buttonType == ButtonType.Battle)
        {
            SendToBattle();
        }
    }

    private void SendToBattle()
    {
        var spawner = HumanSpawner.Instance;
        if (!spawner.CanSend(CreatureType))
        {
            return;
        }
        if (UnitsManager.IsHumanItem(CreatureType))
        {
            spawner.PickAction(CreatureType);
            return;
        }
        GameController.Instance.CooldownManager.UpdateLastCallTime(CreatureType);
        spawner.SpawnFromDoorAndPay(CreatureType);
        if (Analytics.Instance.CurrentMissionStats != null)
        {
            Analytics.Instance.CurrentMissionStats.AddUnit(CreatureType);
        }
    }
}
