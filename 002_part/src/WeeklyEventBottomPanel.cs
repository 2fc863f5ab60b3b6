/*
 * Drives the weekly event screen's bottom bar. It picks the free or paid start button from the
 * free attempts left and shows the free-tries count with its restore countdown, the total
 * survivors and the next-event timer. It also switches the game center and Facebook login and
 * filter sections. Manager and leaderboard events are subscribed in Awake and dropped in
 * OnDestroy, while event-state, timer and Facebook session events are held only between OnEnable
 * and OnDisable. OnEnable also runs each handler once so the panel matches the current state at
 * once, then starts a repeating refresh coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using FacebookManager;
using Leaderboards;
using UnityEngine;
using UnityEngine.UI;

class WeeklyEventBottomPanel : MonoBehaviour
{
	[SerializeField]
	private SectionSelector faceBookLoginSwitcher;
	[SerializeField]
	private SectionSelector faceBookFilterSwitcher;
	[SerializeField]
	private SectionSelector gameCenterLoginSwitcher;
	[SerializeField]
	private SectionSelector startButtonSwitcher;
	[SerializeField]
	private RectTransform inactivePanel; // Shown while the event is not active.
	[SerializeField]
	private Button freeStartButton;
	[SerializeField]
	private Button paidStartButton;
	[SerializeField]
	private Button gameCenterLoginButton;
	[SerializeField]
	private TextV2 freeStartButtonPlaceHolder;
	[SerializeField]
	private TextV2 freeStartButtonText;
	[SerializeField]
	private TextV2 gameCenterLoginPlaceHolder;
	[SerializeField]
	private TextV2 gameCenterLoginText;
	[SerializeField]
	private TextV2 paidStartButtonPlaceHolder;
	[SerializeField]
	private CostNameplate paidStartButtonCostNameplate;
	[SerializeField]
	private Button overallButton;
	[SerializeField]
	private Button friendsButton;
	[SerializeField]
	private Button faceBookLoginButton;
	[SerializeField]
	private TextV2 overallButtonPlaceHolder;
	[SerializeField]
	private TextV2 overallButtonText;
	[SerializeField]
	private TextV2 friendsButtonPlaceHolder;
	[SerializeField]
	private TextV2 friendsButtonText;
	[SerializeField]
	private TextV2 faceBookLoginButtonPlaceHolder;
	[SerializeField]
	private TextV2 faceBookLoginButtonText;
	[SerializeField]
	private TextV2 totalSurvivorsText;
	[SerializeField]
	private TextV2 totalSurvivorsNumber;
	[SerializeField]
	private TextV2 eventTimerText;
	/// <summary>
	/// Localized label cached in Awake so the repeating free-tries refresh does no lookup on each
	/// pass.
	/// </summary>
	private string freeTriesLeftLocal = string.Empty;
	/// <summary>
	/// Countdown label prefix; SetFreeTriesLeft declares a local of the same name that hides this
	/// field inside that method.
	/// </summary>
	private string timerText = string.Empty;
	private string filterText = string.Empty;

	/// <summary>
	/// These expose the buttons' click events so owning code can attach its own actions; the panel
	/// itself only wires the overall and friends filter buttons.
	/// </summary>
	public Button.ButtonClickedEvent OnFreeStartButtonClicked { get { return freeStartButton.onClick; } }
	public Button.ButtonClickedEvent OnPaidStartButtonClicked { get { return paidStartButton.onClick; } }
	public Button.ButtonClickedEvent OnGCLoginButtonClicked { get { return gameCenterLoginButton.onClick; } }
	public Button.ButtonClickedEvent OnOverallButtonClicked { get { return overallButton.onClick; } }
	public Button.ButtonClickedEvent OnFriendsButtonClicked { get { return friendsButton.onClick; } }
	public Button.ButtonClickedEvent OnFBLoginButtonClicked { get { return faceBookLoginButton.onClick; } }
	public CostNameplate SetStartCost { get { return paidStartButtonCostNameplate; } }

	void Awake()
	{
		freeStartButtonText.text = LocalizationManager.Instance.Get("gui.btn.play");
		// The key part is "gpg" on Android and "gc" elsewhere, so on Android the key ends in
		// "bottomPanel.gpgLoginPlaceHolder".
		gameCenterLoginPlaceHolder.text = LocalizationManager.Instance.Get(string.Format("gui.menu.weeklyEvent.main.bottomPanel.{0}LoginPlaceHolder", (Utils.Platform.IsAndroid ? "gpg" : "gc")));
		gameCenterLoginText.text = LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.gcLoginText");
		paidStartButtonPlaceHolder.text = string.Format("{0}:", LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.retry"));
		freeTriesLeftLocal = LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.freeTriesLeft");
		timerText = LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.timer");
		filterText = string.Format("{0}:", LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.filter"));
		overallButtonPlaceHolder.text = filterText;
		overallButtonText.text = LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.overall");
		friendsButtonPlaceHolder.text = filterText;
		friendsButtonText.text = LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.friends");
		faceBookLoginButtonPlaceHolder.text = string.Format("{0}:", LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.friendsResult"));
		faceBookLoginButtonText.text = LocalizationManager.Instance.Get("gui.btn.fblogin");
		totalSurvivorsText.text = LocalizationManager.Instance.Get("gui.menu.weeklyEvent.main.bottomPanel.totalSurvivors");

		// Left empty until a handler fills them: OnEnable fills the free-tries text at once, and
		// the event timer fills when TimerToNextEvent fires.
		freeStartButtonPlaceHolder.text = string.Empty;
		eventTimerText.text = string.Empty;

		// Stays "0" until Instance_TopUpdated runs, on TopUpdated or in OnEnable.
		totalSurvivorsNumber.text = "0";

		// Section 0 of the filter switcher is overall and section 1 is friends.
		overallButton.onClick.AddListener(() =>
		{
			faceBookFilterSwitcher.ActiveSectionIndex = 0;
		});
		friendsButton.onClick.AddListener(() =>
		{
			faceBookFilterSwitcher.ActiveSectionIndex = 1;
		});

		// Subscribed here rather than in OnEnable, so they stay attached while the panel is
		// disabled, until OnDestroy removes them.
		WeeklyEventManager.Instance.TopUpdated += Instance_TopUpdated;
		WeeklyEventManager.Instance.MeUpdated += Instance_MeUpdated;
		LeaderboardService.Instance.AuthenticationChanged += Instance_AuthenticationChanged;
	}

	void Instance_TopUpdated()
	{
		totalSurvivorsNumber.text = WeeklyEventManager.Instance.TotalUsers.ToString();
	}

	void Instance_AuthenticationChanged()
	{
		// Section 1 while authenticated, section 0 otherwise.
		gameCenterLoginSwitcher.ActiveSectionIndex = LeaderboardService.Instance.IsAuthenticated ? 1 : 0;
	}

	void Instance_MeUpdated()
	{
		SetStartButton();
		SetFreeTriesLeft(WeeklyEventManager.Instance.TimeToResetFreeAttempts);
	}

	void SetFreeTriesLeft(System.TimeSpan timeToRestoreAttempts)
	{
		var timerText = string.Empty;

		// TimeSpan.MinValue means no countdown; any larger value appends the formatted time in
		// parentheses after the count.
		if (timeToRestoreAttempts > System.TimeSpan.MinValue)
		{
			timerText = string.Format(" ({0})", TimeUtils.GetFormatTimerTextHMS(timeToRestoreAttempts));
		}

		// Example: label "Free tries", 2 attempts left, 3 per day and no countdown give "Free
		// tries: 2/3".
		freeStartButtonPlaceHolder.text = string.Format("{0}: {1}/{2}{3}", freeTriesLeftLocal, WeeklyEventManager.Instance.FreeAttemptsLeft, WeeklyEventManager.Instance.EventData.FreeAttemptsPerDay, timerText);
	}

	void SetStartButton()
	{
		// Section 0 (free start) while at least one free attempt is left; at 0 it switches to
		// section 1 (paid start).
		startButtonSwitcher.ActiveSectionIndex = WeeklyEventManager.Instance.FreeAttemptsLeft > 0 ? 0 : 1;
	}

	void OnDestroy()
	{
		WeeklyEventManager.Instance.TopUpdated -= Instance_TopUpdated;
		WeeklyEventManager.Instance.MeUpdated -= Instance_MeUpdated;
		LeaderboardService.Instance.AuthenticationChanged -= Instance_AuthenticationChanged;
	}

	void OnEnable()
	{
		// These subscriptions live only while the panel is enabled, which is why the handlers
		// below run once to sync with the current state.
		WeeklyEventManager.Instance.EventData.EventStateChanged += EventData_EventStateChanged;
		WeeklyEventManager.Instance.EventData.TimerToNextEvent += EventData_TimerToNextEvent;
		FbLogin.SessionStateChanged += Instance_SessionStateChanged;

		Instance_TopUpdated();
		Instance_AuthenticationChanged();
		EventData_EventStateChanged(WeeklyEventManager.Instance.EventData.EventState);
		Instance_SessionStateChanged(FbLogin.State);
		Instance_MeUpdated();

		// The loop refreshes the free-tries line on each pass so the restore countdown keeps
		// moving between MeUpdated events.
		StartCoroutine(FreeAttemptsRestoreTimer());
	}

	void OnDisable()
	{
		WeeklyEventManager.Instance.EventData.EventStateChanged -= EventData_EventStateChanged;
		WeeklyEventManager.Instance.EventData.TimerToNextEvent -= EventData_TimerToNextEvent;
		FbLogin.SessionStateChanged -= Instance_SessionStateChanged;
	}

	IEnumerator FreeAttemptsRestoreTimer()
	{
		// The loop never exits by itself; it ends only when Unity stops the coroutine.
		while (true)
		{
			SetFreeTriesLeft(WeeklyEventManager.Instance.TimeToResetFreeAttempts);
			yield return WaitFor.Second;
		}
	}

	void EventData_TimerToNextEvent(System.TimeSpan obj)
	{
		eventTimerText.text = string.Format("{0}: {1}", timerText, TimeUtils.GetDurationText(obj, 2));
	}

	void EventData_EventStateChanged(WeeklyEventData.EventStates obj)
	{
		// The inactive panel covers every state except Active.
		inactivePanel.gameObject.SetActive(obj != WeeklyEventData.EventStates.Active);

		// The Facebook switcher depends on the event state too, so a state change must re-run it.
		Instance_SessionStateChanged(FbLogin.State);
	}

	void Instance_SessionStateChanged(FbLogin.LoginState obj)
	{
		// Any session or event-state change resets the filter to overall.
		faceBookFilterSwitcher.ActiveSectionIndex = 0;
		// Passes -1 during Preparation whatever the login state; otherwise section 1 when logged
		// in and section 0 when not.
		faceBookLoginSwitcher.ActiveSectionIndex = WeeklyEventManager.Instance.EventData.EventState == WeeklyEventData.EventStates.Preparation ? -1 : obj == FbLogin.LoginState.LoggedIn ? 1 : 0;
	}
}
