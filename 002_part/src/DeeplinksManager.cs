/// <summary>
/// Links into the maker's other apps.
/// </summary>
public class DeeplinksManager
{
    private static DeeplinksManager instance = new DeeplinksManager();

    public static DeeplinksManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Whether the other app is installed and can be opened; none is installed here.
    /// </summary>
    public bool CanOpenDeadahead
    {
        get { return false; }
    }
}
