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
}
