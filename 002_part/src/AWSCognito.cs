/*
 * Keeps one local Cognito Sync dataset for the player's identity and synchronizes it with the
 * remote store, logging in with Google on Android and with Game Center and Facebook elsewhere.
 * Synchronize stores the caller's callbacks and a Context, compares the request with the provider
 * ids of the last successful sync to decide whether to rebuild logins or show a switching screen,
 * fetches the identity id asynchronously and then syncs the dataset. Success, failure, conflict,
 * merge and remote-record events from the dataset come back through the handlers here, and every
 * finished sync ends in RaiseSyncFinishedCallback, which clears the Context. Identity change
 * events from the credentials run their work on the main thread while the raising thread waits,
 * and may move the "unknown" local data to the new id and reopen the dataset. Init must run once
 * before any other use, and the synced ids and identity id persist through the save game
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;

// This class is NOT threadsafe.
public class AWSCognito : System.IDisposable, SaveGame.ISaveable
{
    #region Constants/types
    /// <summary>
    /// Name of the only dataset this class opens for any identity; OnDatasetMerged acts only on
    /// merged datasets whose name matches it exactly.
    /// </summary>
    private const string DatasetName = "daq";
    /// <summary>
    /// Key of the Google ID token in the credentials' login map, used both when UpdateLogins adds
    /// the token and when CheckLogins compares it with the stored one.
    /// </summary>
    private const string GooglePlayProviderName = "accounts.google.com";

    /// <summary>
    /// Outcome passed to the sync finished callback; the two success values tell the caller whether
    /// its game data must be reloaded from the dataset.
    /// </summary>
    public enum SyncResult
    {
        Failed,
        SuccessWithReloadNeeded,
        SuccessNoReloadNeeded,
    }

    /// <summary>
    /// State of the one sync in progress, created by Synchronize and set to null by
    /// RaiseSyncFinishedCallback; IsSyncInProgress is simply whether it exists.
    /// </summary>
    private class Context
    {
        public Context(SyncRequestInfo syncRequestInfo)
        {
            this.SyncRequestInfo = syncRequestInfo;
        }

        public SyncRequestInfo SyncRequestInfo { get; private set; }
        /// <summary>
        /// Set by either conflict handler; OnSyncSuccess asks for a reload only when this and
        /// ConflictsChangedLocalData are both true.
        /// </summary>
        public bool HasConflicts { get; set; }
        public bool ConflictsChangedLocalData { get; set; }
        /// <summary>
        /// Cleared in OnIdentityIdReceived and set by OnSyncFailure, so a ResourceNotFoundException
        /// triggers at most one login rebuild and resync per identity fetch.
        /// </summary>
        public bool DidRetry { get; set; }
        /// <summary>
        /// Set by OnIdentityChanging when the identity switch shows the blocking screen; it forces
        /// SuccessWithReloadNeeded.
        /// </summary>
        public bool IsSwitchingIdentity { get; set; }
    }

    /// <summary>
    /// Result of one finished sync: the state, the current identity id and the provider ids taken
    /// from the request, not from the stored synced ids.
    /// </summary>
    public class SyncResultObject
    {
        public SyncResultObject(SyncResult state, string cognitoId, string gameCenterId, string facebookId, string googleId)
        {
            State = state;
            CognitoId = cognitoId;
            GameCenterId = gameCenterId;
            FacebookId = facebookId;
            GoogleId = googleId;
        }

        public SyncResult State { get; private set; }
        public string CognitoId { get; private set; }
        public string GameCenterId { get; private set; }
        public string FacebookId { get; private set; }
        public string GoogleId { get; private set; }
        /// <summary>
        /// The Google id on Android and the Game Center id on every other platform.
        /// </summary>
        public string PrimaryLoginProviderId { get { return Utils.Platform.IsAndroid ? GoogleId : GameCenterId; } }

        /// <summary>
        /// Equal only when the state matches and all four ids match ignoring case; two null ids
        /// compare as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SyncResultObject;
            if (other == null)
            {
                return false;
            }
            return State == other.State &&
                string.Equals(CognitoId, other.CognitoId, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(GameCenterId, other.GameCenterId, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(FacebookId, other.FacebookId, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(GoogleId, other.GoogleId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A constant hash gives equal objects equal hashes even when their ids differ only in
        /// case, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }

    public delegate void IdentityIdReceivedCallback();
    public delegate void ConflictCallback(Amazon.CognitoSync.SyncManager.MyDataset dataset, List<Amazon.CognitoSync.SyncManager.SyncConflict> conflicts);
    public delegate void SwitchingIdentityCallback();

    /// <summary>
    /// Given to the delayed conflict prompt; continueSync is forwarded to the dataset, and
    /// localDataChanged counts only when continueSync is true.
    /// </summary>
    public delegate void OnDelayedSyncConflictResolved(bool continueSync, bool localDataChanged);
    public delegate void OnDelayedSyncConflictCallback(Amazon.CognitoSync.SyncManager.MyDataset dataset, List<Amazon.CognitoSync.SyncManager.SyncConflict> conflicts, OnDelayedSyncConflictResolved onConflictResolved);

    /// <summary>
    /// Its return value goes straight back to the dataset from OnRemoteRecordsReceived.
    /// </summary>
    public delegate bool RemoteRecordsReceivedCallback(List<Amazon.CognitoSync.SyncManager.Record> remoteRecords);
    /// <summary>
    /// newAccSyncData is null when the sync failed, otherwise the "_acc" entries found by
    /// CollectNewSyncAccData.
    /// </summary>
    public delegate void SyncFinishedCallback(SyncResultObject result, Newtonsoft.Json.Linq.JObject newAccSyncData);
    #endregion

    #region Singleton
    /// <summary>
    /// AWSCognito is a singleton
    /// </summary>

    /// <summary> Singleton instance.
    /// <note>
    /// If the singleton is created via this variable, the Init() method has to be called explicitly.
    /// </note>
    /// </summary>
    private static AWSCognito instance = new AWSCognito();

    public static AWSCognito Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion

    #region Fields
    /// <summary>
    /// These callbacks are replaced by each Synchronize call and belong to the sync currently in
    /// progress.
    /// </summary>
    private SwitchingIdentityCallback switchingIdentityCallback;
    private IdentityIdReceivedCallback identityIdReceivedCallback;
    private RemoteRecordsReceivedCallback remoteRecordsReceivedCallback;

    /// <summary>
    /// Set only by EnableConflictResolutionByUser; when it is non-null DoSynchronizeDataset uses
    /// the delayed prompt instead of OnSyncConflict.
    /// </summary>
    private OnDelayedSyncConflictCallback promptUserToResolveConflictCallback;

    private ConflictCallback conflictCallback;

    private SyncFinishedCallback syncFinishedCallback;

    private Amazon.CognitoIdentity.MyCognitoAWSCredentials credentials;

    private Amazon.CognitoSync.SyncManager.MyDataset dataset;

    /// <summary>
    /// Provider ids of the last successful sync, written by RaiseSyncFinishedCallback on success
    /// and by OnLoad; CheckLogins treats all three empty as a first sync.
    /// </summary>
    private string syncedGameCenterPlayerId;
    private string syncedFacebookUserId;
    private string syncedGooglePlayerId;

    private Amazon.Runtime.Internal.Util.Logger logger;

    private bool disposed;
    #endregion Fields

    #region Properties
    /// <summary>
    /// Created lazily by GetLocal and disposed in Dispose; Wipe, ListDatasets and OnIdentityChanged
    /// use it directly, so a dataset must have been opened first.
    /// </summary>
    private Amazon.CognitoSync.SyncManager.Internal.SQLiteLocalStorage Local { get; set; }

    /// <summary>
    /// Raised at the end of each OpenDataset with the identity id used; the empty default delegate
    /// lets Invoke run without a null check.
    /// </summary>
    public event Action<string> DatasetOpened = delegate(string a) {};

    /// <summary>
    /// Reading returns the dataset's active records; setting writes only the differences through
    /// SetDatasetValues; both need the dataset to be opened.
    /// </summary>
    public IDictionary<string, string> Values
    {
        get
        {
            IDictionary<string, string> dict = this.dataset.ActiveRecords;
            return dict;
        }

        set
        {
            SetDatasetValues(value);
        }
    }

    public string IdentityId { get; private set; }
    public string DeveloperProviderName { get; private set; }

    /// <summary>
    /// True from the moment Synchronize creates the Context until RaiseSyncFinishedCallback clears
    /// it, on success and on failure alike.
    /// </summary>
    public bool IsSyncInProgress
    {
        get
        {
            return context != null;
        }
    }

    /// <summary>
    /// Remote storage built in Init from the credentials and handed to every dataset this class
    /// opens.
    /// </summary>
    private Amazon.CognitoSync.SyncManager.Internal.MyCognitoSyncStorage remote;
    private Context context;
    #endregion Properties

    /// <summary>
    /// Falls back to the literal "unknown" when the credentials have no cached identity id, null or
    /// empty.
    /// </summary>
    public static string GetIdentityId(Amazon.CognitoIdentity.MyCognitoAWSCredentials credentials)
    {
        return string.IsNullOrEmpty(credentials.GetCachedIdentityId()) ? "unknown" : credentials.GetCachedIdentityId();
    }

    /// <summary>
    /// Inits the singleton
    /// </summary>
    /// <param name="poolId">Identity pool ID</param>
    /// <param name="region">Your AWS region</param>
    /// <param name="developerProviderName">Developer provider name</param>
    /// <param name="developerProviderBackendUrl">Developer provider backend URL</param>
    public void Init(string poolId, Amazon.RegionEndpoint region, string developerProviderName, string developerProviderBackendUrl)
    {
        UnityEngine.Debug.Log("AWSCognito.Init");
        // A second call throws because credentials are already set.
        if (this.credentials != null)
        {
            throw new InvalidOperationException();
        }

        // Save the less frequently changing time-invariant vital facts in a convenient place.
        this.DeveloperProviderName = developerProviderName;

        // Logging settings are global to the SDK, so these apply to every client in the process,
        // not only to Cognito.
        Amazon.Util.LoggingConfig loggingConfig = Amazon.AWSConfigs.LoggingConfig;
        loggingConfig.LogTo = Amazon.LoggingOptions.UnityLogger;
        loggingConfig.LogMetricsFormat = Amazon.LogMetricsFormatOption.JSON;
        // With SDK logging on, metrics and every response up to 4096 characters are logged;
        // otherwise only responses of failed calls, up to 1024.
        if (DebugDefines.EnableAWSSDKLogging)
        {
            loggingConfig.LogMetrics = true;
            loggingConfig.LogResponses = Amazon.ResponseLoggingOption.Always;
            loggingConfig.LogResponsesSizeLimit = 4096;
        }
        else
        {
            loggingConfig.LogMetrics = false;
            loggingConfig.LogResponses = Amazon.ResponseLoggingOption.OnError;
            loggingConfig.LogResponsesSizeLimit = 1024;
        }

        // Initialize the Amazon Cognito credentials provider
        var configCognitoSync = new Amazon.CognitoSync.AmazonCognitoSyncConfig {
            RegionEndpoint = region,
        };

        // Other platforms get developer-authenticated credentials that use the backend URL;
        // UpdateLogins casts to that type to set the Game Center id, so the type choice here must
        // match.
        if (Utils.Platform.IsAndroid)
        {
            credentials = new Amazon.CognitoIdentity.MyCognitoAWSCredentials(poolId, region);
        }
        else
        {
            credentials = new Amazon.CognitoIdentity.DeveloperAuthenticatedCredentials(
                poolId,
                region,
                developerProviderName,
                developerProviderBackendUrl
            );
        }

        // These subscriptions are removed again in Dispose.
        NTP.DateChanged += this.NTP_DateChanged;
        remote = new Amazon.CognitoSync.SyncManager.Internal.MyCognitoSyncStorage(credentials, configCognitoSync);
        credentials.IdentityChangingEvent += OnIdentityChanging;
        credentials.IdentityChangedEvent += OnIdentityChanged;

        this.logger = Amazon.Runtime.Internal.Util.Logger.GetLogger(this.GetType());
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second Dispose does nothing; the flag is set only when disposing is true.
        if (this.disposed)
            return;

        if (disposing)
        {
            NTP.DateChanged -= this.NTP_DateChanged;

            // Unsubscribing before dropping the reference stops identity events from reaching this
            // instance afterwards.
            if (credentials != null)
            {
                credentials.IdentityChangingEvent -= OnIdentityChanging;
                credentials.IdentityChangedEvent -= OnIdentityChanged;
                credentials = null;
            }

            if (this.Local != null)
            {
                this.Local.Dispose();
                this.Local = null;
            }

            this.disposed = true;
        }
    }

    void SaveGame.ISaveable.OnSave(SaveGame.ISaver saverLocal, SaveGame.ISaver saverServer)
    {
        // Keys written here must match the keys read in OnLoad, or the synced ids reload as empty
        // and the next sync counts as a first sync.
        saverLocal.SaveItem("AWSCognito.IdentityId", this.IdentityId);
        if (!Utils.Platform.IsAndroid)
        {
            saverLocal.SaveItem("AWSCognito.syncedGameCenterPlayerId", syncedGameCenterPlayerId);
        }
        else
        {
            saverLocal.SaveItem("AWSCognito.syncedGooglePlayerId", syncedGooglePlayerId);
        }
        // Only the ids of the current platform's providers are saved; the credentials then save
        // their own state with the same savers.
        if (!Utils.Platform.IsAndroid)
        {
            saverLocal.SaveItem("AWSCognito.syncedFacebookUserId", syncedFacebookUserId);
        }

        ((SaveGame.ISaveable)this.credentials).OnSave(saverLocal, saverServer);
    }

    void SaveGame.ISaveable.CleanupBeforeOnLoad()
    {
        ((SaveGame.ISaveable)this.credentials).CleanupBeforeOnLoad();
    }

    void SaveGame.ISaveable.OnLoad(SaveGame.ILoader loaderLocal, SaveGame.ILoader loaderServer)
    {
        // Missing items load as empty strings, so on a fresh install the identity id is empty and
        // all synced ids are empty.
        this.IdentityId = loaderLocal.LoadItem("AWSCognito.IdentityId", string.Empty);

        // The branches mirror OnSave, so each platform reads back only the ids it wrote.
        if (!Utils.Platform.IsAndroid)
        {
            this.syncedGameCenterPlayerId = loaderLocal.LoadItem("AWSCognito.syncedGameCenterPlayerId", string.Empty);
        }
        else
        {
            this.syncedGooglePlayerId = loaderLocal.LoadItem("AWSCognito.syncedGooglePlayerId", string.Empty);
        }

        if (!Utils.Platform.IsAndroid)
        {
            this.syncedFacebookUserId = loaderLocal.LoadItem("AWSCognito.syncedFacebookUserId", string.Empty);
        }

        ((SaveGame.ISaveable)this.credentials).OnLoad(loaderLocal, loaderServer);
    }

    /// <summary>
    /// Creates the SQLite storage on first use and returns the same object afterwards until Dispose
    /// releases it.
    /// </summary>
    private Amazon.CognitoSync.SyncManager.Internal.SQLiteLocalStorage GetLocal()
    {
        if (this.Local == null)
        {
            this.Local = new Amazon.CognitoSync.SyncManager.Internal.SQLiteLocalStorage();
        }

        return this.Local;
    }

    /// <summary>
    /// Attempts to load from loaderLocal and opens dataset.
    /// The loaded environment is expected to be the last known identity expected on login page.
    /// We call this as early as we can so we can get synced and merged.
    /// </summary>
    public void InitialOpenDataset(SaveGame.ILoader loaderLocal)
    {
        // Only the first call with no open dataset does anything; later calls keep the current
        // dataset even if loaderLocal holds other data.
        if (this.dataset == null)
        {
            UnityEngine.Debug.Log("InitialOpenDataset");

            // Credentials state is cleaned before loading, and the server loader is passed as
            // null; without a loader the dataset opens for the current IdentityId.
            if (loaderLocal != null) {
                ((SaveGame.ISaveable)this).CleanupBeforeOnLoad();
                ((SaveGame.ISaveable)this).OnLoad(loaderLocal, null);
            }
            OpenDataset();
        }
    }

    private void OpenDataset()
    {
        UnityEngine.Debug.Log("AWSCognito.OpenDataset");
        // An empty IdentityId opens the dataset stored under "unknown", which OnIdentityChanged
        // may later move to the real id.
        this.dataset = OpenOrCreateDataset(this.IdentityId);
        // Each new dataset object replaces this.dataset and gets the same flag and event handlers,
        // including the one reopened after an identity change.
        this.dataset.CompareStringsOnConflict = false;
        // Setup event handlers
        this.dataset.OnSyncSuccess += OnSyncSuccess;
        this.dataset.OnSyncFailure += OnSyncFailure;
        this.dataset.OnDatasetMerged += OnDatasetMerged;
        this.dataset.OnDatasetDeleted += OnDatasetDeleted;
        this.dataset.OnRemoteRecordsReceived += OnRemoteRecordsReceived;

        DatasetOpened.Invoke(this.IdentityId);
    }

    /// <summary>
    /// Starts one sync: checks the request, stores context and callbacks, adjusts logins, then
    /// fetches the identity id; every path after the fetch ends in RaiseSyncFinishedCallback.
    /// </summary>
    public void Synchronize(SyncRequestInfo syncRequestInfo, SwitchingIdentityCallback switchingIdentityCallback, IdentityIdReceivedCallback identityIdReceivedCallback, RemoteRecordsReceivedCallback remoteRecordsReceivedCallback, ConflictCallback conflictCallback, SyncFinishedCallback syncFinishedCallback)
    {
        UnityEngine.Debug.LogFormat("AWSCognito.Synchronize providers: GC: {0}, FB: {1}, GG: {2}", syncRequestInfo.GameCenterPlayerId, syncRequestInfo.FacebookUserId, syncRequestInfo.GooglePlayerId);

        // At least one provider id is required; a request with all three empty throws before any
        // state is touched.
        if (string.IsNullOrEmpty(syncRequestInfo.GameCenterPlayerId) && string.IsNullOrEmpty(syncRequestInfo.FacebookUserId) && string.IsNullOrEmpty(syncRequestInfo.GooglePlayerId))
        {
            throw new InvalidOperationException("missing any user id");
        }

        // Only one sync may run at a time; a call during a sync throws without changing the stored
        // callbacks.
        if (IsSyncInProgress)
        {
            throw new InvalidOperationException("AWSCognito.Synchronize, IsSyncInProgress is true");
        }

        // The context must exist before CheckLogins and UpdateLogins, because UpdateLogins reads
        // the request from it.
        this.context = new Context(syncRequestInfo);
        this.switchingIdentityCallback = switchingIdentityCallback;
        this.identityIdReceivedCallback = identityIdReceivedCallback;
        this.remoteRecordsReceivedCallback = remoteRecordsReceivedCallback;
        this.conflictCallback = conflictCallback;
        this.syncFinishedCallback = syncFinishedCallback;

        bool needUpdateLogins, needLockScreen;
        CheckLogins(syncRequestInfo, out needUpdateLogins, out needLockScreen);
        if (needLockScreen)
        {
            // The switching callback runs before logins change, so the caller can block the game
            // before the identity is fetched.
            switchingIdentityCallback();
        }
        if (needUpdateLogins)
        {
            UpdateLogins();
        }

        var sw = Stopwatch.StartNew();
        // An empty identity id in the result fails the sync even when no exception was reported;
        // an exception with a non-empty id is only logged.
        this.credentials.GetIdentityIdAsync(
            result =>
            {
                sw.Stop();
                UnityEngine.Debug.Log($"AWSCognito.Synchronize, GetIdentityIdAsync done in {sw.ElapsedMilliseconds} ms, id: <{result.Response}>");
                if (result.Exception != null)
                {
                    UnityEngine.Debug.LogError(result.Exception);
                }
                if (!string.IsNullOrEmpty(result.Response))
                {
                    OnIdentityIdReceived();
                }
                else
                {
                    RaiseSyncFinishedCallback(SyncResult.Failed, null);
                }
            }, null);
    }

    /// <summary>
    /// Compares the request with the last synced ids. For example, off Android with Game Center "A"
    /// synced before and a request of "A" plus a new Facebook user, fbIdChanged rebuilds logins and
    /// Facebook going from empty to set shows the lock screen.
    /// </summary>
    private void CheckLogins(SyncRequestInfo syncRequestInfo, out bool needUpdateLogins, out bool needLockScreen)
    {
        var storedLogins = this.credentials.CloneLogins;
        bool oldGCEmpty = string.IsNullOrEmpty(this.syncedGameCenterPlayerId);
        bool newGCEmpty = string.IsNullOrEmpty(syncRequestInfo.GameCenterPlayerId);
        bool gcIdChanged = !string.Equals(this.syncedGameCenterPlayerId, syncRequestInfo.GameCenterPlayerId, StringComparison.Ordinal);

        bool oldFBEmpty = string.IsNullOrEmpty(this.syncedFacebookUserId);
        bool newFBEmpty = string.IsNullOrEmpty(syncRequestInfo.FacebookUserId);
        bool fbIdChanged = !string.Equals(this.syncedFacebookUserId, syncRequestInfo.FacebookUserId, StringComparison.Ordinal);
        // A token change counts only when a Facebook token is already stored and the request
        // carries a non-empty one; otherwise it is false.
        bool fbTokenChanged = storedLogins.ContainsKey("graph.facebook.com") && !string.IsNullOrEmpty(syncRequestInfo.FacebookAccessToken) ? !string.Equals(storedLogins["graph.facebook.com"], syncRequestInfo.FacebookAccessToken, StringComparison.Ordinal) : false;

        bool oldGGEmpty = string.IsNullOrEmpty(this.syncedGooglePlayerId);
        bool newGGEmpty = string.IsNullOrEmpty(syncRequestInfo.GooglePlayerId);
        bool ggIdChanged = !string.Equals(this.syncedGooglePlayerId, syncRequestInfo.GooglePlayerId, StringComparison.Ordinal);
        bool ggTokenChanged = storedLogins.ContainsKey(GooglePlayProviderName) && !string.IsNullOrEmpty(syncRequestInfo.GoogleIdToken) ? !string.Equals(storedLogins[GooglePlayProviderName], syncRequestInfo.GoogleIdToken, StringComparison.Ordinal) : false;

        // With no provider id ever synced, both flags are forced true regardless of the request.
        bool isFirstSync = string.IsNullOrEmpty(this.syncedGameCenterPlayerId) && string.IsNullOrEmpty(this.syncedFacebookUserId) && string.IsNullOrEmpty(this.syncedGooglePlayerId);

        if (isFirstSync)
        {
            UnityEngine.Debug.Log("AWSCognito.Synchronize, first sync");
            needUpdateLogins = true;
            needLockScreen = true;
            return;
        }

        if (!Utils.Platform.IsAndroid)
        {
            // Off Android a changed id or Facebook token rebuilds logins; the screen is shown when
            // a provider appears or disappears, or when a provider's id changes while both old and
            // new ids are set.
            needUpdateLogins = gcIdChanged || fbIdChanged || fbTokenChanged;
            needLockScreen = (oldGCEmpty != newGCEmpty) || (oldFBEmpty != newFBEmpty) || (gcIdChanged && !oldGCEmpty && !newGCEmpty) || (fbIdChanged && !oldFBEmpty && !newFBEmpty);
            UnityEngine.Debug.LogFormat("AWSCognito.CheckLogins gc_empty {0}>{1} idChg:{2}. fbEmpty {3}>{4} idChg:{5} tkChg:{6}. updateLogins:{7} lockScreen:{8}",
                        oldGCEmpty, newGCEmpty, gcIdChanged, oldFBEmpty, newFBEmpty, fbIdChanged, fbTokenChanged, needUpdateLogins, needLockScreen);
        }
        else
        {
            // On Android a changed Google id or token rebuilds logins, but the lock screen is
            // shown only when the id changed with one side empty, not between two different
            // non-empty ids.
            needUpdateLogins = ggIdChanged || ggTokenChanged;
            needLockScreen = ggIdChanged && oldGGEmpty != newGGEmpty;
            UnityEngine.Debug.LogFormat("AWSCognito.CheckLogins gg_empty {0}>{1} idChg:{2} tkChg:{3}. updateLogins:{4} lockScreen:{5}",
                        oldGGEmpty, newGGEmpty, ggIdChanged, ggTokenChanged, needUpdateLogins, needLockScreen);
        }
    }

    private void UpdateLogins()
    {
        UnityEngine.Debug.Log($"AWSCognito.UpdateLogins");
        // Logins are cleared and rebuilt from the request, so a provider missing from the request
        // loses its login.
        this.credentials.Clear();

        var syncRequestInfo = this.context.SyncRequestInfo;
        // On Android only the Google token is added; elsewhere the Game Center id is set on the
        // developer credentials and the Facebook token is added only when present.
        if (Utils.Platform.IsAndroid)
        {
            if (!string.IsNullOrEmpty(syncRequestInfo.GoogleIdToken))
            {
                this.credentials.AddLogin(GooglePlayProviderName, syncRequestInfo.GoogleIdToken);
            }
        }
        else
        {
            ((credentials as Amazon.CognitoIdentity.DeveloperAuthenticatedCredentials)).GameCenterPlayerId = syncRequestInfo.GameCenterPlayerId;
            if (!string.IsNullOrEmpty(syncRequestInfo.FacebookAccessToken))
            {
                this.credentials.AddLogin("graph.facebook.com", syncRequestInfo.FacebookAccessToken);
            }
        }
    }

    private void OnIdentityIdReceived()
    {
        // Resetting DidRetry after a fresh identity allows one retry in OnSyncFailure for this
        // sync attempt.
        this.identityIdReceivedCallback();
        context.DidRetry = false;
        DoSynchronizeDataset();
    }

    /// <summary>
    /// Updates only changed records.
    /// </summary>
    private void SetDatasetValues(IDictionary<string, string> values)
    {
        // Writes only the differences: with active {a:1, b:2} and values {b:3, c:4}, key a is
        // removed, b is put as 3 and c is put as 4; an unchanged value is not rewritten.
        IDictionary<string, string> activeRecords = this.dataset.ActiveRecords;

        var removeKeys = activeRecords.Keys.Except(values.Keys);
        var intersectKeys = values.Keys.Intersect(activeRecords.Keys);
        var newKeys = values.Keys.Except(activeRecords.Keys);

        foreach (var key in removeKeys)
        {
            UnityEngine.Debug.Log($"AWSCognito.SetDatasetValues, removing {key}:{activeRecords[key]}");
            this.dataset.Remove(key);
        }
        foreach (var key in intersectKeys)
        {
            string oldValue = activeRecords[key];
            string newValue = values[key];
            // Values are compared by ordinal comparison, so a difference only in case still counts
            // as a change and is put.
            if (!oldValue.Equals(newValue, StringComparison.Ordinal))
            {
                UnityEngine.Debug.Log($"AWSCognito.SetDatasetValues, changing {key}:{oldValue} -> {newValue}");
                this.dataset.Put(key, newValue);
            }
        }
        foreach (var key in newKeys)
        {
            UnityEngine.Debug.Log($"AWSCognito.SetDatasetValues, putting {key}:{values[key]}");
            this.dataset.Put(key, values[key]);
        }
    }

    private void DoSynchronizeDataset()
    {
        UnityEngine.Debug.Log("AWSCognito, DoSynchronizeDataset");
        // The delayed prompt wins when it is set; otherwise OnSyncConflict handles conflicts.
        if (this.promptUserToResolveConflictCallback != null)
        {
            this.dataset.SetDelayedSyncConflictCallback(this.OnPromptUserToResolveConflictCallback);
        }
        else
        {
            // Removing before adding keeps a single subscription when the dataset is synced again
            // by the retry in OnSyncFailure.
            this.dataset.OnSyncConflict -= OnSyncConflict;
            this.dataset.OnSyncConflict += OnSyncConflict;
        }
        this.dataset.SynchronizeAsync();
    }
    /// <summary>
    /// Builds the final result from the synced dataset that raised the event and reports it through
    /// RaiseSyncFinishedCallback.
    /// </summary>
    private void OnSyncSuccess(object sender, Amazon.CognitoSync.SyncManager.MySyncSuccessEventArgs e)
    {
        var mydataset = (Amazon.CognitoSync.SyncManager.MyDataset)sender;

        IDictionary<string, string> dict = mydataset.ActiveRecords;
        UnityEngine.Debug.Log("AWSCognito.OnSyncSuccess " + string.Join(" ", dict.Select(p => p.ToString()).ToArray()));

        // Example: no conflicts, no identity switch and zero updated records give
        // SuccessNoReloadNeeded; one updated record alone gives SuccessWithReloadNeeded.
        bool reloadNeeded = (context.HasConflicts && context.ConflictsChangedLocalData) || context.IsSwitchingIdentity || e.UpdatedRecords.Count > 0;
        SyncResult state = reloadNeeded ? SyncResult.SuccessWithReloadNeeded : SyncResult.SuccessNoReloadNeeded;
        JObject newAccSyncData = this.CollectNewSyncAccData(mydataset);
        RaiseSyncFinishedCallback(state, newAccSyncData);
    }

    private JObject CollectNewSyncAccData(Amazon.CognitoSync.SyncManager.MyDataset dataset)
    {
        // Reads the "json" record; a missing or empty value yields an empty object rather than
        // null.
        string encrypted = dataset.Get("json");
        if (string.IsNullOrEmpty(encrypted))
        {
            return new JObject();
        }

        string data;
        // Outside production, a value whose first character is '{' is taken as plain JSON; any
        // other value is decrypted with the fixed key first.
        if (!Game.IsProduction && encrypted[0] == '{')
        {
            data = encrypted;
        }
        else
        {
            data = Crypt.CryptUtils.DecryptString(encrypted, 2959142365);
        }

        JObject accs = JObject.Parse(data);
        JObject res = new JObject();
        // Only top-level keys ending in "_acc" are copied into the result; other keys are dropped.
        foreach (var pair in accs)
        {
            if (pair.Key.EndsWith("_acc"))
            {
                res.Add(pair.Key, pair.Value);
            }
        }
        return res;
    }

    /// <summary>
    /// Calls the action on the main thread if the call is made from other thread.
    /// </summary>
    private void ExecuteOnMainThread(Action action)
    {
        // Runs the action inline on the main thread; from any other thread it is queued to run
        // later on the main thread.
        if (Amazon.UnityInitializer.IsMainThread())
        {
            action();
        }
        else
        {
            Amazon.Runtime.Internal.UnityRequestQueue.Instance.ExecuteOnMainThread(action);
        }
    }

    /// <summary>
    /// Event handler when a synchronize failed.
    /// </summary>
    private void OnSyncFailure(object sender, Amazon.CognitoSync.SyncManager.MySyncFailureEventArgs e)
    {
        // Failure handling touches the context and may resync, so it is allowed only on the main
        // thread and throws elsewhere.
        if (!Amazon.UnityInitializer.IsMainThread())
        {
            throw new InvalidOperationException("OnSyncFailure must be called from the main thread");
        }

        Amazon.CognitoSync.SyncManager.MyDataset ds = sender as Amazon.CognitoSync.SyncManager.MyDataset;
        if (ds.Metadata != null)
        {
            UnityEngine.Debug.LogError("Sync failed for dataset : " + ds.Metadata.DatasetName + " " + e.Exception);
        }
        else
        {
            UnityEngine.Debug.LogError("Sync failed." + e.Exception);
        }

        // A ResourceNotFoundException from the service is retried once: logins are rebuilt from
        // the request and the dataset syncs again without finishing the sync.
        if (!context.DidRetry && e.Exception is Amazon.Runtime.AmazonServiceException)
        {
            var awsException = (Amazon.Runtime.AmazonServiceException)e.Exception;
            if ("ResourceNotFoundException".Equals(awsException.ErrorCode, StringComparison.Ordinal))
            {
                UnityEngine.Debug.Log("OnSyncFailure, clearing credentials and retrying");

                UpdateLogins();
                context.DidRetry = true;
                DoSynchronizeDataset();
                return;
            }
        }

        // Any other error, or a second not-found error, ends the sync as Failed with no account
        // data.
        RaiseSyncFinishedCallback(SyncResult.Failed, null);
    }

    private void RaiseSyncFinishedCallback(SyncResult result, JObject newAccSyncData)
    {
        // The identity id is read now, after any identity change during the sync, while provider
        // ids come from the request.
        var syncResult = new SyncResultObject(result, this.IdentityId, context.SyncRequestInfo.GameCenterPlayerId, context.SyncRequestInfo.FacebookUserId, context.SyncRequestInfo.GooglePlayerId);
        if (result != SyncResult.Failed)
        {
            // Only a successful sync updates the synced ids, so after a failure the next request
            // is again compared with the older ids.
            syncedGameCenterPlayerId = context.SyncRequestInfo.GameCenterPlayerId;
            syncedFacebookUserId = context.SyncRequestInfo.FacebookUserId;
            syncedGooglePlayerId = context.SyncRequestInfo.GooglePlayerId;
        }

        // The context is cleared before the callback, so the callback may start a new Synchronize
        // without hitting the in-progress check.
        context = null;
        this.syncFinishedCallback(syncResult, newAccSyncData);
    }

    /// <summary>
    /// Takes effect at the next DoSynchronizeDataset, so it has to be set before Synchronize to
    /// change that sync's conflict path.
    /// </summary>
    public void EnableConflictResolutionByUser(OnDelayedSyncConflictCallback promptUserToResolveConflictCallback)
    {
        this.promptUserToResolveConflictCallback = promptUserToResolveConflictCallback;
    }

    /// <summary>
    /// Adapts the dataset's one-argument continuation to the caller's two-argument one, recording
    /// the conflict and whether local data changed.
    /// </summary>
    private void OnPromptUserToResolveConflictCallback(
        Amazon.CognitoSync.SyncManager.MyDataset dataset,
        List<Amazon.CognitoSync.SyncManager.SyncConflict> conflicts,
        Action<bool> onConflictResolved)
    {
        context.HasConflicts = true;
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
        this.promptUserToResolveConflictCallback(
            dataset,
            conflicts,
            (bool continueSync, bool localDataChanged) =>
            {
                // localDataChanged counts only when the user chose to continue, so cancelling
                // never triggers a reload.
                context.ConflictsChangedLocalData = continueSync && localDataChanged;
                onConflictResolved(continueSync);
            });
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
    }

    /// <summary>
    /// Marks the sync as having conflicts and hands them to the caller's conflict callback, then
    /// returns true to the dataset.
    /// </summary>
    private bool OnSyncConflict(Amazon.CognitoSync.SyncManager.MyDataset dataset, List<Amazon.CognitoSync.SyncManager.SyncConflict> conflicts)
    {
        UnityEngine.Debug.LogWarning("Sync conflict " + (dataset.Metadata != null ? dataset.Metadata.DatasetName : string.Empty));
        context.HasConflicts = true;

        conflictCallback(dataset, conflicts);
        return true;
    }

    /// <summary>
    /// For each merged dataset with this class's name, syncs a dataset object for the current
    /// identity id, deletes it on success, syncs again and then resyncs the local dataset.
    /// </summary>
    private bool OnDatasetMerged(Amazon.CognitoSync.SyncManager.MyDataset localDataset, List<string> mergedDatasetNames)
    {
        UnityEngine.Debug.LogWarning("OnDatasetMerged");
        foreach (var mergedName in mergedDatasetNames)
        {
            if (!DatasetName.Equals(mergedName, StringComparison.Ordinal))
            {
                UnityEngine.Debug.LogWarning("OnDatasetMerged, skipping dataset " + mergedName);
                continue;
            }

            var mergedDataset = OpenOrCreateDataset(this.IdentityId);
            mergedDataset.CompareStringsOnConflict = false;

            EventHandler<Amazon.CognitoSync.SyncManager.MySyncSuccessEventArgs> rerun = null;
            // The handler removes itself and subscribes a different one, so the delete step runs
            // once and the second success only restarts the local sync.
            rerun = (object sender, Amazon.CognitoSync.SyncManager.MySyncSuccessEventArgs e) =>
            {
                mergedDataset.Delete();
                mergedDataset.OnSyncSuccess -= rerun;
                mergedDataset.OnSyncSuccess += (object s2, Amazon.CognitoSync.SyncManager.MySyncSuccessEventArgs e2) =>
                {
                    localDataset.SynchronizeAsync();
                };
                mergedDataset.SynchronizeAsync();
            };
            mergedDataset.OnSyncSuccess += rerun;
            mergedDataset.SynchronizeAsync();
        }

        return false; //Abort the current local sync process as the dataset we are working on is deleted as redirect to merged one
    }

    private bool OnDatasetDeleted(Amazon.CognitoSync.SyncManager.MyDataset dataset)
    {
        UnityEngine.Debug.Log(dataset.Metadata.DatasetName + " Dataset has been deleted");
        return true;
    }

    /// <summary>
    /// Forwards the remote records to the caller's callback and returns its answer unchanged.
    /// </summary>
    private bool OnRemoteRecordsReceived(List<Amazon.CognitoSync.SyncManager.Record> remoteRecords)
    {
        UnityEngine.Debug.Log("AWSCognito.OnRemoteRecordsReceived remoteRecords.Count=" + remoteRecords.Count);
        bool r = this.remoteRecordsReceivedCallback(remoteRecords);
        // true: Cognito library will continue to apply the remote changes to the dataset; false: no changes applied to the dataset
        return r;
    }

    /// <summary>
    /// Wipes all data.
    /// </summary>
    public void Wipe()
    {
        UnityEngine.Debug.Log("AWSCognito.Wipe");
        // Local must already exist here, since it is created only by opening a dataset; afterwards
        // the credentials are cleared too.
        this.Local.WipeData();
        this.credentials.Clear();
        this.logger.InfoFormat("All datasets and records have been wiped");
    }

    private Amazon.CognitoSync.SyncManager.MyDataset OpenOrCreateDataset(string identityId)
    {
        // An empty identity id becomes "unknown", which matches what GetIdentityId reports when no
        // id is cached.
        if (string.IsNullOrEmpty(identityId))
        {
            identityId = "unknown";
        }

        Amazon.CognitoSync.SyncManager.Internal.DatasetUtils.ValidateDatasetName(DatasetName);
        UnityEngine.Debug.Log("AWSCognito.OpenOrCreateDataset IdentityId " + identityId);
        // GetLocal creates Local when needed before the dataset row is made, and the new dataset
        // object then uses that same Local.
        GetLocal().CreateDataset(identityId, DatasetName);
        return new Amazon.CognitoSync.SyncManager.MyDataset(DatasetName, identityId, Local, remote);
    }

    public List<Amazon.CognitoSync.SyncManager.DatasetMetadata> ListDatasets(string identityId)
    {
        return this.Local.GetDatasetMetadata(identityId);
    }

    /// <summary>
    /// An identity counts as existing when local storage holds any dataset metadata for it.
    /// </summary>
    private bool IsIdentityIdExists(string identityId)
    {
        return ListDatasets(identityId).Count > 0;
    }

    /// <summary>
    /// Called when system time is found to be different from expected.
    /// Account for clock error by adjusting signature timestamps.
    /// </summary>
    private void NTP_DateChanged(DateTime newDate)
    {
        // The correction is the difference from local UTC time: a newDate five seconds ahead of
        // DateTime.UtcNow gives a correction of plus five seconds.
        Amazon.AWSConfigs.ManualClockCorrection = newDate - DateTime.UtcNow;
    }

    /// <summary>
    /// Event handler that is raised when Cognito is retrieving another identity.
    /// Called on the UnityMainThreadDispatcher thread.
    /// </summary>
    private void OnIdentityChanging(object sender, Amazon.CognitoIdentity.MyCognitoAWSCredentials.IdentityChangingArgs args)
    {
        var oldIdentity = args.OldIdentityId;
        var newIdentity = args.NewIdentityId;
        UnityEngine.Debug.Log($"AWSCognito.OnIdentityChanging from {oldIdentity} to {newIdentity} {Environment.StackTrace}");

        // An empty new identity is ignored and nothing waits on the main thread.
        if (String.IsNullOrEmpty(newIdentity))
        {
            return;
        }

        // The raising thread waits on this event until the main thread work ends; when already on
        // the main thread the action runs inline and sets it before WaitOne, so the wait returns
        // at once.
        var autoReset = new System.Threading.AutoResetEvent(false);
        ExecuteOnMainThread(
            () =>
            {
                try
                {
                    // Outside a sync only a warning is logged; the finally block still releases
                    // the waiting thread.
                    if (!IsSyncInProgress)
                    {
                        UnityEngine.Debug.LogWarning("AWSCognito.OnIdentityChanging, not syncing");
                        return;
                    }

                    // If we had identity ID recently, follow the Amazon way to show a blocking panel.
                    bool willSwitch = !String.IsNullOrEmpty(this.IdentityId) && !this.IdentityId.Equals(newIdentity, StringComparison.Ordinal);
                    // Amazon way also doesn't handle when new identityId has data, but we've done a sync with "unknown".
                    // This happened probably because we did an anonymous sign in.
                    // Amazon will switch after "unknown" get real id. We must switch even earlier to give it data.
                    if (!willSwitch)
                    {
                        // Example: IdentityId empty, a dataset stored under the unknown id and one
                        // already stored under the new id means the switch is shown now rather
                        // than after the unknown data is used.
                        willSwitch = String.IsNullOrEmpty(this.IdentityId) && IsIdentityIdExists(Amazon.CognitoSync.SyncManager.Internal.DatasetUtils.UNKNOWN_IDENTITY_ID) && IsIdentityIdExists(newIdentity);
                    }

                    UnityEngine.Debug.Log($"AWSCognito.OnIdentityChanging, IdentityId {this.IdentityId}, unknown exists {IsIdentityIdExists(Amazon.CognitoSync.SyncManager.Internal.DatasetUtils.UNKNOWN_IDENTITY_ID)}, new exists {IsIdentityIdExists(newIdentity)}, isSwitching {willSwitch}");

                    // The switch marks the sync for a reload and calls the switching callback on
                    // the main thread.
                    if (willSwitch)
                    {
                        context.IsSwitchingIdentity = true;
                        switchingIdentityCallback();
                    }
                }
                finally
                {
                    // Setting in finally releases the waiting thread even if the work above
                    // throws.
                    autoReset.Set();
                }
            });

        autoReset.WaitOne();
        autoReset.Dispose();
    }

    /// <summary>
    /// Event handler that is raised when Cognito has retrieved another identity.
    /// Called on the UnityMainThreadDispatcher thread.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void OnIdentityChanged(object sender, Amazon.CognitoIdentity.MyCognitoAWSCredentials.IdentityChangedArgs args)
    {
        var oldIdentity = args.OldIdentityId;
        var newIdentity = args.NewIdentityId;
        UnityEngine.Debug.Log($"AWSCognito.OnIdentityChanged from {oldIdentity} to {newIdentity} {Environment.StackTrace}");

        if (String.IsNullOrEmpty(newIdentity))
        {
            return;
        }

        var autoReset = new System.Threading.AutoResetEvent(false);
        ExecuteOnMainThread(
            () =>
            {
                try
                {
                    // IdentityId is updated even when no sync is running, so later opens use the
                    // new id.
                    IdentityId = newIdentity;

                    if (!IsSyncInProgress)
                    {
                        UnityEngine.Debug.LogWarning("AWSCognito.OnIdentityChanged, not syncing");
                        return;
                    }

                    // If identityId could be empty, it could also be "unknown". Because Cognito will always do another sync for the proper id.
                    // Nothing special to do, if we have a dataset for identityId.
                    if (String.IsNullOrEmpty(oldIdentity) && IsIdentityIdExists(Amazon.CognitoSync.SyncManager.Internal.DatasetUtils.UNKNOWN_IDENTITY_ID))
                    {
                        // When the unknown dataset exists and the new id has no data, the unknown
                        // data is moved to the new id; when the new id already has data, the
                        // unknown data is left unused.
                        if (!IsIdentityIdExists(newIdentity))
                        {
                            UnityEngine.Debug.Log("AWSCognito.OnIdentityChanged, changing identity ID from 'unknown' to " + newIdentity);
                            this.Local.ChangeIdentityId(Amazon.CognitoSync.SyncManager.Internal.DatasetUtils.UNKNOWN_IDENTITY_ID, newIdentity);
                            // After moving, the unknown id must have no datasets and the new id
                            // must have some; either check failing throws, and finally still
                            // releases the waiting thread.
                            if (IsIdentityIdExists(Amazon.CognitoSync.SyncManager.Internal.DatasetUtils.UNKNOWN_IDENTITY_ID))
                            {
                                throw new InvalidOperationException("AWSCognito.OnIdentityChanged, failed to change 'unknown' identity");
                            }
                            if (!IsIdentityIdExists(newIdentity))
                            {
                                throw new InvalidOperationException("AWSCognito.OnIdentityChanged, failed to change to identity " + newIdentity);
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.Log("AWSCognito.OnIdentityChanged, discarding 'unknown' identity, changing to " + newIdentity);
                        }
                    }

                    // The dataset is reopened for the new identity on every path that reaches
                    // here, with fresh event handlers.
                    OpenDataset();
                }
                finally
                {
                    autoReset.Set();
                }
            });

        // The raising thread blocks until the main thread finishes the work above, then releases
        // the event.
        autoReset.WaitOne();
        autoReset.Dispose();
    }
}
