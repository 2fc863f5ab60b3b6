using UnityEngine;

/// <summary>
/// The bus's view on the battle field.
/// </summary>
public class BusPresenter : MonoBehaviour
{
    [SerializeField] private BusSkin skin;

    public BusSkin Skin
    {
        get { return skin; }
    }

    /// <summary>
    /// The parts on the bus get their owned part, and with it their shield in battle.
    /// </summary>
    public void InitParts()
    {
        foreach (CarPartBase part in GetComponentsInChildren<CarPartBase>())
        {
            part.Init(new OwnedPart(part.Id));
        }
    }
}
