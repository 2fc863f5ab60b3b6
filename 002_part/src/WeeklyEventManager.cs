/*
 * A singleton drives a weekly leaderboard event by posting JSON commands to a remote service and
 * raising C# events for the UI. A battle runs in two steps. RequestStartEventBattle gets a
 * platform identity proof, then sends "start" and snapshots the player's identity and record.
 * SendEventBattleResults later posts the score using that snapshot and the session token. Every
 * request goes through CoExecuteCommand, which drops a duplicate command name, tracks requests so
 * a reload can abort them, and drives the waiting indicator. Leaderboard data is cached through
 * the local saver, while lock flags, pending reward and notification event ids and daily
 * free-attempt counters go to the server saver; Init must run before any of the change handlers
 * fire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FacebookManager;
using Leaderboards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.Networking;

public class WeeklyEventManager : CommonReader, ISaveable
{
	/// <summary>
	/// Sent as the bid field only in non-Android start and reward requests, next to the Game Center
	/// signature fields.
	/// </summary>
	private const string Bid = "com.torralio.DeadAheadTactics";
	public const int WeeklyEventVersion = 4;
	public const int TopListPositionsAmount = 200;

	/// <summary>
	/// Property names whose values HideSecrets replaces with asterisks before request or response
	/// JSON is logged; a name matches at any depth in the tree.
	/// </summary>
	private static readonly string[] SecretKeys = { "token", "googleIdToken", "fbAccessToken" };

	public enum EventTypes
	{
		CornFarm = 0,
		WallMart,
		Halloween,
		Xmas
	}

	private static WeeklyEventManager instance = new WeeklyEventManager();
	public static WeeklyEventManager Instance => instance;

	/// <summary>
	/// False after ClearLeaderboardCache, so the first RequestLeaderBoardInfo after a reset forces
	/// both the me and the top request; later calls skip me and leave top to its cooldown.
	/// </summary>
	private bool leaderBoardCacheWasRequested;
	/// <summary>
	/// NTP time of the last successful top request; DateTime.MinValue makes the next RequestTop
	/// pass the cooldown check.
	/// </summary>
	private DateTime lastTopRequestDateTime;
	/// <summary>
	/// Session token from the "start" response, sent back with "post" and reset to empty once a
	/// post succeeds.
	/// </summary>
	private string authenticationToken;
	private MeTemplate me;
	private TopListPlayer[] top;
	private Dictionary<FbFriend, TopListPlayer> friendsResults = new Dictionary<FbFriend, TopListPlayer>();
	private int globalKills;
	private int currentPlayerTopPosition;
	private int totalUsers;
	private bool isUnitLocked = true;
	private bool isLesterLocked = true;
	private int barricadeLevelsPassed;
	private int barricadeLevelsPassedEventId;
	/// <summary>
	/// Event id whose reward is still pending; int.MaxValue means none, since no current id
	/// compares equal to it or above it in NeedShowRewardMenu and RequestReward.
	/// </summary>
	private int eventIdForGiveReward;
	/// <summary>
	/// Id of the event whose leaderboard menu was last shown; int.MinValue after cleanup, so it
	/// differs from any current id and the notification shows.
	/// </summary>
	private int eventIdForShowNotification;
	/// <summary>
	/// Event windows are compared against NTP time as half-open ranges, start included and end
	/// excluded; the Halloween start differs between production and non-production builds.
	/// </summary>
	private readonly DateTime startHalloween = Game.IsProduction ? new DateTime(2017, 10, 26, 1, 0, 0) : new DateTime(2017, 10, 19, 1, 0, 0);
	private readonly DateTime endHalloween = new DateTime(2017, 11, 2, 1, 0, 0);
	private readonly DateTime startXmas = new DateTime(2017, 12, 17, 1, 0, 0);
	private readonly DateTime endXmas = new DateTime(2018, 1, 4, 1, 0, 0);
	/// <summary>
	/// Day on which freeAttemptsUsedCount was counted; CheckFreeAttemptsTrackedDate zeroes the
	/// count when the NTP day differs.
	/// </summary>
	private DateTime freeAttemptsTrackedDate;
	private int freeAttemptsUsedCount;
	/// <summary>
	/// Names of commands in flight; CoExecuteCommand ignores a command whose name is already here,
	/// and an empty list makes AllCommandsExecuted true.
	/// </summary>
	private List<string> activeCommands = new List<string>();
	/// <summary>
	/// Requests in flight, kept so CleanupBeforeOnLoad can abort them before a save is loaded.
	/// </summary>
	private List<UnityWebRequest> activeRequestsStorage = new List<UnityWebRequest>();
	/// <summary>
	/// The start* fields are captured when "start" is sent, so the later "post" carries the
	/// identity, alias and attempt from battle start even if the leaderboard login changed
	/// meanwhile.
	/// </summary>
	private string startLocalPlayerGoogleIdToken;
	private string startLocalPlayerId;
	private string startLocalPlayerAlias;
	private MeTemplate startMe;

	/// <summary>
	/// Each event starts with an empty handler, so it can be raised without a null check.
	/// </summary>
	public event Action StartWaitingIndicator = () => { };
	public event Action StopWaitingIndicator = () => { };
	public event Action NotificationUpgraded = () => { };
	public event Action<bool> StartEventBattleAuthorized = (a) => { };
	public event Action StartEventBattleAuthorizeFail = () => { };
	public event Action ResultsSuccessfullySent = () => { };
	public event Action ResultsSendFail = () => { };
	public event Action TopUpdated = () => { };
	public event Action MeUpdated = () => { };
	public event EventReward GiveRewardForParticipationInEvent = (a, b) => { };
	public event Action CloseWeeklyEventMenu = () => { };
	public event Action UnitAvailableForUnlockingChanged = () => { };

	public static WeeklyEventRewardsStorage EventRewards => rewards;
	private static WeeklyEventRewardsStorage rewards = new WeeklyEventRewardsStorage();

	public static WeeklyEventBarricadeLevelsStorage BarricadeLevels => barricadeLevels;
	private static WeeklyEventBarricadeLevelsStorage barricadeLevels = new WeeklyEventBarricadeLevelsStorage();

	/// <summary>
	/// Me.Total at battle start, or 0 when the server gave no total; stored with the server save.
	/// </summary>
	public int RememberedTotal { get; set; }

	public bool EventUnitLocked
	{
		set { isUnitLocked = value; }
	}

	public bool IsLesterLocked
	{
		set { isLesterLocked = value; }
	}

	public delegate void EventReward(int position, int globalKills);

	/// <summary>
	/// The prefix goes to the base reader, and LoadItems fetches its "instance" entry through
	/// GetPrefixedValue.
	/// </summary>
	public WeeklyEventManager() : base("weeklyEvent_")
	{
	}

	/// <summary>
	/// Path is built from prod or test, then /gplay on Android, then rewards for the "reward"
	/// command and top for every other command, including start, post and me.
	/// </summary>
	private string GetURL(bool isRewardRequest)
	{
		return string.Format("https://weekly-event-api.example/{0}{1}/{2}",
			Game.IsProduction ? "prod" : "test", Utils.Platform.IsAndroid ? "/gplay" : string.Empty, isRewardRequest ? "rewards" : "top");
	}

	public void WeeklyEventRewardClaimed()
	{
		// int.MaxValue makes NeedShowRewardMenu false, because it is neither equal to nor below
		// the current event id.
		eventIdForGiveReward = int.MaxValue;
		NotificationUpgraded();
	}

	public void LeaderBoardMenuShown()
	{
		// Marks the current event as seen, which turns off the notification part of
		// NeedShowNotification and blocks NeedShowScreen for this event.
		eventIdForShowNotification = EventData.CurrentEventId;
		NotificationUpgraded();
	}

	public string OnStartEventBattleLocalPlayerAlias => startLocalPlayerAlias;

	#region ISaveable

	void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
	{
		// Leaderboard data goes to the local saver as one JSON object, with a null Top or Me
		// stored as a null token; progress flags and counters below go to the server saver.
		var leaderBoardCache = new JObject
		{
			{ "top", Top == null ? null : JToken.FromObject(Top) },
			{ "globalKills", JToken.FromObject(GlobalKills) },
			{ "position", JToken.FromObject(CurrentPlayerTopPosition) },
			{ "me", Me == null ? null : JToken.FromObject(Me) },
			{ "users", JToken.FromObject(TotalUsers) }
		};
		saverLocal.SaveItem("WeeklyEventManager.LeaderBoardCache", leaderBoardCache);
		saverLocal.SaveItem("WeeklyEventManager.LastTopRequestDateTime", lastTopRequestDateTime);

		saverServer.SaveItem("WeeklyEventManager.EventUnitLocked", isUnitLocked);
		saverServer.SaveItem("WeeklyEventManager.IsLesterLocked", isLesterLocked);
		saverServer.SaveItem("WeeklyEventManager.eventIdForGiveReward", eventIdForGiveReward);
		saverServer.SaveItem("WeeklyEventManager.eventIdForShowNotification", eventIdForShowNotification);
		saverServer.SaveItem("WeeklyEventManager.BarricadeLevelsPassed", barricadeLevelsPassed);
		saverServer.SaveItem("WeeklyEventManager.BarricadeLevelsPassedEventId", barricadeLevelsPassedEventId);
		saverServer.SaveItem("WeeklyEventManager.freeAttemptsTrackedDate", freeAttemptsTrackedDate);
		saverServer.SaveItem("WeeklyEventManager.freeAttemptsUsedCount", freeAttemptsUsedCount);
		saverServer.SaveItem("WeeklyEventManager.LastScreenPresentationDate", LastScreenPresentationDate);
		saverServer.SaveItem("WeeklyEventManager.PresentationsAmount", PresentationsAmount);
		saverServer.SaveItem("WeeklyEventManager.LastScreenPresentationVersion", LastScreenPresentationVersion);
		saverServer.SaveItem("WeeklyEventManager.RememberedTotal", RememberedTotal);
	}

	void ISaveable.CleanupBeforeOnLoad()
	{
		// Resets state to the values OnLoad falls back on, so keys missing from the save leave
		// these defaults in place.
		lastTopRequestDateTime = DateTime.MinValue;
		authenticationToken = string.Empty;
		activeCommands.Clear();
		eventIdForShowNotification = int.MinValue;
		eventIdForGiveReward = int.MaxValue;
		startLocalPlayerGoogleIdToken = string.Empty;
		startLocalPlayerId = string.Empty;
		startLocalPlayerAlias = string.Empty;
		RememberedTotal = 0;

		// Aborting makes each pending CoExecuteCommand coroutine hit its "Request aborted" branch
		// and exit without invoking callbacks.
		foreach (var activeRequest in activeRequestsStorage)
		{
			activeRequest.Abort();
		}

		activeRequestsStorage.Clear();
		// Also raises MeUpdated and TopUpdated so listening UI drops the old data.
		ClearLeaderboardCache();
	}

	void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
	{
		// Presentation date and count are restored only when the saved presentation version equals
		// WeeklyEventVersion; otherwise both keep their current values.
		LastScreenPresentationVersion = loaderServer.LoadItem("WeeklyEventManager.LastScreenPresentationVersion", 0);

		// временный хак чтобы не приставали баннером и странным экраном из-за старых сейвов
		if (LastScreenPresentationVersion == WeeklyEventVersion)
		{
			LastScreenPresentationDate = loaderServer.LoadItem("WeeklyEventManager.LastScreenPresentationDate", DateTime.MaxValue);
			PresentationsAmount = loaderServer.LoadItem("WeeklyEventManager.PresentationsAmount", 0);
		}

		// Key spelled with "WeeklyEvents", read only as the fallback when the newer
		// eventIdForGiveReward key is absent: true marks a reward pending for the current event.
		var anyZombiesKilled = loaderServer.LoadItem("WeeklyEventsManager.anyZombiesKilled", false);
		eventIdForGiveReward = loaderServer.LoadItem("WeeklyEventManager.eventIdForGiveReward", anyZombiesKilled ? EventData.CurrentEventId : int.MaxValue);

		// якщо ф людини встановлена БД версія до 3.3, то зберігається eventIdForShowNotification, в іншому випадку зберігається вручну
		var lastStoredEventId = loaderServer.LoadItem("WeeklyEventsManager.lastEventId", int.MinValue);
		// Falls back to the legacy lastEventId key, and to int.MinValue when neither key exists.
		eventIdForShowNotification = loaderServer.LoadItem("WeeklyEventManager.eventIdForShowNotification", lastStoredEventId > int.MinValue ? lastStoredEventId : int.MinValue);

		lastTopRequestDateTime = loaderLocal.LoadItem("WeeklyEventManager.LastTopRequestDateTime", DateTime.MinValue);
		// Every cache key is optional; a missing key leaves the value ClearLeaderboardCache set
		// during cleanup.
		var leaderBoardCache = loaderLocal.LoadItem("WeeklyEventManager.LeaderBoardCache", new JObject());
		if (leaderBoardCache.TryGetValue("top", out var token))
		{
			Top = token.ToObject<TopListPlayer[]>();
		}

		if (leaderBoardCache.TryGetValue("globalKills", out token))
		{
			GlobalKills = token.ToObject<int>();
		}

		if (leaderBoardCache.TryGetValue("position", out token))
		{
			CurrentPlayerTopPosition = token.ToObject<int>();
		}

		if (leaderBoardCache.TryGetValue("me", out token))
		{
			Me = token.ToObject<MeTemplate>();
		}

		if (leaderBoardCache.TryGetValue("users", out token))
		{
			TotalUsers = token.ToObject<int>();
		}

		barricadeLevelsPassed = loaderServer.LoadItem("WeeklyEventManager.BarricadeLevelsPassed", 0);
		barricadeLevelsPassedEventId = loaderServer.LoadItem("WeeklyEventManager.BarricadeLevelsPassedEventId", 0);

		isUnitLocked = loaderServer.LoadItem("WeeklyEventManager.EventUnitLocked", true);
		isLesterLocked = loaderServer.LoadItem("WeeklyEventManager.IsLesterLocked", true);
		freeAttemptsTrackedDate = loaderServer.LoadItem("WeeklyEventManager.freeAttemptsTrackedDate", DateTime.MinValue);
		freeAttemptsUsedCount = loaderServer.LoadItem("WeeklyEventManager.freeAttemptsUsedCount", 0);

		RememberedTotal = loaderServer.LoadItem("WeeklyEventManager.RememberedTotal", 0);
	}

	#endregion

	/// <summary>
	/// Compares day parts only; the DateTime.MinValue default never matches a real day, so the
	/// first check after a fresh load zeroes the count and raises MeUpdated.
	/// </summary>
	private void CheckFreeAttemptsTrackedDate()
	{
		if (ConfigAndDateLoader.Instance.NTPBasedDate.Date != freeAttemptsTrackedDate)
		{
			freeAttemptsUsedCount = 0;
			freeAttemptsTrackedDate = ConfigAndDateLoader.Instance.NTPBasedDate.Date;
			MeUpdated();
		}
	}

	/// <summary>
	/// Disposes the previous event data before LoadItems builds a new one, so the old instance
	/// stops driving OnEventStateChanged.
	/// </summary>
	public override void ClearLoadedItems()
	{
		if (EventData != null)
		{
			EventData.Dispose();
		}

		EventData = null;
	}

	public override bool LoadItems(Dictionary<string, object> dict)
	{
		// Throws when the config lacks the event entry, which stops the load instead of leaving
		// EventData null.
		var eventDict = GetPrefixedValue(dict, "instance") as Dictionary<string, object>;
		if (eventDict == null)
		{
			throw new Exception("Event data not found! Check tab \"GlobalEvent\" in WebConfig!");
		}

		EventData = new WeeklyEventData(eventDict);
		// State changes of the freshly loaded event data feed OnEventStateChanged, which refreshes
		// notifications and may clear the cache.
		EventData.EventStateChanged += OnEventStateChanged;

		return true;
	}

	public WeeklyEventData EventData { get; private set; }
	public int PresentationsAmount { get; set; }
	public DateTime LastScreenPresentationDate
	{
		get; set;
	}

	public int LastScreenPresentationVersion { get; set; }

	/// <summary>
	/// All five must hold: the feature is unlocked, NTP time is inside the Xmas window, this
	/// event's menu has not been shown, the screen was not already presented today, and the event
	/// is Active or Preparing.
	/// </summary>
	public bool NeedShowScreen
		=> IsFeatureAvailable
		&& ItsTimeToXmas()
		&& (eventIdForShowNotification != EventData.CurrentEventId)
		&& (ConfigAndDateLoader.Instance.NTPBasedDate.Date != LastScreenPresentationDate)
		&& (EventData.EventState == WeeklyEventData.EventStates.Active
		|| EventData.EventState == WeeklyEventData.EventStates.Preparation);

	public bool ItsTimeToHalloween()
	{
		return ConfigAndDateLoader.Instance.NTPBasedDate >= startHalloween && ConfigAndDateLoader.Instance.NTPBasedDate < endHalloween;
	}

	public bool ItsTimeToXmas()
	{
		return ConfigAndDateLoader.Instance.NTPBasedDate >= startXmas && ConfigAndDateLoader.Instance.NTPBasedDate < endXmas;
	}

	/// <summary>
	/// Only the four Xmas creature types return true.
	/// </summary>
	public bool IsXmasZombie(CreatureTemplate.CreatureType creatureType)
	{
		switch (creatureType)
		{
			case CreatureTemplate.CreatureType.z_xmasCop:
			case CreatureTemplate.CreatureType.z_xmasNaked:
			case CreatureTemplate.CreatureType.z_xmasNakedRun:
			case CreatureTemplate.CreatureType.z_xmasGirl:
				return true;

			default:
				return false;
		}
	}

	/// <summary>
	/// True when a reward is pending for the current event and it has left Active and
	/// RewardWaiting, or when the pending reward belongs to an earlier event. Example: pending id 5
	/// and current id 6 gives true in any state; int.MaxValue gives false.
	/// </summary>
	public bool NeedShowRewardMenu => ((EventData.EventState != WeeklyEventData.EventStates.Active &&
										EventData.EventState != WeeklyEventData.EventStates.RewardWaiting &&
										eventIdForGiveReward == EventData.CurrentEventId) || eventIdForGiveReward < EventData.CurrentEventId);

	/// <summary>
	/// Adds the unseen-and-Active case to the reward case, so a running event shows a badge until
	/// LeaderBoardMenuShown records its id.
	/// </summary>
	public bool NeedShowNotification => NeedShowRewardMenu || (eventIdForShowNotification != EventData.CurrentEventId && EventData.EventState == WeeklyEventData.EventStates.Active);

	public MeTemplate StartMe => startMe;

	/// <summary>
	/// Setter only stores and logs; callers raise MeUpdated themselves where needed.
	/// </summary>
	public MeTemplate Me
	{
		get => me;
		set
		{
			me = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.MeUpdated at {1}\nto {0}</color>\n", me == null ? null : JObject.FromObject(me), DateTime.Now);
		}
	}

	public Dictionary<FbFriend, TopListPlayer> FbFriendsResults
	{
		get => friendsResults;
		set => friendsResults = value;
	}

	/// <summary>
	/// Like Me, setting Top does not raise TopUpdated; RequestTop and ClearLeaderboardCache raise
	/// it explicitly.
	/// </summary>
	public TopListPlayer[] Top
	{
		get => top;
		set
		{
			top = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.TopUpdated at {1}\nto {0}</color>\n", top == null ? null : JArray.FromObject(top), DateTime.Now);
		}
	}

	public int GlobalKills
	{
		get => globalKills;
		set
		{
			globalKills = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.GlobalKillsUpdated at {1}\nto {0}</color>\n", globalKills, DateTime.Now);
		}
	}

	public int TotalUsers
	{
		get => totalUsers;
		set
		{
			totalUsers = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.TotalUsersUpdated at {1}\nto {0}</color>\n", totalUsers, DateTime.Now);
		}
	}

	public int CurrentPlayerTopPosition
	{
		get => currentPlayerTopPosition;
		set
		{
			currentPlayerTopPosition = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.CurrentPlayerTopPositionUpdated at {1}\nto {0}</color>\n", currentPlayerTopPosition, DateTime.Now);
		}
	}

	public int BarricadeLevelsPassed
	{
		get => barricadeLevelsPassed;
		set
		{
			barricadeLevelsPassed = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.BarricadeLevelsPassedUpdated at {1}\nto {0}</color>\n", barricadeLevelsPassed, DateTime.Now);
		}
	}

	public int BarricadeLevelsPassedEventId
	{
		get => barricadeLevelsPassedEventId;
		set
		{
			barricadeLevelsPassedEventId = value;
			Debug.LogFormat("<color=purple>WeeklyEventManager.BarricadeLevelsPassedEventIdUpdated at {1}\nto {0}</color>\n", barricadeLevelsPassedEventId, DateTime.Now);
		}
	}

	/// <summary>
	/// Can go negative, since each successful start increments freeAttemptsUsedCount even past
	/// FreeAttemptsPerDay. Example: 3 per day and 4 starts gives -1.
	/// </summary>
	public int FreeAttemptsLeft => EventData.FreeAttemptsPerDay - freeAttemptsUsedCount;

	/// <summary>
	/// Returns TimeSpan.MinValue as "not available" outside Active or when the event's finish
	/// notification comes before midnight. Example: at 22:30 NTP time, 1:30 is left today; a 1:00
	/// notification time yields MinValue, while 3:00 yields 1:30.
	/// </summary>
	public TimeSpan TimeToResetFreeAttempts
	{
		get
		{
			var notAvailable = TimeSpan.MinValue;
			if (EventData.EventState != WeeklyEventData.EventStates.Active)
			{
				return notAvailable;
			}

			var timeLeftToday = ConfigAndDateLoader.Instance.NTPBasedDate.AddDays(1).Date - ConfigAndDateLoader.Instance.NTPBasedDate;
			return EventData.TimeToEventFinishedNotification <= timeLeftToday ? notAvailable : timeLeftToday;
		}
	}

	/// <summary>
	/// Any state change refreshes badges and unlock availability; the cache is dropped on entering
	/// Preparation or once the current event id passes the last shown one, so old standings never
	/// show for a new event.
	/// </summary>
	private void OnEventStateChanged(WeeklyEventData.EventStates state)
	{
		NotificationUpgraded();
		UnitAvailableForUnlockingChanged();

		if (state == WeeklyEventData.EventStates.Preparation || EventData.CurrentEventId > eventIdForShowNotification)
		{
			ClearLeaderboardCache();
		}
	}

	/// <summary>
	/// Resetting leaderBoardCacheWasRequested makes the next RequestLeaderBoardInfo force fresh me
	/// and top requests.
	/// </summary>
	private void ClearLeaderboardCache()
	{
		leaderBoardCacheWasRequested = false;
		Top = null;
		GlobalKills = 0;
		CurrentPlayerTopPosition = 0;
		Me = null;
		TotalUsers = 0;
		MeUpdated();
		TopUpdated();
	}

	/// <summary>
	/// Call once at startup; each call adds another set of subscriptions.
	/// </summary>
	public void Init()
	{
		LeaderboardService.Instance.AuthenticationChanged += GameCenter_AuthenticationChanged;
		ConfigAndDateLoader.Instance.Loaded += Instance_Loaded;
		SaveGameService.Instance.LoadedMultiple += OnSaveLoaded;
		ConfigAndDateLoader.Instance.NTPDateChanged += OnNTPDateChanged;
	}

	private void OnSaveLoaded()
	{
		// A loaded save may carry an old tracked date, so the daily counter is checked right after
		// loading.
		CheckFreeAttemptsTrackedDate();
	}

	private void OnNTPDateChanged(DateTime obj)
	{
		CheckFreeAttemptsTrackedDate();
	}

	private void Instance_Loaded()
	{
		// Friend list changes are watched only after the config has loaded.
		FacebookManager.FbFriends.FriendListStateChanged += FbFriends_FriendListStateChanged;
	}

	private void FbFriends_FriendListStateChanged(bool hasList)
	{
		// Forgetting the last request time lets the next top request bypass the cooldown and
		// refresh friends' results.
		lastTopRequestDateTime = DateTime.MinValue;
	}

	/// <summary>
	/// Does nothing until the menu system and the weekly event menu getter exist; otherwise it
	/// always clears the cache, and refetches only when the player is signed in and that menu is
	/// showing.
	/// </summary>
	private void GameCenter_AuthenticationChanged()
	{
		if (MenuManager.Instance == null)
		{
			return;
		}

		var menu = MenuManager.Instance.FindMenuGetter(typeof(WeeklyEventMenu));
		if (menu == null)
		{
			return;
		}

		ClearLeaderboardCache();
		if (LeaderboardService.Instance.IsAuthenticated && menu.GetMenu(MenuManager.MenuPriority.Normal).IsShowing)
		{
			RequestLeaderBoardInfo();
		}
	}

	public void RequestLeaderBoardInfo()
	{
		// Both requests are forced only on the first call after a cache reset; later calls skip me
		// entirely and let top respect its cooldown.
		RequestMe(!leaderBoardCacheWasRequested);
		RequestTop(!leaderBoardCacheWasRequested);
		leaderBoardCacheWasRequested = true;
	}

	/// <summary>
	/// Only the berserker and Lester units can be locked by the event; any other unit reports
	/// unlocked.
	/// </summary>
	public bool IsUnitLocked(CreatureTemplate.CreatureType unit)
	{
		switch (unit)
		{
			case CreatureTemplate.CreatureType.h_berserker:
				return isUnitLocked;

			case CreatureTemplate.CreatureType.h_lester:
				return isLesterLocked;

			default:
				return false;
		}
	}

	/// <summary>
	/// Berserker unlocking needs the Halloween window, Lester the Xmas window, and both need the
	/// feature unlocked and an Active event.
	/// </summary>
	public bool IsUnitAvailableForUnlocking(CreatureTemplate.CreatureType unit)
	{
		switch (unit)
		{
			case CreatureTemplate.CreatureType.h_berserker:
				return IsFeatureAvailable && ItsTimeToHalloween() && EventData.EventState == WeeklyEventData.EventStates.Active;

			case CreatureTemplate.CreatureType.h_lester:
				return IsFeatureAvailable && ItsTimeToXmas() && EventData.EventState == WeeklyEventData.EventStates.Active;

			default:
				return false;
		}
	}

	/// <summary>
	/// Always false on the Windows Store platform; elsewhere the player's total earned stars must
	/// reach the config threshold.
	/// </summary>
	public bool IsFeatureAvailable
	{
		get
		{
			if (Utils.Platform.IsWSA)
			{
				return false;
			}

			var totalStars = MissionsStorage.Instance.GetTotalEarnedStars();
			var starsNeeded = WebConfigParams.Instance.WeeklyEventsUnlockStars;
			return totalStars >= starsNeeded;
		}
	}

	/// <summary>
	/// Layout is player level followed by unit and rank pairs. Example: level 12 with two units
	/// gives 5 entries [12, u0, r0, u1, r1]; a unit that is neither a human person nor an item gets
	/// rank -1, and a person without an upgrade record gets 0.
	/// </summary>
	private int[] GetBattleDeckInfo()
	{
		var deck = UnitsManager.Instance.UnitsSelectedForBattle.ToList();
		var result = new int[1 + deck.Count * 2];
		result[0] = RankStorage.Instance.PlayerLevel;
		for (var i = 0; i < deck.Count; i++)
		{
			result[i * 2 + 1] = (int)deck[i];

			int upgradeRank;
			if (UnitsManager.IsHumanPerson(deck[i]))
			{
				var record = UnitUpgradeManager.Instance.GetRecord(deck[i]);
				upgradeRank = record == null ? 0 : record.CurrentRank;
			}
			else
			{
				if (UnitsManager.IsHumanItem(deck[i]))
				{
					upgradeRank = BattleItemUpgradeManager.Instance.GetCurrentLevel(deck[i]);
				}
				else
				{
					upgradeRank = -1;
				}
			}

			result[i * 2 + 2] = upgradeRank;
		}

		return result;
	}

	public TimeSpan TimeToEventNotification => EventData.TimeToEventFinishedNotification;

	public System.TimeSpan TimeToEventStarted => EventData.TimeToEventStarted;

	public System.TimeSpan TimeToEventFinished => EventData.TimeToEventFinished;

	public System.TimeSpan TimeToEventEnded => EventData.TimeToEventEnded;

	public bool AllCommandsExecuted => activeCommands.Count == 0;

	/// <summary>
	/// 401 and 403 share the access-denied text and 500 and 503 share the server-error text; any
	/// other code shows the unknown-error text with the code appended.
	/// </summary>
	private void ShowErrorNativeAlert(long responseCode)
	{
		const int codeBadRequest = 400;
		const int codeUnauthorized = 401;
		const int codeAccessDenied = 403;
		const int codeNotFound = 404;
		const int codeInternalServerError = 500;
		const int codeServiceTemporarilyUnavailable = 503;

		switch (responseCode)
		{
			case codeBadRequest:
				NativeAlert.Instance.Show(LocalizationManager.Instance.Get("weeklyevent.menu.badRequest"));
				break;

			case codeUnauthorized:
			case codeAccessDenied:
				NativeAlert.Instance.Show(LocalizationManager.Instance.Get("weeklyevent.menu.accessDenied"));
				break;

			case codeNotFound:
				NativeAlert.Instance.Show(LocalizationManager.Instance.Get("weeklyevent.menu.dataNotFound"));
				break;

			case codeInternalServerError:
			case codeServiceTemporarilyUnavailable:
				NativeAlert.Instance.Show(LocalizationManager.Instance.Get("weeklyevent.menu.serverError"));
				break;

			default:
				NativeAlert.Instance.Show($"{LocalizationManager.Instance.Get("weeklyevent.menu.unknownError")} Response code: {responseCode}");
				break;
		}
	}

	private static string HideSecrets(JToken json)
	{
		// Works on a deep clone so the logged copy is masked while the real request and response
		// keep their values; the matches are collected with ToList before assignment so the tree
		// is not changed during enumeration.
		var copy = (JContainer)json.DeepClone();
		foreach (var property in copy.Descendants().OfType<JProperty>().Where(p => SecretKeys.Contains(p.Name)).ToList())
		{
			property.Value = "***";
		}

		return copy.ToString();
	}

	/// <summary>
	/// Outcomes: a duplicate command name or an aborted request returns with no callback; a body
	/// that is not a JSON object calls badRequestCallback even on status 200; status 200 calls the
	/// success callback; any other status calls badRequestCallback with the code.
	/// </summary>
	private IEnumerator CoExecuteCommand(CommandTemplate cmdTmpl, Action<JObject> successfullyExecutedCallback = null, Action<long> badRequestCallback = null)
	{
		if (activeCommands.Contains(cmdTmpl.Cmd))
		{
			yield break;
		}

		// Null members are omitted, so each command sends only the Auth and Data fields it set;
		// for example an Android start carries googleIdToken but no id, url or sig.
		var jsonString = JsonConvert.SerializeObject(cmdTmpl, new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore
		});
		var jsonByteString = Encoding.UTF8.GetBytes(jsonString);
		Debug.LogFormat("<color=purple>WeeklyEventManager.{0}</color>\n<color=purple>Request text:\n{1}</color>", cmdTmpl.Cmd, HideSecrets(JToken.Parse(jsonString)));

		using (var request = new UnityWebRequest(GetURL(cmdTmpl.Cmd.Equals("reward")), "POST"))
		{
			request.downloadHandler = new DownloadHandlerBuffer();
			request.uploadHandler = new UploadHandlerRaw(jsonByteString)
			{
				contentType = "application/json"
			};

			// Registered before yielding so a repeated call with the same name is dropped while
			// this one runs and a reload can abort it.
			activeCommands.Add(cmdTmpl.Cmd);
			StartWaitingIndicator();
			activeRequestsStorage.Add(request);

			yield return request.SendWebRequest();

			// Removed before the callbacks run, so a callback may start the same command again;
			// the indicator stops only when the last command in flight finishes.
			activeCommands.Remove(cmdTmpl.Cmd);
			activeRequestsStorage.Remove(request);
			if (activeCommands.Count == 0)
			{
				StopWaitingIndicator();
			}

			// An abort is recognised by the exact error text UnityWebRequest reports for it.
			if (request.isNetworkError && request.error.Equals("Request aborted"))
			{
				Debug.LogWarningFormat("Request was aborted. Error: {0}. ResponseCode: {1}. ResponseText: {2}", request.error, request.responseCode, request.downloadHandler.text);
				yield break;
			}

			JObject response = new JObject();
			try
			{
				response = JObject.Parse(request.downloadHandler.text);
				Debug.LogFormat("<color=purple>WeeklyEventManager.{0}</color>\n<color=purple>Response text:\n{1}</color>", cmdTmpl.Cmd, HideSecrets(response));
			}
			catch (JsonReaderException)
			{
				Debug.LogErrorFormat("Got response is not JObject. Response: {0}", request.downloadHandler.text);
				if (badRequestCallback != null) badRequestCallback(request.responseCode);
				yield break;
			}

			if (request.responseCode == 200)
			{
				successfullyExecutedCallback?.Invoke(response);
			}
			else
			{
				if (badRequestCallback != null) badRequestCallback(request.responseCode);
			}
		}
	}

	public void SendEventBattleResults(int zombiesKilled)
	{
		// Marks the current event's reward as pending when a reward was already pending or this
		// battle killed at least one zombie. Example: nothing pending and 0 kills leaves
		// int.MaxValue.
		if (eventIdForGiveReward < int.MaxValue || zombiesKilled > 0)
		{
			eventIdForGiveReward = EventData.CurrentEventId;
		}

		if (startMe == null)
		{
			// Without a start snapshot an empty MeTemplate is used, so the attempt sent as seq is
			// 0.
			startMe = new MeTemplate();
		}

		var sendRequest = new CommandTemplate
		{
			Cmd = "post",
			Auth = new Auth
			{
				Id = Utils.Platform.IsAndroid ? null : startLocalPlayerId,
				GoogleIdToken = Utils.Platform.IsAndroid ? startLocalPlayerGoogleIdToken : null,
				Token = authenticationToken
			},
			Data = new Data
			{
				Nick = startLocalPlayerAlias,
				Seq = startMe.Attempt,
				Score = zombiesKilled,
				Deck = GetBattleDeckInfo()
			}
		};
		// Outside production the server is asked not to ban the sender.
		if (!Game.IsProduction)
		{
			sendRequest.Data.DontBan = true;
		}

		// Updates the cache only if the player is still signed in, but clears the session token
		// either way so it is not sent with a later post.
		Action<JObject> successCallback = jObj =>
		{
			if (LeaderboardService.Instance.IsAuthenticated)
			{
				if (jObj.TryGetValue("globalKills", out var token))
				{
					GlobalKills = token.ToObject<int>();
				}

				if (jObj.TryGetValue("top", out token))
				{
					Top = token.ToObject<TopListPlayer[]>();
				}

				if (jObj.TryGetValue("position", out token))
				{
					CurrentPlayerTopPosition = token.ToObject<int>();
				}

				if (jObj.TryGetValue("me", out token))
				{
					Me = token.ToObject<MeTemplate>();
				}

				if (jObj.TryGetValue("users", out token))
				{
					TotalUsers = token.ToObject<int>();
				}
			}

			authenticationToken = string.Empty;

			ResultsSuccessfullySent();
		};

		// A failed post shows an alert and raises ResultsSendFail; the token is kept in that case.
		Action<long> failureCallback = responseCode =>
		{
			ShowErrorNativeAlert(responseCode);
			ResultsSendFail();
		};

		Game.Instance.StartCoroutine(CoExecuteCommand(sendRequest, successCallback, failureCallback));
	}

	public void RequestStartEventBattle()
	{
		// Starting needs an Active event and a signed-in leaderboard; otherwise nothing is
		// requested and no event is raised.
		if (EventData.EventState != WeeklyEventData.EventStates.Active || !LeaderboardService.Instance.IsAuthenticated)
		{
			Debug.LogWarning("Invalid try start event battle.");
			return;
		}

		// Google Play Games only fetches an ID token and passes null signature fields; Game Center
		// subscribes a handler that removes itself when the signature arrives.
		if (LeaderboardService.Instance.IsGooglePlayGames)
		{
			(LeaderboardService.Instance.Leaderboard as Leaderboards.GooglePlayGames).GetIdToken(token =>
			{
				OnVerificationSignatureGenerated(!string.IsNullOrEmpty(token), null, null, null, 0);
			});
		}
		else if (LeaderboardService.Instance.IsGameCenter)
		{
			var gc = LeaderboardService.Instance.Leaderboard as IGameCenter;
			gc.IdentityVerificationSignatureGeneratedIos += OnVerificationSignatureGenerated;
			gc.GenerateIdentityVerificationSignature();
		}
	}

	/// <summary>
	/// Unsubscribes first so a later start does not run this handler twice; Me is made non-null
	/// even on failure so its attempt can be read.
	/// </summary>
	private void OnVerificationSignatureGenerated(bool success, string publicKeyUrl, string signatureBase64, string saltBase64, ulong timestamp)
	{
		var leaderboard = LeaderboardService.Instance.Leaderboard;
		if (LeaderboardService.Instance.IsGameCenter)
		{
			(leaderboard as IGameCenter).IdentityVerificationSignatureGeneratedIos -= OnVerificationSignatureGenerated;
		}

		Me = Me ?? new MeTemplate();

		if (!success)
		{
			Debug.LogError("IdentityVerificationSignature error");
			StartEventBattleAuthorizeFail();
			return;
		}

		var sendRequest = new CommandTemplate
		{
			Cmd = "start",
			Auth = new Auth
			{
				Id = Utils.Platform.IsAndroid ? null : leaderboard.LocalPlayerId,
				Url = Utils.Platform.IsAndroid ? null : publicKeyUrl,
				Sig = Utils.Platform.IsAndroid ? null : signatureBase64,
				Slt = Utils.Platform.IsAndroid ? null : saltBase64,
				Ts = Utils.Platform.IsAndroid ? (ulong?)null : timestamp,
				Bid = Utils.Platform.IsAndroid ? null : Bid,
				FbAccessToken = string.IsNullOrEmpty(FacebookManager.FbLogin.AccessToken) ? null : FacebookManager.FbLogin.AccessToken,
				GoogleIdToken = Utils.Platform.IsAndroid ? (leaderboard as Leaderboards.GooglePlayGames).IdToken : null
			},
			Data = new Data
			{
				Seq = Me.Attempt,
			}
		};

		// Cloned so the local Attempt increment and later server updates to Me leave the snapshot
		// unchanged; every member is a value type, so a shallow copy is enough.
		startMe = Me.GetClone();
		startLocalPlayerAlias = leaderboard.LocalPlayerAlias;
		startLocalPlayerId = leaderboard.LocalPlayerId;
		RememberedTotal = Me.Total ?? 0;
		if (LeaderboardService.Instance.IsGooglePlayGames)
		{
			startLocalPlayerGoogleIdToken = (leaderboard as Leaderboards.GooglePlayGames).IdToken;
		}

		Action<JObject> successCallback = jObject =>
		{
			if (jObject.TryGetValue("token", out var token))
			{
				authenticationToken = token.ToObject<string>();
			}

			// Increments before comparing, so the argument says whether this battle still fits the
			// daily free quota. Example: 3 per day with 2 used becomes 3 and gives true; the next
			// start becomes 4 and gives false.
			StartEventBattleAuthorized(++freeAttemptsUsedCount <= EventData.FreeAttemptsPerDay);
			
			if (leaderboard.IsAuthenticated)
			{
				// Keeps the local attempt in step with the server, so the next start sends the
				// following seq without a fresh me request.
				Me.Attempt++;
				Debug.LogFormat("<color=purple>Attempts incremented after start request. Current value = {0}</color>", Me.Attempt);
			}
		};

		Action<long> failureCallback = responseCode =>
		{
			// 400 forces a me refresh to resync the attempt counter; 403 drops cached standings
			// and any pending reward before the alert; every failure ends with
			// StartEventBattleAuthorizeFail.
			switch (responseCode)
			{
				case 400:
					RequestMe(true);
					break;
				case 403:
					ClearLeaderboardCache();
					eventIdForGiveReward = int.MaxValue;
					ShowErrorNativeAlert(responseCode);
					break;
				default:
					ShowErrorNativeAlert(responseCode);
					break;
			}

			StartEventBattleAuthorizeFail();
		};

		Game.Instance.StartCoroutine(CoExecuteCommand(sendRequest, successCallback, failureCallback));
	}

	public void RequestReward()
	{
		// Same condition as NeedShowRewardMenu; when it is false or the leaderboard is neither
		// platform, nothing is sent.
		if ((
				EventData.EventState != WeeklyEventData.EventStates.Active &&
				EventData.EventState != WeeklyEventData.EventStates.RewardWaiting &&
				eventIdForGiveReward == EventData.CurrentEventId) || eventIdForGiveReward < EventData.CurrentEventId)
		{
			if (LeaderboardService.Instance.IsGooglePlayGames)
			{
				(LeaderboardService.Instance.Leaderboard as Leaderboards.GooglePlayGames).GetIdToken(token =>
				{
					OnRewardVerificationSignatureGenerated(!string.IsNullOrEmpty(token), null, null, null, 0);
				});
			}
			else if (LeaderboardService.Instance.IsGameCenter)
			{
				var gc = LeaderboardService.Instance.Leaderboard as IGameCenter;
				gc.IdentityVerificationSignatureGeneratedIos += OnRewardVerificationSignatureGenerated;
				gc.GenerateIdentityVerificationSignature();
			}
		}
	}

	private void OnRewardVerificationSignatureGenerated(bool success, string publicKeyUrl, string signatureBase64, string saltBase64, ulong timestamp)
	{
		var leaderboard = LeaderboardService.Instance.Leaderboard;
		if (LeaderboardService.Instance.IsGameCenter)
		{
			(leaderboard as IGameCenter).IdentityVerificationSignatureGeneratedIos -= OnRewardVerificationSignatureGenerated;
		}

		// A failed signature only logs here, with no UI event raised.
		if (!success)
		{
			Debug.LogError("IdentityVerificationSignature error");
			return;
		}

		var sendRequest = new CommandTemplate
		{
			Cmd = "reward",
			Auth = new Auth
			{
				Id = Utils.Platform.IsAndroid ? null : leaderboard.LocalPlayerId,
				Url = Utils.Platform.IsAndroid ? null : publicKeyUrl,
				Sig = Utils.Platform.IsAndroid ? null : signatureBase64,
				Slt = Utils.Platform.IsAndroid ? null : saltBase64,
				Ts = Utils.Platform.IsAndroid ? (ulong?)null : timestamp,
				Bid = Utils.Platform.IsAndroid ? null : Bid,
				GoogleIdToken = Utils.Platform.IsAndroid ? (leaderboard as Leaderboards.GooglePlayGames).IdToken : null
			},
			Data = new Data
			{
				EventId = eventIdForGiveReward
			}
		};

		Action<JObject> successCallback = jObject =>
		{
			// Missing fields are reported as position 0 and 0 kills.
			int position = 0;
			int kills = 0;

			if (jObject.TryGetValue("position", out var token))
			{
				position = token.ToObject<int>();
			}

			if (jObject.TryGetValue("globalKills", out token))
			{
				kills = token.ToObject<int>();
			}

			GiveRewardForParticipationInEvent(position, kills);
			UnitAvailableForUnlockingChanged();
		};

		Action<long> failureCallback = responseCode =>
		{
			ShowErrorNativeAlert(responseCode);
			CloseWeeklyEventMenu();
		};

		Game.Instance.StartCoroutine(CoExecuteCommand(sendRequest, successCallback, failureCallback));
	}

	private void RequestTop(bool force)
	{
		// Skipped during Preparation, and within the config cooldown unless forced. Example: a
		// five-minute cooldown with the last success three minutes ago skips an unforced call.
		if (EventData.EventState == WeeklyEventData.EventStates.Preparation || (ConfigAndDateLoader.Instance.NTPBasedDate - lastTopRequestDateTime < WebConfigParams.Instance.WeeklyEventsTopRequestCooldown && !force))
		{
			return;
		}

		var sendRequest = new CommandTemplate
		{
			Cmd = "top",
			Data = new Data
			{
				Id = Utils.Platform.IsAndroid ? null : LeaderboardService.Instance.Leaderboard.LocalPlayerId,
				GoogleIdToken = Utils.Platform.IsAndroid && LeaderboardService.Instance.IsAuthenticated ? (LeaderboardService.Instance.Leaderboard as Leaderboards.GooglePlayGames).IdToken : null,
			}
		};

		Action<JObject> successCallback = jObject =>
		{
			if (jObject.TryGetValue("top", out var token))
			{
				Top = token.ToObject<TopListPlayer[]>();
			}

			if (jObject.TryGetValue("position", out token))
			{
				CurrentPlayerTopPosition = token.ToObject<int>();
			}

			if (jObject.TryGetValue("globalKills", out token))
			{
				GlobalKills = token.ToObject<int>();
			}

			if (jObject.TryGetValue("users", out token))
			{
				TotalUsers = token.ToObject<int>();
			}

			TopUpdated();
			// The cooldown clock advances only on success, so a failed request can be retried
			// right away.
			lastTopRequestDateTime = ConfigAndDateLoader.Instance.NTPBasedDate;
			// Every successful top request is followed by a friends request, which returns early
			// unless Facebook is logged in.
			RequestFBFriendsResults(FacebookManager.FbFriends.Friends);
		};

		Action<long> failureCallback = responseCode =>
		{
			ShowErrorNativeAlert(responseCode);
		};

		Game.Instance.StartCoroutine(CoExecuteCommand(sendRequest, successCallback, failureCallback));
	}

	public void RequestFBFriendsResults(IEnumerable<FbFriend> friends)
	{
		if (FacebookManager.FbLogin.State != FbLogin.LoginState.LoggedIn || EventData.EventState == WeeklyEventData.EventStates.Preparation)
		{
			return;
		}

		// The player's own Facebook id is appended so their result comes back with the friends'.
		var friendsIds = friends.Select(x => x.Id).ToList();
		friendsIds.Add(FacebookManager.FbLogin.UserId);

		var sendRequest = new CommandTemplate
		{
			Cmd = "getFBFriendsResults",
			Data = new Data
			{
				Fbids = friendsIds.ToArray()
			}
		};

		Action<JObject> successCallback = jObject =>
		{
			// Without a friendsResults field the previous dictionary is kept; otherwise it is
			// rebuilt from friends that have an entry, plus the player as a new FbFriend, and
			// reordered by descending score.
			if (jObject.TryGetValue("friendsResults", out var results))
			{
				friendsResults.Clear();
				for (var i = 0; i < friends.Count(); i++)
				{
					var playerResult = results[friends.ElementAt(i).Id];
					if (playerResult != null)
					{
						friendsResults.Add(friends.ElementAt(i), playerResult.ToObject<TopListPlayer>());
					}
				}

				var me = results[FacebookManager.FbLogin.UserId];
				if (me != null)
				{
					friendsResults.Add(new FbFriend(FacebookManager.FbLogin.UserName, FacebookManager.FbLogin.UserId, FacebookManager.FbLogin.UserPictureUrl), me.ToObject<TopListPlayer>());
				}

				friendsResults = friendsResults.OrderByDescending(x => x.Value.Score).ToDictionary(x => x.Key, x => x.Value);
			}
		};

		Action<long> failureCallback = responseCode =>
		{
			ShowErrorNativeAlert(responseCode);
		};

		Game.Instance.StartCoroutine(CoExecuteCommand(sendRequest, successCallback, failureCallback));
	}

	private void RequestMe(bool force)
	{
		// Runs only when forced, signed in and outside Preparation.
		if (EventData.EventState == WeeklyEventData.EventStates.Preparation || !LeaderboardService.Instance.IsAuthenticated || !force)
		{
			return;
		}

		var sendRequest = new CommandTemplate
		{
			Cmd = "me",
			Data = new Data
			{
				Id = Utils.Platform.IsAndroid ? null : LeaderboardService.Instance.Leaderboard.LocalPlayerId,
				GoogleIdToken = Utils.Platform.IsAndroid && LeaderboardService.Instance.IsAuthenticated ? (LeaderboardService.Instance.Leaderboard as Leaderboards.GooglePlayGames).IdToken : null,
			}
		};

		Action<JObject> successCallback = jObject =>
		{
			if (LeaderboardService.Instance.IsAuthenticated)
			{
				if (jObject.TryGetValue("me", out var token))
				{
					Me = token.ToObject<MeTemplate>();
				}

				MeUpdated();
			}
		};

		Action<long> failureCallback = responseCode =>
		{
			// 404 is treated as "no record yet" and becomes an empty MeTemplate with no alert;
			// other codes show the alert.
			switch (responseCode)
			{
				case 404:
					Me = new MeTemplate();
					break;
				default:
					ShowErrorNativeAlert(responseCode);
					break;
			}
		};

		Game.Instance.StartCoroutine(CoExecuteCommand(sendRequest, successCallback, failureCallback));
	}

	/// <summary>
	/// Every field is required, so deserializing an entry that lacks one throws.
	/// </summary>
	public class TopListPlayer
	{
		[JsonProperty("score", Required = Required.Always)]
		public int Score { get; set; }

		[JsonProperty("nick", Required = Required.Always)]
		public string Nick { get; set; }

		[JsonProperty("best", Required = Required.Always)]
		public int Best { get; set; }

		[JsonProperty("deck", Required = Required.Always)]
		public int[] Deck { get; set; }
	}

	/// <summary>
	/// Only attempt is required; best and total stay null when the server leaves them out.
	/// </summary>
	public class MeTemplate
	{
		[JsonProperty("attempt", Required = Required.Always)]
		public int Attempt { get; set; }

		[JsonProperty("best")]
		public int? Best { get; set; }

		[JsonProperty("total")]
		public int? Total { get; set; }

		public MeTemplate GetClone()
		{
			return (MeTemplate)MemberwiseClone();
		}
	}

	public class CommandTemplate
	{
		public CommandTemplate()
		{
			// Outside production each command carries an event-duration override picked by the
			// current event state, which reads Instance.EventData, so event data must be loaded
			// before any command is built there.
			if (!Game.IsProduction)
			{
				switch (WeeklyEventManager.Instance.EventData.EventState)
				{
					case WeeklyEventData.EventStates.Active:
						OverrideEventDuration = new[] { 1, 0, 0, 0, 23, 59, 0, 23, 59 };
						break;

					case WeeklyEventData.EventStates.RewardWaiting:
						OverrideEventDuration = new[] { 1, 0, 0, 0, 23, 59, 0, 23, 59 };
						break;

					case WeeklyEventData.EventStates.Inactive:
						OverrideEventDuration = new[] { 0, 23, 59, 1, 0, 0, 0, 23, 59 };
						break;

					case WeeklyEventData.EventStates.Preparation:
						OverrideEventDuration = new[] { 0, 23, 59, 0, 23, 59, 1, 0, 0 };
						break;
				}
			}

			Version = WeeklyEventVersion;
		}

		[JsonProperty("cmd")]
		public string Cmd { get; set; }

		[JsonProperty("auth")]
		public Auth Auth { get; set; }

		[JsonProperty("data")]
		public Data Data { get; set; }

		[JsonProperty("ver")]
		public int Version { get; set; }

		[JsonProperty("overrideEventDuration")]
		public int[] OverrideEventDuration { get; private set; }

		[JsonProperty("fakeError")]
		public int? FakeError { get; private set; }
	}

	/// <summary>
	/// Android fills only googleIdToken; other platforms send the player id plus the Game Center
	/// signature fields. The token field is used by "post", and the Facebook token by "start".
	/// </summary>
	public class Auth
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("googleIdToken")]
		public string GoogleIdToken { get; set; }

		[JsonProperty("bid")]
		public string Bid { get; set; }

		[JsonProperty("url")]
		public string Url { get; set; }

		[JsonProperty("sig")]
		public string Sig { get; set; }

		[JsonProperty("slt")]
		public string Slt { get; set; }

		[JsonProperty("ts")]
		public ulong? Ts { get; set; }

		[JsonProperty("token")]
		public string Token { get; set; }

		[JsonProperty("fbAccessToken")]
		public string FbAccessToken { get; set; }
	}

	/// <summary>
	/// Shared payload for all commands; each command fills its own subset, and unset fields are
	/// dropped from the JSON.
	/// </summary>
	public class Data
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("googleIdToken")]
		public string GoogleIdToken { get; set; }

		[JsonProperty("seq")]
		public int? Seq { get; set; }

		[JsonProperty("nick")]
		public string Nick { get; set; }

		[JsonProperty("dontBan")]
		public bool? DontBan { get; set; }

		[JsonProperty("score")]
		public int? Score { get; set; }

		[JsonProperty("deck")]
		public int[] Deck { get; set; }

		[JsonProperty("eventId")]
		public int? EventId { get; set; }

		[JsonProperty("fbids")]
		public string[] Fbids { get; set; } // FBids друзей игрока
	}
}
