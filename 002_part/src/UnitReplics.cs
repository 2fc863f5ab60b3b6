/// <summary>
/// The phrases units say in balloons, by localization key.
/// </summary>
public class UnitReplics
{
    private static readonly UnitReplics instance = new UnitReplics();

    public static UnitReplics Instance
    {
        get { return instance; }
    }

    public enum ReplicType
    {
        None = 0,
        HumanMeleeAttack,
        CivMeleeAttack,
        HumanMeleeKill,
        CivMeleeKill,
        BanditMeleeKill
    }

    /// <summary>
    /// The phrase of the type in the current language; empty when it has none.
    /// </summary>
    public string GetReplic(ReplicType replicType)
    {
        string key = "replic." + replicType;
        string text = LocalizationManager.Instance.Get(key);
        return text == key ? string.Empty : text;
    }
}
