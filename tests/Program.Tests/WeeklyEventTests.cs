/*
 * Tests drive the weekly event manager and the PVP scheduler through simulated server dates. Each
 * test boots a new start at a chosen date with Boot, then moves time forward with Tick and checks
 * states, timers, raised events and saved values. Boot returns the save folder, so a second Boot
 * can reload the same save and fetch the singletons again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SaveGame;
using UnityEngine;
using Xunit;

/// <summary>
/// The weekly event and the PVP league on the server date. The game boots on the bundled config
/// (c.json's event: weekly from Monday 2024-01-01, Active 144 h, RewardWaiting 2 h, Preparation
/// the last 12 h) and on a date source that answers the date the test gives.
/// </summary>
public class WeeklyEventTests
{
	/// <summary>Wednesday of event 113 (from Monday 2026-03-02 00:00), 84 h before it finishes.</summary>
	static readonly DateTime Wednesday = new DateTime(2026, 3, 4, 12, 0, 0);

	[Fact]
	public void EventStateFollowsTheServerDate()
	{
		Boot(Wednesday);
		var manager = WeeklyEventManager.Instance;
		var data = manager.EventData;
		Assert.Equal(WeeklyEventData.EventStates.Active, data.EventState);
		// 2024-01-01 to 2026-03-02 is 791 days, which is 113 whole weeks, so the current event's
		// id is 113.
		Assert.Equal(113, data.CurrentEventId);
		Assert.True(manager.NeedShowNotification);

		var states = new List<string>();
		data.EventStateChanged += state => states.Add(state + " " + data.CurrentEventId);
		var notifications = 0;
		manager.NotificationUpgraded += () => notifications++;
		// Each tick crosses exactly one boundary. Wednesday 12:00 plus 84 h is Sunday 00:00, the
		// end of the 144 h active span. Plus 2 h is Sunday 02:00, when RewardWaiting ends. Plus 10
		// h is Sunday 12:00, 12 h before Monday, so Preparation begins. Plus 12 h is Monday
		// 2026-03-09, when event 114 starts.
		Tick(TimeSpan.FromHours(84));
		Tick(TimeSpan.FromHours(2));
		Tick(TimeSpan.FromHours(10));
		Tick(TimeSpan.FromHours(12));

		Assert.Equal(new[] { "RewardWaiting 113", "Inactive 113", "Preparation 113", "Active 114" }, states);
		Assert.Equal(4, notifications);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void TimersCountToTheScheduleAndFreeAttemptsResetAtTheServersMidnight()
	{
		Boot(Wednesday);
		var manager = WeeklyEventManager.Instance;
		// From Wednesday 12:00 the event finishes Sunday 00:00 (84 h) and ends 2 h later (86 h).
		// The next event starts Monday 00:00 (108 h). The free attempts reset at the next midnight
		// (12 h).
		Assert.Equal(TimeSpan.FromHours(84), manager.TimeToEventFinished);
		Assert.Equal(TimeSpan.FromHours(86), manager.TimeToEventEnded);
		Assert.Equal(TimeSpan.FromHours(108), manager.TimeToEventStarted);
		Assert.Equal(TimeSpan.FromHours(12), manager.TimeToResetFreeAttempts);
		Assert.Equal(3, manager.FreeAttemptsLeft);

		var meUpdated = 0;
		manager.MeUpdated += () => meUpdated++;
		// 11 h reaches 23:00, short of midnight, so MeUpdated is not raised yet; the next hour
		// crosses Thursday 00:00 and raises it once.
		Tick(TimeSpan.FromHours(11));
		Assert.Equal(0, meUpdated);
		Tick(TimeSpan.FromHours(1));
		Assert.Equal(1, meUpdated);

		// Saturday 23:00: the event finishes at midnight, before another reset matters.
		Tick(TimeSpan.FromHours(71));
		// At Saturday 23:00 the next notification is the finish, one hour away. The next midnight
		// is the finish itself, so no reset is pending.
		Assert.Equal(TimeSpan.FromHours(1), manager.TimeToEventNotification);
		Assert.Equal(TimeSpan.MinValue, manager.TimeToResetFreeAttempts);

		// The finish instant belongs to RewardWaiting, the Preparation start to Preparation.
		Tick(TimeSpan.FromHours(1));
		Assert.Equal(WeeklyEventData.EventStates.RewardWaiting, manager.EventData.EventState);
		Assert.Equal(TimeSpan.MinValue, manager.TimeToResetFreeAttempts);
		Tick(TimeSpan.FromHours(12));
		Assert.Equal(WeeklyEventData.EventStates.Preparation, manager.EventData.EventState);
		// At Sunday 12:00 the next event starts Monday 00:00, 12 h away.
		Assert.Equal(TimeSpan.FromHours(12), manager.TimeToEventStarted);
		Assert.False(manager.NeedShowNotification);
	}

	[Fact]
	public void AConfigWithoutTheEventInstanceIsRejected()
	{
		NewStart.Run();
		var config = Fragment();
		// A complete config fragment loads. ClearLoadedItems empties the loaded items so that the
		// later rejected loads start from nothing.
		Assert.True(WeeklyEventManager.Instance.LoadItems(config));
		WeeklyEventManager.Instance.ClearLoadedItems();

		var notAnObject = Fragment();
		notAnObject["weeklyEvent_instance"] = "2024-01-01 00:00:00";
		var withoutStart = Fragment();
		((Dictionary<string, object>)withoutStart["weeklyEvent_instance"]).Remove("start");
		// Three rejected shapes: the key is missing, its value is a string instead of an object,
		// or the object lacks "start".
		config.Remove("weeklyEvent_instance");
		foreach (var rejected in new[] { config, notAnObject, withoutStart })
		{
			Assert.ThrowsAny<Exception>(() => WeeklyEventManager.Instance.LoadItems(rejected));
		}
	}

	[Fact]
	public void PVPLeagueEndsOnTheDateTickThatReachesItsEnd()
	{
		Boot(Wednesday);
		var scheduler = PVPScheduler.Instance;
		var ended = 0;
		scheduler.LeagueEnded += () => ended++;
		var timers = new List<TimeSpan>();
		scheduler.TimerChanged += timers.Add;
		scheduler.LeagueEndsAt = Wednesday.AddMinutes(1);
		// The date request is forced 10 s before the league ends: Wednesday plus 60 s minus 10 s.
		Assert.Equal(Wednesday.AddSeconds(50), ConfigAndDateLoader.Instance.DateWhenForceRequestDate);

		Tick(TimeSpan.FromSeconds(30));
		Assert.Equal(0, ended);
		// The second 30 s tick reaches the end. It raises LeagueEnded once, clears LeagueEndsAt to
		// MinValue, sets the notification flag and reports a Zero timer. The third tick adds
		// nothing.
		Tick(TimeSpan.FromSeconds(30));
		Assert.Equal(1, ended);
		Assert.Equal(DateTime.MinValue, scheduler.LeagueEndsAt);
		Assert.True(scheduler.NeedShowNotification);
		Tick(TimeSpan.FromSeconds(30));

		Assert.Equal(1, ended);
		Assert.Equal(new[] { TimeSpan.FromSeconds(30), TimeSpan.Zero }, timers);
	}

	[Fact]
	public void LeagueAndEventProgressSurviveANewStart()
	{
		var folder = Boot(Wednesday);
		var leagueEnd = Wednesday.AddDays(2);
		PVPScheduler.Instance.LeagueEndsAt = leagueEnd;
		PVPScheduler.Instance.NeedShowNotification = true;
		var manager = WeeklyEventManager.Instance;
		manager.BarricadeLevelsPassed = 4;
		manager.BarricadeLevelsPassedEventId = 113;
		manager.RememberedTotal = 250;
		manager.EventUnitLocked = false;
		manager.LeaderBoardMenuShown();
		SaveGameService.Instance.SaveUserData("test");

		// Reloads the same save folder one hour later.
		Boot(Wednesday.AddHours(1), folder);
		manager = WeeklyEventManager.Instance;
		Assert.Equal(leagueEnd, PVPScheduler.Instance.LeagueEndsAt);
		Assert.Equal(leagueEnd.AddSeconds(-10), ConfigAndDateLoader.Instance.DateWhenForceRequestDate);
		Assert.True(PVPScheduler.Instance.NeedShowNotification);
		Assert.Equal(4, manager.BarricadeLevelsPassed);
		Assert.Equal(113, manager.BarricadeLevelsPassedEventId);
		Assert.Equal(250, manager.RememberedTotal);
		Assert.False(manager.IsUnitLocked(CreatureTemplate.CreatureType.h_berserker));
		// Clearing EventUnitLocked unlocks h_berserker, while h_lester stays locked.
		Assert.True(manager.IsUnitLocked(CreatureTemplate.CreatureType.h_lester));
		// A fresh boot on this date needs the notification (see the first test). Here it stays off
		// because LeaderBoardMenuShown ran before the save.
		Assert.False(manager.NeedShowNotification);
	}

	/// <summary>
	/// A new start on the server date: the game loads the bundled config (no download) and the date,
	/// then the save.
	/// </summary>
	string Boot(DateTime serverDate, string folder = null)
	{
		// A null folder makes NewStart.Run set up a new folder and return it.
		folder = NewStart.Run(folder);
		NewStart.StartGame(serverDate);
		Assert.True(SaveGame.SaveGameService.Instance.IsLoaded);
		Assert.Equal(serverDate, ConfigAndDateLoader.Instance.NTPBasedDate);
		return folder;
	}

	static void Tick(TimeSpan time)
	{
		// Runs one frame whose delta time is the span in seconds; for example, 84 h is 302400 s.
		PlayerLoop.RunFrame((float)time.TotalSeconds);
	}

	static Dictionary<string, object> Fragment()
	{
		return NewStart.Config();
	}
}
