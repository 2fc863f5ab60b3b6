using SaveGame;
using UnityEngine;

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

    /// <summary>
    /// Whether a sync may write what it merged into the local save; the map allows it once its
    /// first menus are done.
    /// </summary>
    public bool IsAllowedToWriteLocalOnSync { get; set; }

    public bool DidFullSyncAtLeastOnce { get; private set; }

    /// <summary>
    /// The save syncs through Cognito, which comes with the sync; until then nothing is sent.
    /// </summary>
    public void Synchronize(bool full = false)
    {
        Debug.Log("SyncManager.Synchronize, full: " + full);
    }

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
