using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.CognitoSync.SyncManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;

/// <summary>
/// The save's cloud sync through AWSCognito: the server save goes to the dataset's "json" record
/// (encrypted in production), the service's newer save comes back and is loaded, and a conflict
/// lets the player choose in ConflictSaveMenu. Only a signed-in player (Game Center, Facebook or
/// Google) syncs.
/// </summary>
public class SyncManager : ISaveable
{
    /// <summary>
    /// The format this build writes: 12000 for 1.2.0. A save without it is older.
    /// </summary>
    private const int SaveGameVersion = 12000;

    private const string PoolId = "YOUR_COGNITO_IDENTITY_POOL_ID";
    private const string DeveloperProviderName = "YOUR_DEVELOPER_PROVIDER_NAME";
    private const string DeveloperProviderBackendUrl = "YOUR_DEVELOPER_PROVIDER_BACKEND_URL";
    private const string JsonKey = "json";
    private const uint JsonXorKey = 2959142365;

    private static SyncManager instance = new SyncManager();

    private bool isFullSync;
    private bool syncAgain;
    private bool syncAgainFull;

    public enum SyncState
    {
        Idle,
        Stage1,
        Stage2,
        Stage3,
        Ok,
        Failed
    }

    public event Action<SyncState> SyncStateChanged = delegate { };

    public static SyncManager Instance
    {
        get { return instance; }
    }

    public SyncState State { get; private set; }

    public bool IsLoggedInAndSynced
    {
        get { return !string.IsNullOrEmpty(AWSCognito.Instance.IdentityId) && DidFullSyncAtLeastOnce; }
    }

    public int LoadedSaveGameVersion { get; private set; }

    /// <summary>
    /// Whether a sync may write what it merged into the local save; the map allows it once its
    /// first menus are done.
    /// </summary>
    public bool IsAllowedToWriteLocalOnSync { get; set; }

    public bool DidFullSyncAtLeastOnce { get; private set; }

    public string UserId
    {
        get { return AWSCognito.Instance.IdentityId; }
    }

    /// <summary>
    /// Opens the dataset of the identity the local save names, before the save loads.
    /// </summary>
    public void Init()
    {
        AWSCognito.Instance.Init(PoolId, Amazon.RegionEndpoint.USEast1, DeveloperProviderName, DeveloperProviderBackendUrl);
        AWSCognito.Instance.EnableConflictResolutionByUser(OnSyncConflictPrompt);
        AWSCognito.Instance.InitialOpenDataset(SaveGameService.Instance.LocalLoader);
    }

    /// <summary>
    /// Sends the save and takes the service's changes. With sync off (Settings' IsSyncOn) or without a
    /// signed-in player nothing happens;
    /// during a sync the request runs when it ends. A full sync sets DidFullSyncAtLeastOnce when it
    /// ends.
    /// </summary>
    public void Synchronize(bool full = false)
    {
        Debug.Log("SyncManager.Synchronize, full: " + full);
        var syncRequestInfo = GetSyncRequestInfo();
        if (!Settings.Instance.LocalSave.IsSyncOn || syncRequestInfo == null)
        {
            return;
        }
        if (AWSCognito.Instance.IsSyncInProgress)
        {
            syncAgain = true;
            syncAgainFull |= full;
            return;
        }

        isFullSync = full;
        SaveGameService.Instance.SaveUserData("SyncManager.Synchronize");
        if (SaveGameService.Instance.ServerJson != null)
        {
            AWSCognito.Instance.Values = new Dictionary<string, string> { { JsonKey, EncodeSave(SaveGameService.Instance.ServerJson) } };
        }
        SetState(SyncState.Stage1);
        AWSCognito.Instance.Synchronize(syncRequestInfo, OnSwitchingIdentity, OnIdentityIdReceived, OnRemoteRecordsReceived, OnSyncConflict, OnSyncFinished);
    }

    private static SyncRequestInfo GetSyncRequestInfo()
    {
        var leaderboards = Leaderboards.LeaderboardService.Instance;
        var syncRequestInfo = new SyncRequestInfo
        {
            GameCenterPlayerId = leaderboards.IsGameCenter ? leaderboards.PlayerId : null,
            GooglePlayerId = leaderboards.IsGooglePlayGames ? leaderboards.PlayerId : null,
            GoogleIdToken = leaderboards.IsGooglePlayGames ? ((Leaderboards.GooglePlayGames)leaderboards.Leaderboard).IdToken : null,
            FacebookUserId = FacebookManager.FbLogin.UserId,
            FacebookAccessToken = FacebookManager.FbLogin.AccessToken
        };
        if (string.IsNullOrEmpty(syncRequestInfo.GameCenterPlayerId) && string.IsNullOrEmpty(syncRequestInfo.GooglePlayerId) && string.IsNullOrEmpty(syncRequestInfo.FacebookUserId))
        {
            return null;
        }
        return syncRequestInfo;
    }

    private static string EncodeSave(JObject json)
    {
        var text = json.ToString(Formatting.None);
        return Game.IsProduction ? Crypt.CryptUtils.EncryptString(text, JsonXorKey) : text;
    }

    private static JObject DecodeSave(string value)
    {
        var text = !Game.IsProduction && value[0] == '{' ? value : Crypt.CryptUtils.DecryptString(value, JsonXorKey);
        using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
        {
            return JObject.Load(reader);
        }
    }

    private void SetState(SyncState state)
    {
        State = state;
        SyncStateChanged(state);
    }

    private void OnSwitchingIdentity()
    {
        Debug.Log("SyncManager: switching identity");
    }

    private void OnIdentityIdReceived()
    {
        SetState(SyncState.Stage2);
    }

    private bool OnRemoteRecordsReceived(List<Record> remoteRecords)
    {
        SetState(SyncState.Stage3);
        return IsAllowedToWriteLocalOnSync;
    }

    /// <summary>
    /// Without the player's choice the device's save is kept.
    /// </summary>
    private void OnSyncConflict(MyDataset dataset, List<SyncConflict> conflicts)
    {
        dataset.Resolve(conflicts.Select(c => c.ResolveWithLocalRecord()).ToList());
    }

    /// <summary>
    /// The player chooses between both saves in ConflictSaveMenu; without the menus, or when a save
    /// is missing from the conflict, the device's save is kept.
    /// </summary>
    private void OnSyncConflictPrompt(MyDataset dataset, List<SyncConflict> conflicts, AWSCognito.OnDelayedSyncConflictResolved onConflictResolved)
    {
        var conflict = conflicts.FirstOrDefault(c => c.Key == JsonKey);
        if (conflict == null || conflict.LocalRecord.Value == null || conflict.RemoteRecord.Value == null || MenuManager.Instance == null)
        {
            OnSyncConflict(dataset, conflicts);
            onConflictResolved(true, false);
            return;
        }
        var local = new SaveData(DecodeSave(conflict.LocalRecord.Value));
        var remote = new SaveData(DecodeSave(conflict.RemoteRecord.Value));
        MenuManager.Instance.Present<ConflictSaveMenu>(menu => menu.Init(local, remote, isLocal =>
        {
            dataset.Resolve(conflicts.Select(c => isLocal ? c.ResolveWithLocalRecord() : c.ResolveWithRemoteRecord()).ToList());
            onConflictResolved(true, !isLocal);
        }, onConflictResolved), MenuManager.PresentMenuOptions.HighPriority);
    }

    /// <summary>
    /// The local save keeps the synced ids first; a reload then loads the dataset's save.
    /// </summary>
    private void OnSyncFinished(AWSCognito.SyncResultObject result, JObject newAccSyncData)
    {
        Debug.Log("SyncManager: sync finished " + result.State);
        Analytics.Instance.LogEventProgressSync(result);
        SetState(result.State == AWSCognito.SyncResult.Failed ? SyncState.Failed : SyncState.Ok);
        SaveGameService.Instance.SaveUserData("SyncManager sync finished");
        string json;
        if (result.State == AWSCognito.SyncResult.SuccessWithReloadNeeded && AWSCognito.Instance.Values.TryGetValue(JsonKey, out json))
        {
            SaveGameService.Instance.ApplyServerSave(DecodeSave(json));
        }
        if (isFullSync)
        {
            DidFullSyncAtLeastOnce = true;
        }
        if (syncAgain)
        {
            syncAgain = false;
            Synchronize(syncAgainFull);
            syncAgainFull = false;
        }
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
