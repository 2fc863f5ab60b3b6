using SaveGame;

/// <summary>
/// The save's sync. So far: which save format the loaded save was written in.
/// </summary>
public class SyncManager : ISaveable
{
    /// <summary>
    /// The format this build writes: 12000 for 1.2.0. A save without it is older.
    /// </summary>
    private const int SaveGameVersion = 12000;

    private static readonly SyncManager instance = new SyncManager();

    public static SyncManager Instance
    {
        get { return instance; }
    }

    public int LoadedSaveGameVersion { get; private set; }

    void ISaveable.CleanupBeforeOnLoad()
    {
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        LoadedSaveGameVersion = loaderServer.LoadItem("SyncManager.SaveGameVersion", 0);
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("SyncManager.SaveGameVersion", SaveGameVersion);
    }
}
