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

    public enum PVPAvailability
    {
        Unavailable = 0,
        NeedCollectUnits = 1,
        FightAvailable = 2
    }

    public bool NeedSendDeck { get; set; }

    public int LastKnownLeague { get; private set; }

    /// <summary>
    /// Tells the PVP server which room users were beaten; PVP is unavailable until PVPManager.cs builds.
    /// </summary>
    public void EndFightRoom(string[] defeated)
    {
    }

    /// <summary>
    /// PVP comes with PVPManager.cs; until then it is unavailable and its menu never needs showing.
    /// </summary>
    public bool NeedShowPVPAvailableMenu
    {
        get { return false; }
    }

    public PVPAvailability PVPAvailabilityState
    {
        get { return PVPAvailability.Unavailable; }
    }
}
