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

    public int GetFeatureValue(Feature feature, FeatureSource source, FeatureLevel level)
    {
        return BusCharacteristicsStorage.Instance.GetValue(feature, Level);
    }
}
