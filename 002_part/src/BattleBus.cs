using UnityEngine;

/// <summary>
/// The player's bus on the battle field: its door lets the player's units out, Bill shoots from
/// its roof.
/// </summary>
public class BattleBus : CommonCar
{
    [SerializeField] private float halfLength = 60f;
    [SerializeField] private float halfWidth = 15f;
    [SerializeField] private RepaintableAnimation door;
    [SerializeField] private FxBusDamage minigunFx;
    [SerializeField] private DriverMoveFromBus driverMoveFromBus;
    [SerializeField] private BusPresenter presenter;

    public RepaintableAnimation Door
    {
        get { return door; }
    }

    public FxBusDamage MinigunFx
    {
        get { return minigunFx; }
    }

    public DriverMoveFromBus DriverMoveFromBus
    {
        get { return driverMoveFromBus; }
    }

    public BusPresenter Presenter
    {
        get { return presenter; }
    }

    public bool IsInsideBus(float x, float z)
    {
        Vector3 pos = transform.position;
        return Mathf.Abs(x - pos.x) <= halfLength && Mathf.Abs(z - pos.z) <= halfWidth;
    }
}
