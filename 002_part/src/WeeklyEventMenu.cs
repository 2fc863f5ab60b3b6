using System.Linq;
using UnityEngine;

/// <summary>
/// The weekly event's menu: its bottom panel starts the event's battle through WeeklyEventManager;
/// showing it asks for the player's progress, the top list and a pending reward, and the reward
/// reaches the player through GiveRewardForParticipationInEvent.
/// </summary>
public class WeeklyEventMenu : WindowMenu
{
	[SerializeField]
	private WeeklyEventBottomPanel bottomPanel;

	protected override void Awake()
	{
		base.Awake();
		bottomPanel.OnFreeStartButtonClicked.AddListener(WeeklyEventManager.Instance.RequestStartEventBattle);
		bottomPanel.OnPaidStartButtonClicked.AddListener(WeeklyEventManager.Instance.RequestStartEventBattle);
		bottomPanel.OnGCLoginButtonClicked.AddListener(() => Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(delegate { }));
		WeeklyEventManager.Instance.GiveRewardForParticipationInEvent += OnGiveReward;
		WeeklyEventManager.Instance.CloseWeeklyEventMenu += RaiseMenuClosed;
		WeeklyEventManager.Instance.StartEventBattleAuthorized += OnStartEventBattleAuthorized;
	}

	void OnDestroy()
	{
		WeeklyEventManager.Instance.GiveRewardForParticipationInEvent -= OnGiveReward;
		WeeklyEventManager.Instance.CloseWeeklyEventMenu -= RaiseMenuClosed;
		WeeklyEventManager.Instance.StartEventBattleAuthorized -= OnStartEventBattleAuthorized;
	}

	public override void Show()
	{
		base.Show();
		WeeklyEventManager.Instance.RequestLeaderBoardInfo();
		WeeklyEventManager.Instance.LeaderBoardMenuShown();
		if (WeeklyEventManager.Instance.NeedShowRewardMenu)
		{
			WeeklyEventManager.Instance.RequestReward();
		}
	}

	/// <summary>
	/// The server's start leads to the config's event mission.
	/// </summary>
	void OnStartEventBattleAuthorized(bool free)
	{
		MapController.Instance.LoadBattle(MissionsStorage.Instance.Missions.Values.First(m => m.IsEvent));
	}

	void OnGiveReward(int position, int globalKills)
	{
		Debug.LogFormat("WeeklyEventMenu: reward for position {0} of {1} kills", position, globalKills);
		WeeklyEventManager.Instance.WeeklyEventRewardClaimed();
	}
}
