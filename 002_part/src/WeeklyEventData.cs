using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The weekly event's schedule, from the config's "weeklyEvent_instance": an event starts every
/// periodHours from start (server date, UTC, "yyyy-MM-dd HH:mm:ss"). Each event is Active for
/// activeHours, then RewardWaiting for rewardWaitingHours, then Inactive; its last
/// preparationHours before the next start are Preparation. Events are numbered from start (0 is
/// the event that starts at start), and the number changes when an event starts. State and number
/// follow ConfigAndDateLoader's server date. freeAttemptsPerDay starts are free each day; a start
/// after them costs retryPrice (a price in QuestReward's form, "coins 200").
/// </summary>
public class WeeklyEventData : IDisposable
{
    public enum EventStates
    {
        Active,
        RewardWaiting,
        Inactive,
        Preparation
    }

    private readonly DateTime start;
    private readonly TimeSpan period;
    private readonly TimeSpan active;
    private readonly TimeSpan rewardWaiting;
    private readonly TimeSpan preparation;

    private EventStates? lastState;
    private int lastEventId;

    /// <summary>
    /// Raised on a date tick that finds another state or another event than the tick before; the
    /// first tick after creation always raises it.
    /// </summary>
    public event Action<EventStates> EventStateChanged = delegate { };

    /// <summary>
    /// Raised on every date tick: the time until the event finishes while Active, else until the
    /// next event starts.
    /// </summary>
    public event Action<TimeSpan> TimerToNextEvent = delegate { };

    public WeeklyEventData(Dictionary<string, object> dict)
    {
        start = DateTime.ParseExact((string)dict["start"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        period = TimeSpan.FromHours(Convert.ToDouble(dict["periodHours"]));
        active = TimeSpan.FromHours(Convert.ToDouble(dict["activeHours"]));
        rewardWaiting = TimeSpan.FromHours(Convert.ToDouble(dict["rewardWaitingHours"]));
        preparation = TimeSpan.FromHours(Convert.ToDouble(dict["preparationHours"]));
        FreeAttemptsPerDay = Convert.ToInt32(dict["freeAttemptsPerDay"]);
        RetryPrice = QuestReward.Parse((string)dict["retryPrice"], "weeklyEvent_instance");

        ConfigAndDateLoader.Instance.NTPDateChanged += OnNTPDateChanged;
    }

    public int FreeAttemptsPerDay { get; private set; }

    public QuestReward RetryPrice { get; private set; }

    public EventStates EventState
    {
        get { return GetState(ConfigAndDateLoader.Instance.NTPBasedDate); }
    }

    public int CurrentEventId
    {
        get { return GetEventId(ConfigAndDateLoader.Instance.NTPBasedDate); }
    }

    /// <summary>
    /// Until the next event starts.
    /// </summary>
    public TimeSpan TimeToEventStarted
    {
        get { return GetStart(CurrentEventId + 1) - ConfigAndDateLoader.Instance.NTPBasedDate; }
    }

    /// <summary>
    /// Until the current event stops being Active; negative once it has.
    /// </summary>
    public TimeSpan TimeToEventFinished
    {
        get { return GetStart(CurrentEventId) + active - ConfigAndDateLoader.Instance.NTPBasedDate; }
    }

    /// <summary>
    /// Until the current event's reward waiting ends; negative once it has.
    /// </summary>
    public TimeSpan TimeToEventEnded
    {
        get { return TimeToEventFinished + rewardWaiting; }
    }

    /// <summary>
    /// The event-finished notification is due when the event finishes.
    /// </summary>
    public TimeSpan TimeToEventFinishedNotification
    {
        get { return TimeToEventFinished; }
    }

    public void Dispose()
    {
        ConfigAndDateLoader.Instance.NTPDateChanged -= OnNTPDateChanged;
    }

    private int GetEventId(DateTime date)
    {
        var ticks = (date - start).Ticks;
        // Rounds down, so the hours before start belong to event -1.
        return (int)(ticks / period.Ticks - (ticks % period.Ticks < 0 ? 1 : 0));
    }

    private DateTime GetStart(int eventId)
    {
        return start + TimeSpan.FromTicks(period.Ticks * eventId);
    }

    private EventStates GetState(DateTime date)
    {
        var sinceStart = date - GetStart(GetEventId(date));
        if (sinceStart < active)
        {
            return EventStates.Active;
        }
        if (sinceStart < active + rewardWaiting)
        {
            return EventStates.RewardWaiting;
        }
        return sinceStart < period - preparation ? EventStates.Inactive : EventStates.Preparation;
    }

    private void OnNTPDateChanged(DateTime date)
    {
        var state = GetState(date);
        var eventId = GetEventId(date);
        if (state != lastState || eventId != lastEventId)
        {
            lastState = state;
            lastEventId = eventId;
            EventStateChanged(state);
        }
        TimerToNextEvent(state == EventStates.Active ? TimeToEventFinished : TimeToEventStarted);
    }
}
