/// <summary>
/// Interim: stands in for the first-commit PVPManager.cs, which stays out of the build until the PVP
/// part is in. Only what built files call. Delete this file when PVPManager.cs builds.
/// </summary>
public class PVPManager
{
    private static PVPManager instance = new PVPManager();

    public static PVPManager Instance
    {
        get { return instance; }
    }

    public bool NeedSendDeck { get; set; }
}
