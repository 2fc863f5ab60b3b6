/// <summary>
/// The player's bus: its level and the characteristics it gives (Bill's damage, the bus's health).
/// </summary>
public class BusManager
{
    private static readonly BusManager instance = new BusManager();

    public static BusManager Instance
    {
        get { return instance; }
    }

    public enum Feature
    {
        Damage,
        Health
    }

    public enum FeatureSource
    {
        BusLevel
    }

    public enum FeatureLevel
    {
        Current
    }

    /// <summary>
    /// The bus's level, from 1.
    /// </summary>
    public int Level { get; private set; } = 1;

    /// <summary>
    /// The bus as the PVP server keeps it: its paint's byte (no car parts are owned in this build).
    /// </summary>
    public Newtonsoft.Json.Linq.JArray GetBusInfoForPVPServer()
    {
        return new Newtonsoft.Json.Linq.JArray((byte)PaintManager.Instance.Current);
    }

    public int GetFeatureValue(Feature feature, FeatureSource source, FeatureLevel level)
    {
        return BusCharacteristicsStorage.Instance.GetValue(feature, Level);
    }
}
