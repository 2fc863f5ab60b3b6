/// <summary>
/// A car part the player (or a rival) owns, and the car and slot it is set to.
/// </summary>
public class OwnedPart
{
    public OwnedPart(CarPartId id)
    {
        Id = id;
    }

    public CarPartId Id { get; private set; }
    public CarId Car { get; private set; }
    public int Slot { get; private set; }

    public void SetToCar(CarId car, int slot)
    {
        Car = car;
        Slot = slot;
    }

    public CarPartsManager.CarPartInfo Info
    {
        get { return CarPartsManager.Instance.GetCarPartInfo(Id, true); }
    }
}
