/// <summary>
/// A part the player owns, with its config.
/// </summary>
public class OwnedPart
{
    public OwnedPart(CarPartId id)
    {
        Id = id;
    }

    public CarPartId Id { get; private set; }

    public CarPartsManager.CarPartInfo Info
    {
        get { return CarPartsManager.Instance.GetCarPartInfo(Id, true); }
    }
}
