/// <summary>
/// A car part id in the one byte the PVP server keeps for it.
/// </summary>
public static class CarPartsPacker
{
    public static CarPartId UnpackCarPartIdFromByte(byte packed)
    {
        return (CarPartId)packed;
    }
}
