using System.Linq;
using UnityEngine;

/// <summary>
/// The weekly event's menu: its bottom panel starts the event's battle through WeeklyEventManager
/// (the paid retry for the event's retry price); showing it asks for the player's progress, the top
/// list and a pending reward, and the reward for the player's position (WeeklyEventManager.EventRewards)
/// is given through GiveRewardForParticipationInEvent.
/// </summary>
public class WeeklyEventMenu : WindowMenu
{
	[SerializeField]
	private WeeklyEventBottomPanel bottomPanel;

	protected override void Awake()
	{
		base.Awake();
		bottomPanel.OnFreeStartButtonClicked.AddListener(WeeklyEventManager.Instance.RequestStartEventBattle);
		bottomPanel.OnPaidStartButtonClicked.AddListener(OnPaidStartButtonClicked);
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
		var price = WeeklyEventManager.Instance.EventData.RetryPrice;
		bottomPanel.SetStartCost.SetCost(price.CurrencyType, price.CurrencyAmount);
		WeeklyEventManager.Instance.RequestLeaderBoardInfo();
		WeeklyEventManager.Instance.LeaderBoardMenuShown();
		if (WeeklyEventManager.Instance.NeedShowRewardMenu)
		{
			WeeklyEventManager.Instance.RequestReward();
		}
	}

	/// <summary>
	/// The server's start leads to the config's event mission; a start that isn't free costs the
	/// retry price.
	/// </summary>
	void OnStartEventBattleAuthorized(bool free)
	{
		if (!free)
		{
			var price = WeeklyEventManager.Instance.EventData.RetryPrice;
			MoneyManager.Instance.AddCurrency(price.CurrencyType, -price.CurrencyAmount);
		}
		MapController.Instance.LoadBattle(MissionsStorage.Instance.Missions.Values.First(m => m.IsEvent));
	}

	/// <summary>
	/// A player who can't pay the retry price is refused, as the shop refuses, and nothing is sent;
	/// the price is taken once the server authorizes the start.
	/// </summary>
	void OnPaidStartButtonClicked()
	{
		var price = WeeklyEventManager.Instance.EventData.RetryPrice;
		if (MoneyManager.Instance.CurrencyAmount(price.CurrencyType) < price.CurrencyAmount)
		{
			return;
		}
		WeeklyEventManager.Instance.RequestStartEventBattle();
	}

	/// <summary>
	/// A position past every range of rewards gets nothing.
	/// </summary>
	void OnGiveReward(int position, int globalKills)
	{
		Debug.LogFormat("WeeklyEventMenu: reward for position {0} of {1} kills", position, globalKills);
		var reward = WeeklyEventManager.EventRewards.GetReward(position);
		if (reward != null)
		{
			reward.Give(true, true);
		}
		WeeklyEventManager.Instance.WeeklyEventRewardClaimed();
	}
}
