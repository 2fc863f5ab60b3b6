/// <summary>
/// The extra cars of a mission's battle (the van): whether the one met owes its extra reward.
/// </summary>
public class ExtraCarsManager
{
    private static readonly ExtraCarsManager instance = new ExtraCarsManager();

    public static ExtraCarsManager Instance
    {
        get { return instance; }
    }

    public bool NeedExtraCarReward { get; private set; }

    /// <summary>
    /// A new battle: no van opened in it yet.
    /// </summary>
    public void Init()
    {
        NeedExtraCarReward = false;
    }

    public void SetNeedExtraReward()
    {
        NeedExtraCarReward = true;
    }
}
