/*
 * Loads a web config and a network-time date at startup, then runs a game clock that is advanced
 * every frame from that date. BeginLoading starts a coroutine that begins applying the config,
 * steps through the NTP request, stores the date, waits for the config callback, and passes the
 * combined result to Finish. The first successful Finish loads user data and subscribes to NTP
 * date changes, game updates and application pause/resume. From then on, OnGameUpdated advances
 * two clocks by unscaled frame time. One clock can be paused and raises NTPDateChanged; the other
 * keeps running while paused.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

public class ConfigAndDateLoader
{
    public enum LoadOperation
    {
        None,
        InProgress,
        Success,
        Failed
    }

    public event Action Loaded = delegate { };

    public event Action<DateTime> NTPDateChanged = delegate { };
    public event Action NTPDatePaused = delegate { };
    public event Action NTPDateResumed = delegate { };

    public event Action GameUpdated = delegate { };

    private bool didRaiseLoadedEvent;
    private int mainThreadId;
    /// <summary>
    /// Starts at MaxValue, so the first RaiseDateChanged computes a negative difference, which is
    /// clamped to a zero DeltaTime.
    /// </summary>
    private DateTime prevRaisedDate = DateTime.MaxValue;

    /// <summary>
    /// Stays at MaxValue until the first successful load; the NTPBasedDate getter refuses to return
    /// it before then.
    /// </summary>
    private DateTime ntpBasedDate = DateTime.MaxValue;
    private DateTime ntpBasedDateNotPausable = DateTime.MaxValue;
    /// <summary>
    /// Starts paused, so OnGameUpdated does not advance the date until Finish or OnNTPDateChanged
    /// unpauses it.
    /// </summary>
    private bool isDatePaused = true;
    /// <summary>
    /// MinValue means the 10-second spacing check in OnGameUpdated never blocks the first forced
    /// request.
    /// </summary>
    private DateTime lastForceRequestDateDate = DateTime.MinValue;

    private static ConfigAndDateLoader instance = new ConfigAndDateLoader();

    private ConfigAndDateLoader()
    {
        // The singleton is built during type initialization, so this records whichever thread
        // first touches the class; NTPBasedDateNotPausable is only readable from that thread.
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
        DeltaTime = TimeSpan.Zero;
    }

    public static ConfigAndDateLoader Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsConfigLoaded
    {
        get;
        private set;
    }

    public bool IsDateLoadedOnce
    {
        get;
        private set;
    }

    private LoadOperation ConfigLoadStatus
    {
        get;
        set;
    }

    public LoadOperation DateLoadStatus
    {
        get;
        private set;
    }

    public LoadOperation AllLoadStatus
    {
        get;
        private set;
    }

    public DateTime DateWhenForceRequestDate
    {
        get;
        set;
    }

    public DateTime NTPBasedDate
    {
        get
        {
            if (!IsDateLoadedOnce)
            {
                throw new InvalidOperationException("ConfigAndDateLoader.NTPBasedDate, date is not loaded");
            }
            return ntpBasedDate;
        }
        // Any assignment through this setter counts as a load; OnGameUpdated writes the field
        // directly because the date is already loaded by then.
        private set
        {
            ntpBasedDate = value;
            IsDateLoadedOnce = true;
        }
    }

    public DateTime NTPBasedDateNotPausable
    {
        get
        {
            if (Thread.CurrentThread.ManagedThreadId != mainThreadId)
            {
                throw new InvalidOperationException("ConfigAndDateLoader.NTPBasedDateNotPausable, not main thread");
            }
            if (!IsDateLoadedOnce)
            {
                throw new InvalidOperationException("ConfigAndDateLoader.NTPBasedDateNotPausable, date is not loaded");
            }
            return ntpBasedDateNotPausable;
        }
        private set
        {
            ntpBasedDateNotPausable = value;
        }
    }

    /// <summary>
    /// Time between the last two raised dates. It is zero on the first raise and whenever the date
    /// moved backwards.
    /// </summary>
    public TimeSpan DeltaTime
    {
        get;
        internal set;
    }

    public bool IsDatePaused
    {
        get
        {
            return isDatePaused;
        }
        set
        {
            // Returning on an unchanged value makes the Paused and Resumed events fire only on
            // real transitions.
            if (isDatePaused == value)
            {
                return;
            }
            isDatePaused = value;
            if (value)
            {
                NTPDatePaused();
            }
            else
            {
                NTPDateResumed();
            }
        }
    }

    public void Init()
    {
    }

    public void BeginLoading(Action onNTPDateRequestFinished, Action onNTPRetry)
    {
        // A call during a load is ignored. After a success or failure, calling again reloads the
        // date and retries the config if it has never loaded.
        if (AllLoadStatus == LoadOperation.InProgress)
        {
            return;
        }
        Debug.Log("ConfigAndDateLoader.BeginLoading");
        Game.Instance.StartCoroutine(CoLoading(onNTPDateRequestFinished, onNTPRetry));
    }
    
    private IEnumerator CoLoading(Action onNTPDateRequestFinished, Action onNTPRetry)
    {
        DateLoadStatus = LoadOperation.InProgress;
        AllLoadStatus = LoadOperation.InProgress;

        // The config is applied only until it first succeeds; OnWebConfigApplyingFinished reports
        // the result by setting ConfigLoadStatus.
        if (!IsConfigLoaded)
        {
            ConfigLoadStatus = LoadOperation.InProgress;
            WebConfigLoader.Instance.ApplyConfig(OnWebConfigApplyingFinished);
        }

        // Stepping the NTP enumerator by hand forwards each of its yields through this coroutine,
        // so the date request runs inside it.
        var requestDate = NTP.Instance.CoRequestDate(onNTPRetry);
        while (requestDate.MoveNext())
        {
            yield return requestDate.Current;
        }

        DateLoadStatus = NTP.Instance.IsSuccess ? LoadOperation.Success : LoadOperation.Failed;
        if (DateLoadStatus == LoadOperation.Success)
        {
            var date = NTP.Instance.Date;
            NTPBasedDate = date;
            NTPBasedDateNotPausable = date;
        }

        // Runs after the date request but before waiting for the config.
        if (onNTPDateRequestFinished != null)
        {
            onNTPDateRequestFinished();
        }

        // Polls once per frame until the config callback moves the status out of InProgress.
        while (ConfigLoadStatus == LoadOperation.InProgress)
        {
            yield return null;
        }

        if (ConfigLoadStatus == LoadOperation.Success)
        {
            IsConfigLoaded = true;
        }

        // Both parts must succeed. For example, date Success with config Failed gives Failed, and
        // IsConfigLoaded stays false so the next load applies the config again.
        Finish(DateLoadStatus == LoadOperation.Success && IsConfigLoaded ? LoadOperation.Success : LoadOperation.Failed);
    }

    private void OnWebConfigApplyingFinished(bool isSuccess)
    {
        // Callbacks that arrive when no config load is pending are ignored.
        if (ConfigLoadStatus == LoadOperation.InProgress)
        {
            ConfigLoadStatus = isSuccess ? LoadOperation.Success : LoadOperation.Failed;
        }
    }

    private void Finish(LoadOperation newStatus)
    {
        AllLoadStatus = newStatus;

        var succeeded = newStatus == LoadOperation.Success;
        if (succeeded)
        {
            // One-time setup on the first success only, so the subscriptions below are never added
            // twice.
            if (!didRaiseLoadedEvent)
            {
                didRaiseLoadedEvent = true;

                Migration.Instance.ReadData();
                if (!SaveGame.SaveGameService.Instance.LoadUserData())
                {
                    // A failed load is reported, and the next BeginLoading tries the user data again.
                    didRaiseLoadedEvent = false;
                    AllLoadStatus = LoadOperation.Failed;
                    return;
                }
                Debug.Log("ConfigAndDateLoader, user data loaded");

                NTP.DateChanged += OnNTPDateChanged;
                Game.Instance.Updated += OnGameUpdated;
                Game.Instance.ApplicationPaused += OnApplicationPaused;
                // Back from the background, a fresh date unpauses the date (OnNTPDateChanged).
                Game.Instance.ApplicationResumed += NTP.Instance.RequestDate;
                Loaded();
            }
            // If the game is paused, the date stays paused until a later OnNTPDateChanged arrives
            // while the game is not paused.
            if (!Game.Instance.IsPaused)
            {
                IsDatePaused = false;
                RaiseDateChanged();
            }
        }
    }

    public float GetProgress()
    {
        return WebConfigLoader.Instance.GetProgress();
    }

    private void OnApplicationPaused()
    {
        IsDatePaused = true;
    }

    private void OnNTPDateChanged(DateTime date)
    {
        // During a load, CoLoading stores the date itself.
        if (AllLoadStatus == LoadOperation.InProgress)
        {
            return;
        }
        NTPBasedDate = date;
        NTPBasedDateNotPausable = date;
        if (Game.Instance.IsPaused)
        {
            return;
        }
        IsDatePaused = false;
        RaiseDateChanged();
    }

    private void OnGameUpdated()
    {
        // Unscaled time keeps the clocks independent of Time.timeScale. The not-pausable clock
        // advances even while loading or paused.
        float deltaSeconds = Time.unscaledDeltaTime;
        var delta = TimeSpan.FromSeconds(deltaSeconds);
        ntpBasedDateNotPausable += delta;
        if (AllLoadStatus != LoadOperation.InProgress && !IsDatePaused)
        {
            var newNtpBasedDate = ntpBasedDate + delta;
            // Forces a new date request when the date crosses DateWhenForceRequestDate in this
            // frame. Example: target 12:00:00, date 11:59:59.8, delta 0.3 s gives 12:00:00.1,
            // which crosses. Frames of a second or longer are skipped, and requests stay at least
            // 10 s apart.
            bool requestDate = ntpBasedDate < DateWhenForceRequestDate
                && newNtpBasedDate >= DateWhenForceRequestDate
                && deltaSeconds < 1f
                && (newNtpBasedDate - lastForceRequestDateDate).Duration().TotalSeconds >= 10d;
            if (requestDate)
            {
                lastForceRequestDateDate = newNtpBasedDate;
                // Clearing the target stops it from triggering again until someone sets a new one.
                DateWhenForceRequestDate = DateTime.MinValue;
                NTP.Instance.RequestDate();
            }

            ntpBasedDate = newNtpBasedDate;
            RaiseDateChanged();
        }
        // Raised on every frame, even while loading or paused.
        GameUpdated();
    }

    private void RaiseDateChanged()
    {
        // Read through the property, so this throws if no date was ever loaded.
        var date = NTPBasedDate;
        DeltaTime = date - prevRaisedDate;
        if (DeltaTime.Ticks < 0)
        {
            DeltaTime = TimeSpan.Zero;
        }
        NTPDateChanged(date);
        prevRaisedDate = date;
    }
}
