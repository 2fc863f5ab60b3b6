/*
 * Tracks when the current PVP league ends, turns each network-time update into a countdown event,
 * and when the countdown reaches zero clears the end time, raises a pending-notification flag and
 * fires LeagueEnded. Init must be called first, since the countdown runs only on
 * ConfigAndDateLoader's NTPDateChanged. Both values persist through the server saver and are reset
 * before each load.
 */
using SaveGame;
using System;
using UnityEngine;

public class PVPScheduler: ISaveable
{
	private static PVPScheduler instance = new PVPScheduler();
	public PVPScheduler()
	{
		leagueEndsAt = DateTime.MinValue;
		needShowNotification = false;
	}

	public static PVPScheduler Instance
	{ get { return instance; } }

	private DateTime leagueEndsAt = DateTime.MinValue;
	public DateTime LeagueEndsAt
	{
		get { return leagueEndsAt; }
		set
		{
			leagueEndsAt = value;
			// DateTime.MinValue means no league is running and leaves the forced date request
			// alone; any real end time schedules that request 10 seconds before the end.
			if (value != DateTime.MinValue)
			{
				ConfigAndDateLoader.Instance.DateWhenForceRequestDate = leagueEndsAt.AddSeconds(-10.0);
			}
		}
	}
	public event Action<TimeSpan> TimerChanged = (a) => { };
	public event Action LeagueEnded = () => { };

	private bool needShowNotification;
	public bool NeedShowNotification
	{
		get
		{
			return needShowNotification;
		}
		set
		{
			// The change event fires only when the value actually changes.
			if (needShowNotification == value)
				return;

			needShowNotification = value;
			NeedShowNotificationChanged();
		}
	}
	public event Action NeedShowNotificationChanged = () => { };

	public void Init()
	{
		ConfigAndDateLoader.Instance.NTPDateChanged += OnNTPDateChanged;
	}

	void OnNTPDateChanged(DateTime now)
	{
		if (LeagueEndsAt == DateTime.MinValue)
			return;

		TimeSpan leagueTimeLeft = LeagueEndsAt - now;
		TimerChanged(leagueTimeLeft);
		// Clearing LeagueEndsAt makes later updates return early, so LeagueEnded fires once per
		// end time, even if the network time is already past the end.
		if (leagueTimeLeft.Ticks <= 0)
		{
			Debug.Log("PVPTimer finished");
			LeagueEndsAt = DateTime.MinValue;
			NeedShowNotification = true;
			LeagueEnded();
		}
	}


	void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
	{
		saverServer.SaveItem("PVPScheduler.LeagueEndsAt", LeagueEndsAt);
		saverServer.SaveItem("PVPScheduler.NeedShowNotification", needShowNotification);
	}

	void ISaveable.CleanupBeforeOnLoad()
	{
		leagueEndsAt = DateTime.MinValue;
		needShowNotification = false;
	}

	void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
	{
		// Goes through the property setter so a loaded end time also reschedules the date request;
		// the flag is set on the field, so no change event fires on load.
		LeagueEndsAt = loaderServer.LoadItem("PVPScheduler.LeagueEndsAt", DateTime.MinValue);
		needShowNotification = loaderServer.LoadItem("PVPScheduler.NeedShowNotification", false);
	}
}
