/*
 * Collects gameplay and app events and sends each one to up to three sinks: Facebook app events,
 * an AWS Kinesis Firehose stream as a JSON record, and AppsFlyer rich events. Public Log methods
 * build a parameter dictionary per event and mostly funnel through LogEvent, which adds the shared
 * globals from GetGlobalParameters. Session state (play time, session start and pause dates,
 * launch and session counts) is persisted through ISaveable, and a new session starts when the
 * NTP-based clock shows at least 30 seconds since the last pause. Init must run once, after the
 * store service exists; it subscribes to game, save, config and privacy events and creates the
 * Firehose client. Events logged while the privacy choice is still Undefined are queued and
 * replayed once privacy is accepted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Amazon;
using AppsFlyerSDK;
using static AWSCognito;
using Billing;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OneSignalPush.MiniJSON;
using Plugins;
using SaveGame;
using UnityEngine;
using Utils;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Platform = Utils.Platform;
using Object = UnityEngine.Object;
using Time = UnityEngine.Time;


/// <summary>
/// Held as an eagerly created singleton; as an ISaveable it writes session data to local save data
/// and the session count to server save data.
/// </summary>
public class Analytics : ISaveable
{
    /// <summary>
    /// Last pause moment on the NTP-based clock; CheckNewSession measures the gap from here, and
    /// OnSave stores the current NTP date in its place, so after a reload the gap is counted from
    /// save time.
    /// </summary>
    private DateTime sessionPauseDate = DateTime.MinValue;
    /// <summary>
    /// Start of the current session; session_time and the session_end duration are both measured
    /// from it.
    /// </summary>
    private DateTime sessionStartDate = DateTime.MinValue;
    /// <summary>
    /// Accumulated unpaused, unscaled game time; reported in the globals as whole minutes.
    /// </summary>
    private TimeSpan playTime;
    /// <summary>
    /// Set from the result of the server-side session count load and read after all saves load, to
    /// choose between a session check and an install event.
    /// </summary>
    private bool saveExists;
    /// <summary>
    /// Calls made while the privacy state was Undefined, run in order by OnPrivacyAccepted.
    /// </summary>
    private List<Action> actionsAfterPrivacyAccepted = new List<Action>();
    /// <summary>
    /// Set when the launch source matched before the save was loaded; cleared and acted on once in
    /// OnSaveGameLoadedMultiple.
    /// </summary>
    private bool needLogOnSaveLoadSourceAppDA;
    /// <summary>
    /// OnSave writes this plus one without changing the field, so if 4 was loaded, every save
    /// during this run writes 5.
    /// </summary>
    private int launchCount;

    /// <summary>
    /// Created at the end of Init only when analytics is enabled; the handlers that use it are
    /// subscribed in that same path.
    /// </summary>
    private AWSKinesisFirehose kinesisFirehose;
    private IOSMyAppController iosMyAppController;
    private IOSBackgroundTasks iosBackgroundTasks;
    /// <summary>
    /// Identifier of the iOS background task begun for Firehose; only one is tracked, so a second
    /// Begin overwrites it.
    /// </summary>
    private uint firehoseBackgroundTaskId;
    /// <summary>
    /// Expiry callback supplied by Firehose; invoked at most once, then cleared.
    /// </summary>
    private AWSKinesisFirehose.OnBackgroundTaskExpiring onFirehoseBackgroundTaskExpiring;

    /// <summary>
    /// Last sync result that was logged; an equal result passed next is dropped as a duplicate.
    /// </summary>
    private AWSCognito.SyncResultObject lastProgressSyncResult;
    /// <summary>
    /// Minimum gap between a pause and a later check for that check to close the session and start
    /// a new one.
    /// </summary>
    private static readonly TimeSpan SessionEndDelay = TimeSpan.FromSeconds(30);

    #region Properties

    /// <summary>
    /// Checked by Init and every logging path: true on WSA, when the local save opts out of
    /// analytics, or when the game is flagged as modified.
    /// </summary>
    private bool IsAnalyticsDisabled
    {
        get { return Platform.IsWSA || Settings.Instance.LocalSave.IsAnalyticsDisabled || Game.IsModified; }
    }

    private static Analytics instance = new Analytics();

    public static Analytics Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Created by BeginEventLevelAchieved, filled through AddUnit during the mission, then read and
    /// cleared by EndEventLevelAchieved.
    /// </summary>
    public MissionStats CurrentMissionStats { get; set; }
    /// <summary>
    /// Loaded from server save data with a default of 1 and raised by one each time CheckNewSession
    /// starts a new session.
    /// </summary>
    public int SessionCount { get; private set; }

    #endregion

    #region Public

    /// <summary>
    /// Wires every subscription and creates the Firehose client; events logged before this return
    /// early or fail, because the client is null.
    /// </summary>
    public void Init()
    {
        // Runs before the disabled check, so a missing store throws even when analytics is off.
        if (StoreService.Instance.Store == null)
        {
            throw new InvalidOperationException("StoreService.Instance.Store is null");
        }

        // When disabled, nothing is subscribed and no Firehose client exists, so later session and
        // pause handlers never run.
        if (IsAnalyticsDisabled)
        {
            return;
        }

        AppsFlyerManager.Instance.Init();

        // Pause and resume handlers are attached only after the config and date loader reports
        // loaded; see OnConfigLoaded.
        ConfigAndDateLoader.Instance.Loaded += OnConfigLoaded;
        SaveGameService.Instance.LoadedMultiple += OnSaveGameLoadedMultiple;

        iosMyAppController = Game.Instance.IOSMyAppController;
        iosMyAppController.ApplicationDidEnterBackground += OnIosApplicationDidEnterBackground;

        // Only when the platform constant exists does the code query the Android activity's
        // GetCrossPromoSource through JNI; the using blocks release the Java references.
        if (PlatformConstants.HaveValue(PlatformConstants.Keys.SourceAppDA))
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    if (PlatformConstants.SourceAppDA.Equals(currentActivity.Call<string>("GetCrossPromoSource")))
                    {
                        OnApplicationOpenFromDA();
                    }
                }
            }
        }

        Game.Instance.ApplicationQuitting += OnApplicationQuitting;
        ConfigAndDateLoader.Instance.NTPDateResumed += OnNTPDateResumed;
        Game.Instance.Updated += OnGameUpdated;

        // Drains the queue of events deferred while the privacy state was Undefined.
        PrivacyManager.Instance.Accepted += OnPrivacyAccepted;

        iosBackgroundTasks = Game.Instance.IOSBackgroundTasks;

        // Stream chosen by platform and by whether the build targets the store: Android uses
        // DAZW_Android or DAZW_Android_Test, and other platforms use DAQ or DAQTEST.
        string streamName;
        if (Platform.IsAndroid)
        {
            streamName = Game.IsAppStore ? "DAZW_Android" : "DAZW_Android_Test";
        }
        else
        {
            streamName = Game.IsAppStore ? "DAQ" : "DAQTEST";
        }

        // Production builds log Warning and above; other builds log Debug in the editor and Info
        // on devices.
        AWSKinesisFirehose.LogLevel firehoseLogLevel;
        if (Game.IsProduction)
        {
            firehoseLogLevel = AWSKinesisFirehose.LogLevel.Warning;
        }
        else
        {
            firehoseLogLevel = Application.isEditor ? AWSKinesisFirehose.LogLevel.Debug : AWSKinesisFirehose.LogLevel.Info;
        }

        // Each platform gets its own credential pair; both clients use the US East 1 region and
        // route their logs through IOSLogger.Log.
        if (Platform.IsAndroid)
        {
            kinesisFirehose = new AWSKinesisFirehose(
                "YOUR_ANDROID_AWS_ACCESS_KEY_ID",
                "YOUR_ANDROID_AWS_SECRET_ACCESS_KEY",
                streamName,
                RegionEndpoint.USEast1,
                firehoseLogLevel,
                IOSLogger.Log
            );
        }
        else
        {
            kinesisFirehose = new AWSKinesisFirehose(
                "YOUR_IOS_AWS_ACCESS_KEY_ID",
                "YOUR_IOS_AWS_SECRET_ACCESS_KEY",
                streamName,
                RegionEndpoint.USEast1,
                firehoseLogLevel,
                IOSLogger.Log
            );
        }
    }

    /// <summary>
    /// The session count goes to server data so it follows the account, while timing values stay
    /// local to the device.
    /// </summary>
    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverLocal.SaveItem("Analytics.gameplayTime", playTime);
        saverLocal.SaveItem("Analytics.sessionStartDate", sessionStartDate);
        // Saves the current NTP date rather than sessionPauseDate, so the time between this save
        // and the next launch counts as a pause.
        saverLocal.SaveItem("Analytics.sessionPauseDate", ConfigAndDateLoader.Instance.NTPBasedDateNotPausable);
        saverLocal.SaveItem("Analytics.launchCount", launchCount + 1);
        saverServer.SaveItem("Analytics.sessionCount", SessionCount);
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
    }

    /// <summary>
    /// Missing local dates default to the current NTP date, which makes the first CheckNewSession
    /// see a zero gap.
    /// </summary>
    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        var ntpDate = ConfigAndDateLoader.Instance.NTPBasedDateNotPausable;
        playTime = loaderLocal.LoadItem("Analytics.gameplayTime", TimeSpan.Zero);
        sessionStartDate = loaderLocal.LoadItem("Analytics.sessionStartDate", ntpDate);
        sessionPauseDate = loaderLocal.LoadItem("Analytics.sessionPauseDate", ntpDate);
        launchCount = loaderLocal.LoadItem("Analytics.launchCount", 0);

        int res;
        // LoadItem reports through its return value whether the key was present; when absent,
        // SessionCount falls back to 1 and an install is logged after load.
        saveExists = loaderServer.LoadItem("Analytics.sessionCount", out res, 1);
        SessionCount = res;
    }

    /// <summary>
    /// Until this runs, pauses do not update sessionPauseDate and resumes do not reach Firehose.
    /// </summary>
    private void OnConfigLoaded()
    {
        Game.Instance.ApplicationPaused += OnApplicationPaused;
        Game.Instance.ApplicationResumed += OnApplicationResumed;
    }

    /// <summary>
    /// Runs after all saves load: a returning player gets a session check, and a player without a
    /// server entry gets the install event.
    /// </summary>
    private void OnSaveGameLoadedMultiple()
    {
        if (saveExists)
        {
            CheckNewSession();
        }
        else
        {
            LogInstall();
        }

        // Emits the launch-source event that Init detected before the save was ready.
        if (needLogOnSaveLoadSourceAppDA)
        {
            needLogOnSaveLoadSourceAppDA = false;
            LogEventSourceAppDA();
        }
    }

    /// <summary>
    /// Recorded on the NTP clock so that CheckNewSession can compare it against the NTP time at the
    /// next resume.
    /// </summary>
    private void OnApplicationPaused()
    {
        sessionPauseDate = ConfigAndDateLoader.Instance.NTPBasedDateNotPausable;
    }

    private void OnApplicationResumed()
    {
        kinesisFirehose.OnApplicationResumed();
    }

    /// <summary>
    /// app_paused is logged only once the save is loaded; Firehose then gets the begin and end
    /// callbacks so its work can keep running as an iOS background task.
    /// </summary>
    private void OnIosApplicationDidEnterBackground()
    {
        if (SaveGameService.Instance.IsLoaded)
        {
            LogAppPaused();
        }

        kinesisFirehose.OnIosApplicationDidEnterBackground(
            BeginFirehoseIosBackgroundTask,
            EndFirehoseIosBackgroundTask);
    }

    /// <summary>
    /// Keeps the expiry callback for OnFirehoseBackgroundTaskExpiring and stores the task id that
    /// EndFirehoseIosBackgroundTask later passes back.
    /// </summary>
    private void BeginFirehoseIosBackgroundTask(AWSKinesisFirehose.OnBackgroundTaskExpiring onExpiring)
    {
        onFirehoseBackgroundTaskExpiring = onExpiring;
        firehoseBackgroundTaskId = iosBackgroundTasks.BeginBackgroundTask(OnFirehoseBackgroundTaskExpiring);
    }

    private void EndFirehoseIosBackgroundTask()
    {
        iosBackgroundTasks.EndBackgroundTask(firehoseBackgroundTaskId);
    }

    /// <summary>
    /// The task id argument is ignored; the stored callback runs at most once, so a repeated expiry
    /// does nothing.
    /// </summary>
    private void OnFirehoseBackgroundTaskExpiring(uint taskId)
    {
        if (onFirehoseBackgroundTaskExpiring != null)
        {
            onFirehoseBackgroundTaskExpiring();
            onFirehoseBackgroundTaskExpiring = null;
        }
    }

    /// <summary>
    /// Releases the Firehose client when the game quits.
    /// </summary>
    private void OnApplicationQuitting()
    {
        kinesisFirehose.Dispose();
    }

    /// <summary>
    /// A resumed NTP date is the trigger that can split sessions after time spent in the
    /// background.
    /// </summary>
    private void OnNTPDateResumed()
    {
        CheckNewSession();
    }

    /// <summary>
    /// Unscaled delta keeps time-scale changes out of play time, and frames during a game pause are
    /// not counted.
    /// </summary>
    private void OnGameUpdated()
    {
        if (!Game.Instance.IsPaused)
        {
            playTime += TimeSpan.FromSeconds(Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// Example: pause at 12:00:00 and now at 12:00:45 gives 45 s, which is at least 30, so
    /// session_end is logged, the count rises and both dates reset to now; at 12:00:20 nothing
    /// happens and the session goes on.
    /// </summary>
    private void CheckNewSession()
    {
        DateTime now = ConfigAndDateLoader.Instance.NTPBasedDateNotPausable;
        // Duration() takes the absolute value, so a clock that moved backward by 30 seconds or
        // more also starts a new session.
        if ((now - sessionPauseDate).Duration() >= SessionEndDelay)
        {
            // Logged before the dates reset, so its duration uses the old start and pause values.
            LogSessionEnd();
            SessionCount += 1;
            sessionStartDate = now;
            sessionPauseDate = now;
        }
    }

    /// <summary>
    /// Central fan-out: a null or empty facebookName skips Facebook, an empty kinesisName falls
    /// back to facebookName, and AppsFlyer gets the Kinesis name with the generic parameters, never
    /// fbParameters.
    /// </summary>
    private void LogEvent(string facebookName, string kinesisName,
        Dictionary<string, object> parameters, Dictionary<string, object> fbParameters,
        LogEventOptions options = LogEventOptions.Normal)
    {
        if (IsAnalyticsDisabled)
        {
            return;
        }

        // While the privacy choice is Undefined, the whole call is queued as a closure with its
        // original arguments and replayed by OnPrivacyAccepted. The global parameters are built
        // only after this check, so a replayed event carries unixtime, session and session_time
        // from the replay moment, not from when it happened.
        if (PrivacyManager.Instance.PrivacyState == PrivacyManager.State.Undefined)
        {
            actionsAfterPrivacyAccepted.Add(
                () => LogEvent(facebookName, kinesisName, parameters, fbParameters, options));
            return;
        }

        // Example: LogEvent("fb_mobile_rate", "rate_game", ...) sends rate_game to Kinesis and
        // AppsFlyer, while LogEvent("quest_completed", null, ...) uses quest_completed for all
        // three sinks.
        if (string.IsNullOrEmpty(kinesisName))
        {
            kinesisName = facebookName;
        }

        if (parameters == null)
        {
            parameters = new Dictionary<string, object>();
        }

        // Built once per event and shared by all three sinks, so they see identical global values.
        Dictionary<string, object> globalParams = GetGlobalParameters();

        //Facebook
        if (!string.IsNullOrEmpty(facebookName))
        {
            // Facebook gets its own copy, fbParameters when given and otherwise the generic
            // parameters; Add throws on a key that also appears in the globals, so event keys must
            // not reuse global names.
            Dictionary<string, object> fbParams = new Dictionary<string, object>(fbParameters ?? parameters);
            foreach (var kv in globalParams)
            {
                fbParams.Add(kv.Key, kv.Value);
            }
            FacebookManager.FbEvents.LogEvent(facebookName, fbParams);
        }

        //Kinesis
        LogToKinesis(kinesisName, parameters, globalParams, options);

        //AppsFlyer
        LogToAppsFlyer(kinesisName, parameters, globalParams);
    }

    /// <summary>
    /// Has its own privacy queue because install and conversion data call it directly; those
    /// callers built the globals earlier, so a queued record keeps its original global values.
    /// </summary>
    private void LogToKinesis(string name, Dictionary<string, object> parameters,
        Dictionary<string, object> globalParams, LogEventOptions options)
    {
        if (IsAnalyticsDisabled)
        {
            return;
        }

        if (PrivacyManager.Instance.PrivacyState == PrivacyManager.State.Undefined)
        {
            actionsAfterPrivacyAccepted.Add(() => LogToKinesis(name, parameters, globalParams, options));
            return;
        }

        JObject jObj = new JObject();
        jObj["event"] = name;
        // The record is compact JSON of the form {"event":name,"params":{...},"globals":{...}},
        // with params omitted when empty.
        if (parameters != null && parameters.Count > 0)
        {
            jObj["params"] = JObject.FromObject(parameters);
        }
        if (globalParams != null)
        {
            jObj["globals"] = JObject.FromObject(globalParams);
        }

        // Force sets the first PutRecord flag, and only Delay clears the second; Normal passes
        // false then true.
        kinesisFirehose.PutRecord(jObj.ToString(Formatting.None),
            options == LogEventOptions.Force,
            options != LogEventOptions.Delay);
    }

    /// <summary>
    /// Every value is flattened to its ToString text; a global with the same key as an event
    /// parameter overwrites it, because the indexer assigns rather than adds.
    /// </summary>
    private void LogToAppsFlyer(string name, Dictionary<string, object> parameters, Dictionary<string, object> globalParams)
    {
        if (IsAnalyticsDisabled)
        {
            return;
        }

        Dictionary<string, string> dict = new Dictionary<string, string>();
        foreach (var kv in parameters)
        {
            dict[kv.Key] = kv.Value.ToString();
        }
        foreach (var kv in globalParams)
        {
            dict[kv.Key] = kv.Value.ToString();
        }
        AppsFlyer.trackRichEvent(name, dict);
    }

    /// <summary>
    /// Snapshot of player state sent with every event through LogEvent.
    /// </summary>
    public Dictionary<string, object> GetGlobalParameters()
    {
        var ntpDate = ConfigAndDateLoader.Instance.NTPBasedDateNotPausable;
        Dictionary<string, object> res = new Dictionary<string, object>();
        res.Add("app_version", Game.ApplicationVersionLong);
        res.Add("user_id", SyncManager.Instance.UserId);
        res.Add("stars", MissionsStorage.Instance.GetTotalEarnedStars());
        res.Add("unixtime", TimeUtils.ConvertToUnixTimestamp(ntpDate));
        res.Add("player_rank", RankStorage.Instance.PlayerLevel);
        res.Add("missions_won", MissionsStorage.Instance.GetMissionsWonCount());
        res.Add("coins", MoneyManager.Instance.Coins);
        res.Add("fuel", StaminaManager.Instance.Stamina);
        // Truncates toward zero, so 89.9 minutes of play reports 89.
        res.Add("play_time", (int) playTime.TotalMinutes);
        res.Add("session", SessionCount);
        // Example: session start 10:00:00 and NTP now 10:05:30 gives 330.
        res.Add("session_time", (int) (ntpDate - sessionStartDate).TotalSeconds);
        res.Add("le", PVPManager.Instance.LastKnownLeague);

        // The A/B config name is added only when one is set, so the key is sometimes absent.
        if (!string.IsNullOrEmpty(WebConfigABTest.Instance.ConfigName))
        {
            res.Add("ab_cfg", WebConfigABTest.Instance.ConfigName);
        }

        return res;
    }

    /// <summary>
    /// Sent only to Kinesis, with Force; Facebook and AppsFlyer never receive the install event
    /// from here.
    /// </summary>
    private void LogInstall()
    {
        Debug.Log("Analytics.LogInstall");

        // Captured before the advertising ID request, so on Android, where the ID arrives later
        // through a callback, the record still carries the globals from this moment.
        var globalParams = GetGlobalParameters();

        var parameters = new Dictionary<string, object>
        {
            {"timezone", (float) TimeUtils.TimezoneOffset.TotalHours},
            {"canOpenDeadahead", DeeplinksManager.Instance.CanOpenDeadahead}
        };

        // The closure captures parameters, which DoAddIDFA mutates before the callback fires.
        AddIDFA(parameters, delegate { LogToKinesis("install", parameters, globalParams, LogEventOptions.Force); });
    }

    /// <summary>
    /// Routed through AddIDFA, so the event is sent only once the advertising ID has been resolved.
    /// </summary>
    public void LogEventGameUpdated(string oldAppVersion)
    {
        Debug.Log("Analytics.LogEventGameUpdated " + oldAppVersion);

        var parameters = new Dictionary<string, object>
        {
            {"oldVersion", oldAppVersion},
        };

        AddIDFA(parameters, delegate { LogEvent("game_update", null, parameters, null, LogEventOptions.Normal); });
    }

    /// <summary>
    /// Uses Delay, the only option that clears the second PutRecord flag.
    /// </summary>
    private void LogAppPaused()
    {
        Debug.Log("Analytics.LogAppPaused");

        LogEvent("app_paused", null, null, null, LogEventOptions.Delay);
    }

    /// <summary>
    /// Duration is pause minus start in whole seconds, and the timezone is fractional hours, for
    /// example 5.5 for a UTC+5:30 offset.
    /// </summary>
    private void LogSessionEnd()
    {
        Debug.Log("Analytics.LogSessionEnd");

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"duration", (int) (sessionPauseDate - sessionStartDate).TotalSeconds},
            {"timezone", (float) TimeUtils.TimezoneOffset.TotalHours},
        };

        LogEvent("session_end", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Facebook gets its standard tutorial-completion name, while Kinesis and AppsFlyer get
    /// tutorial_completed.
    /// </summary>
    public void LogEventCompletedTutorial(int tutorial, int step)
    {
        Debug.Log(
            string.Format(
                "Analytics.LogEventCompletedTutorial tutorial={0} step={1}",
                tutorial, step));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"tutorial", tutorial},
            {"step", step}
        };

        LogEvent(
            "fb_mobile_tutorial_completion",
            "tutorial_completed",
            parameters,
            null,
            LogEventOptions.Normal);
    }

    public void LogEventQuestCompleted(int id)
    {
        Debug.Log(
            string.Format(
                "Analytics.LogEventQuestCompleted id={0}",
                id
            ));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"id", id}
        };

        LogEvent("quest_completed", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogEventVideoWatched(string sdk, string eventType, bool shown, int number)
    {
        Debug.LogFormat("Analytics.LogEventVideoWatched sdk: {0}, eventType: {1}, shown: {2}, number: {3}",
            sdk, eventType, shown, number);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"sdk", sdk},
            {"type", eventType},
            {"shown", shown},
            {"number", number}
        };

        LogEvent("watch_video", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Restored purchases and modified games are dropped before anything is logged.
    /// </summary>
    public void OnItemPurchasedIos(string productId, string price, string currency, string transactionId,
        bool isRestored, bool isSandbox, int totalIapCount)
    {
        if (isRestored || Game.IsModified)
        {
            return;
        }

        // Normalizes a decimal comma, for example "4,99" to "4.99", so the invariant-culture parse
        // below succeeds.
        price = price.Replace(',', '.');

        Debug.Log(
            string.Format(
                "Analytics.OnItemPurchasedIos productId {0}, price {1}, currency {2}, transactionId {3}, isSandbox {4}, totalIapCount {5}",
                productId, price, currency, transactionId, isSandbox, totalIapCount));

        // Sandbox purchases are written to the Unity log but sent to no sink.
        if (isSandbox)
        {
            Debug.Log(
                "Analytics.OnItemPurchasedIos, ignoring sandbox purchase");
            return;
        }

        AppsFlyerManager.Instance.TrackIapIos(productId, price, currency, transactionId);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"productId", productId},
            {"price", price},
            {"currency", currency},
            {"transactionId", transactionId},
            {"totalIapCount", totalIapCount},
        };

        // The null Facebook name keeps this generic event out of Facebook; Facebook receives the
        // purchase through LogPurchase below.
        LogEvent(null, "purchased", parameters, null, LogEventOptions.Normal);

        float priceFloat;
        // If the price does not parse, the Facebook purchase is skipped, while Kinesis, AppsFlyer
        // and the AppsFlyer IAP call have already run.
        if (float.TryParse(price, NumberStyles.Float, CultureInfo.InvariantCulture, out priceFloat))
        {
            Dictionary<string, object> globalParams = GetGlobalParameters();

            Dictionary<string, object> fbParams = new Dictionary<string, object>(parameters);
            foreach (var kv in globalParams)
            {
                fbParams.Add(kv.Key, kv.Value);
            }

            // The thread culture is switched to invariant only around LogPurchase and is then
            // restored.
            CultureInfo cultureToRestore = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            FB.LogPurchase(
                priceFloat,
                currency,
                fbParams);

            Thread.CurrentThread.CurrentCulture = cultureToRestore;
        }
    }

    /// <summary>
    /// Truncated to whole minutes, so 1 h 59 min reports 119.
    /// </summary>
    public void LogEventExplorationRewardClaimed(TimeSpan duration)
    {
        Debug.Log(
            "Analytics.LogEventExplorationRewardClaimed duration "
            + duration);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"duration", (int) duration.TotalMinutes}
        };

        LogEvent("explore_claim", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Replaces any unfinished stats, so a mission that never reached EndEventLevelAchieved leaves
    /// no record.
    /// </summary>
    public void BeginEventLevelAchieved(int missionId)
    {
        CurrentMissionStats = new MissionStats(missionId);
    }

    /// <summary>
    /// Does nothing unless BeginEventLevelAchieved ran first; clearing the stats at the end makes a
    /// second call a no-op.
    /// </summary>
    public void EndEventLevelAchieved(MissionsStorage.MissionResult result, int humanBaseHP)
    {
        if (CurrentMissionStats == null)
        {
            return;
        }

        Debug.Log("Analytics.FinishEventLevelAchieved");

        var missionData = MissionsStorage.Instance.GetMissionData(CurrentMissionStats.MissionId, true);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"mission_id", CurrentMissionStats.MissionId},
            {"result", result.ToString()},
            {"wins", missionData.Wins},
            {"attempts", missionData.Attempts},
            {"human_base_hp", (humanBaseHP)}
        };

        // Copied before the hired_ and used_ keys are added, so Facebook sees only the five base
        // fields.
        Dictionary<string, object> fbParams = new Dictionary<string, object>(parameters);

        //формат для кинесиса: hired_#unit#: int
        foreach (var kv in CurrentMissionStats.HiredUnits)
        {
            var unitType = kv.Key;
            string unitName = unitType.ToString();
            parameters.Add("hired_" + unitName, kv.Value);
        }

        //формат для кинесиса: used_#buff_type#: int
        foreach (var buff in GameController.Instance.BuffActionsManager.UsedBattleBuffs)
        {
            parameters.Add("used_" + buff.Key.ToString(), buff.Value);
        }

        // Only the first attempt at mission 1 is sent with Force; every other result uses Normal.
        bool important = CurrentMissionStats.MissionId == 1 && missionData.Attempts == 1;
        LogEvent("fb_mobile_level_achieved", "level_achieved", parameters, fbParams,
            important ? LogEventOptions.Force : LogEventOptions.Normal);

        CurrentMissionStats = null;
    }

    public void LogEventUnitPurchased(CreatureTemplate.CreatureType unitId, bool isDiscount, int cost)
    {
        Debug.LogFormat("Analytics.LogEventUnitPurchased unitId={0} isDiscount={1}", unitId, isDiscount);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"unit_id", unitId.ToString()},
            {"isDiscount", isDiscount},
            {"cost", cost}
        };

        LogEvent("unit_purchased", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogEventUnitUpgraded(CreatureTemplate.CreatureType unitId, int levelAfterUpgrade, int cost)
    {
        Debug.Log(
            string.Format(
                "Analytics.LogEventUnitUpgraded unitId={0} levelAfterUpgrade={1}",
                unitId, levelAfterUpgrade));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"unit_id", unitId.ToString()},
            {"unit_lvl", levelAfterUpgrade},
            {"cost", cost}
        };

        LogEvent("unit_upgraded", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Sent only to Kinesis, with Force; the raw string is kept in data whether or not it parses.
    /// </summary>
    public void LogEventConversionData(string conversionData)
    {
        Debug.Log("Analytics.LogEventConversionData");

        JObject convData = null;
        // Malformed JSON is swallowed, leaving convData null and the type set to "None".
        try
        {
            convData = JObject.Parse(conversionData);
        }
        catch (Exception)
        {
        }

        // Only fields whose JSON type is string are copied, so a numeric or null af_status also
        // leaves "None".
        string campaignType = "None";
        JToken jToken;
        if (convData != null)
        {
            if (convData.TryGetValue("af_status", out jToken) && jToken.Type == JTokenType.String)
            {
                campaignType = jToken.ToString();
            }
        }

        Dictionary<string, object> kinesisParams = new Dictionary<string, object>
        {
            {"type", campaignType},
            {"data", conversionData},
            {"appsFlyerUID", AppsFlyer.getAppsFlyerId()}
        };

        if (convData != null)
        {
            if (convData.TryGetValue("campaign", out jToken) && jToken.Type == JTokenType.String)
            {
                kinesisParams.Add("campaign", jToken.ToString());
            }
            if (convData.TryGetValue("adset", out jToken) && jToken.Type == JTokenType.String)
            {
                kinesisParams.Add("adset", jToken.ToString());
            }
            if (convData.TryGetValue("adgroup", out jToken) && jToken.Type == JTokenType.String)
            {
                kinesisParams.Add("adgroup", jToken.ToString());
            }
        }

        Dictionary<string, object> globalParams = GetGlobalParameters();
        LogToKinesis("AppsFlyer_conversion_data", kinesisParams, globalParams, LogEventOptions.Force);
    }

    public void LogEventRateGameStatus(string rateGameStatus)
    {
        Debug.Log("Analytics.LogEventRateGameStatus " + rateGameStatus);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"rate_game", rateGameStatus},
        };

        LogEvent("fb_mobile_rate", "rate_game", parameters, null, LogEventOptions.Normal);
    }

    public void LogEventNotification(bool accepted)
    {
        Debug.Log("Analytics.LogEventNotification accepted=" + accepted);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"accepted", accepted.ToString()},
        };

        LogEvent("notification", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogEventTeamChanged()
    {
        LogEvent("team_changed", null, null, null, LogEventOptions.Normal);
    }

    public void LogEventRankClaimed(int rank)
    {
        Debug.Log("Analytics.LogEventRankClaimed " + rank);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"rank", rank},
        };

        LogEvent("rank_up", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Relies on the default option, Normal.
    /// </summary>
    public void LogEventOpenDA()
    {
        LogEvent("openDeadAhead", null, null, null);
    }

    public void LogEventOpenCrossPromoLink(CrossPromoQuest.PromoType promoType)
    {
        Debug.Log("Analytics.LogEventOpenCrossPromoLink " + promoType);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"promoType", promoType.ToString()},
        };

        LogEvent("cross_promo_open_link", null, parameters, null);
    }

    public void LogEventCrossPromoShowed(CrossPromoQuest.PromoType promoType)
    {
        Debug.Log("Analytics.LogEventCrossPromoShowed " + promoType);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"promoType", promoType.ToString()},
        };

        LogEvent("cross_promo_showed", null, parameters, null);
    }

    #endregion

    #region Private

    /// <summary>
    /// Defers the event when the save is not loaded yet; OnSaveGameLoadedMultiple emits it later.
    /// </summary>
    private void OnApplicationOpenFromDA()
    {
        if (SaveGameService.Instance.IsLoaded)
        {
            LogEventSourceAppDA();
        }
        else
        {
            needLogOnSaveLoadSourceAppDA = true;
        }
    }

    private void LogEventSourceAppDA()
    {
        LogEvent("sourceApplicationDeadAhead", null, null, null);
    }

    /// <summary>
    /// Android resolves the advertising ID asynchronously and runs the callback when it arrives,
    /// while iOS reads the IDFA and calls back at once.
    /// </summary>
    private void AddIDFA(Dictionary<string, object> parameters, Action callback)
    {
        if (Platform.IsAndroid)
        {
            AndroidAdvertisingId.RequestId(
                id =>
                {
                    DoAddIDFA(parameters, id);
                    callback();
                });
        }
        else
        {
            string idfa = IOSAdSupport.IDFA;
            DoAddIDFA(parameters, idfa);
            callback();
        }
    }

    private void DoAddIDFA(Dictionary<string, object> parameters, string idfa)
    {
        // An empty or null ID leaves the idfa key out instead of sending a blank value.
        if (!string.IsNullOrEmpty(idfa))
        {
            parameters.Add("idfa", idfa);
        }
    }

    public void LogEventAuth(string playerId, string playerName)
    {
        Debug.LogFormat("Analytics.LogEventAuth '{0}' '{1}'", playerId, playerName);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"id", playerId},
            {"name", playerName}
        };

        LogEvent("auth", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// The units string holds the deck's creature type numbers, sorted ascending and separated by
    /// spaces, for example types 7, 2, 2 become "2 2 7".
    /// </summary>
    public void LogEventPVPBattle(PVPBattleSettings pvpBattleSettings, int winCount)
    {
        int league = pvpBattleSettings.CurrentLeague;
        int enemyCount = pvpBattleSettings.Enemies.Count;
        var orderedTypes = pvpBattleSettings.CurrentPlayerDeck.Select(u => (int) u.CreatureType).OrderBy(i => i)
            .Select(i => i.ToString()).ToArray();
        string units = string.Join(" ", orderedTypes);

        Debug.LogFormat("Analytics.LogEventPVPBattle league:{0} enemies:{1} wins:{2} units:'{3}'",
            league, enemyCount, winCount, units);

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"league", league},
            {"enemies", enemyCount},
            {"wins", winCount},
            {"units", units}
        };

        LogEvent("pvp_battle", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// A call equal to the last logged result is dropped; the comparison uses the type's Equals.
    /// </summary>
    public void LogEventProgressSync(SyncResultObject progressSyncParams)
    {
        Debug.Log("Analytics.LogEventProgressSync");

        // Consecutive duplicates are dropped even when the earlier event is still waiting in the
        // privacy queue.
        if (progressSyncParams.Equals(lastProgressSyncResult))
        {
            return;
        }

        lastProgressSyncResult = progressSyncParams;

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        AddNonEmptyStringParam(parameters, "cognito_id", progressSyncParams.CognitoId);
        AddNonEmptyStringParam(parameters, "gc_id", progressSyncParams.GameCenterId);
        AddNonEmptyStringParam(parameters, "fb_id", progressSyncParams.FacebookId);
        AddNonEmptyStringParam(parameters, "google_id", progressSyncParams.GoogleId);
        AddNonEmptyStringParam(parameters, "state", progressSyncParams.State.ToString());

        LogEvent("sync", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogEventCraft(CollectableItem item, int cost)
    {
        Debug.Log(
            string.Format(
                "Analytics.LogEventCraft {0}",
                item.Id));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"item", item.Id},
            {"cost", cost}
        };

        LogEvent("craft", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Values are passed as objects: AppsFlyer gets their ToString text, while Kinesis serializes
    /// them through JObject.FromObject.
    /// </summary>
    public void LogBoughtShopBundle(Shop.ShopBundleType shopBundle, ProductId productId, string shopProductId)
    {
        Debug.Log(
            string.Format(
                "Analytics.LogBoughtShopBundle shopBundle:{0}",
                shopBundle));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"bundle", shopBundle},
            {"productId", productId},
            {"shopProductId", shopProductId}
        };

        LogEvent("bought_shopbundle", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogSoldToSeller(int itemsCount, int totalCost)
    {
        Debug.Log(
            string.Format(
                "Analytics.LogSoldToSeller itemsCount:{0} totalCost:{1}",
                itemsCount, totalCost));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"count", itemsCount},
            {"cost", totalCost}
        };

        LogEvent("sold_to_seller", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogRewardReceived(string source, QuestReward reward)
    {
        string rewardString = QuestRewardSaveToString.SaveToString(reward);

        Debug.Log(
            string.Format(
                "Analytics.LogRewardReceived source:{0} reward:{1}",
                source, rewardString));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"source", source},
            {"reward", rewardString}
        };

        LogEvent("reward_received", null, parameters, null, LogEventOptions.Normal);
    }

    public void LogEventCoinsSpent(string reason, int cost)
    {
        Debug.Log(
            String.Format(
                "Analytics.LogEventCoinsSpent reason={0} cost={1}",
                reason, cost));

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"reason", reason},
            {"cost", cost}
        };

        LogEvent("coins_spent", null, parameters, null, LogEventOptions.Normal);
    }

    /// <summary>
    /// Skips null or empty values; Add throws if the same name is passed twice.
    /// </summary>
    private void AddNonEmptyStringParam(Dictionary<string, object> dict, string paramName, string paramValue)
    {
        if (!string.IsNullOrEmpty(paramValue))
        {
            dict.Add(paramName, paramValue);
        }
    }

    /// <summary>
    /// Replays the queued calls in the order they were made, each passing through the privacy check
    /// again.
    /// </summary>
    private void OnPrivacyAccepted()
    {
        if (actionsAfterPrivacyAccepted.Count == 0)
        {
            return;
        }

        // Swap in a fresh list before replaying. A replayed call that finds the privacy state
        // still Undefined re-queues into the new list, and adding to the list being enumerated would
        // throw InvalidOperationException.
        List<Action> queuedActions = actionsAfterPrivacyAccepted;
        actionsAfterPrivacyAccepted = new List<Action>();

        foreach (var action in queuedActions)
        {
            action();
        }
    }

    #endregion

    /// <summary>
    /// Per-mission counters, keyed by unit type, of how many units were hired.
    /// </summary>
    public class MissionStats
    {
        public MissionStats(int missionId)
        {
            MissionId = missionId;
            HiredUnits = new Dictionary<CreatureTemplate.CreatureType, int>();
        }

        public int MissionId { get; set; }
        public Dictionary<CreatureTemplate.CreatureType, int> HiredUnits { get; private set; }

        public void AddUnit(CreatureTemplate.CreatureType type)
        {
            int unitCount;
            // A missing type leaves unitCount at 0, so the first hire stores 1.
            HiredUnits.TryGetValue(type, out unitCount);
            HiredUnits[type] = ++unitCount;
        }
    };

    /// <summary>
    /// Force is used for install, conversion data and the first attempt at mission 1; Delay is used
    /// only for app_paused.
    /// </summary>
    private enum LogEventOptions
    {
        Force,
        Normal,
        Delay
    };
}
