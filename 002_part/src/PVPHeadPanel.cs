/*
 * Fills the PVP room reward header: Awake sets the localized labels and resolves the reward panel,
 * then Init shows the reward for a league and, only on a best-players header that is not at the
 * max league, a line naming the next league.
 */
using UnityEngine;

public class PVPHeadPanel : MonoBehaviour {
	
	[SerializeField]
	private PrefabInstance rewardPanelInstance;
	[SerializeField]
	private TextV2 nextLeagueText;
	[SerializeField]
	private TextV2 rewardText;

	private string nextLeagueTemplate = string.Empty;
	
	private RewardPanel rewardPanel;
	
	private void Awake () {
		rewardText.text = LocalizationManager.Instance.Get("gui.menu.pvp.main.roomView.Reward");
		nextLeagueTemplate = LocalizationManager.Instance.Get("gui.menu.pvp.main.roomView.league");

		rewardPanel = rewardPanelInstance.GetInstance<RewardPanel>();
	}

	public void Init(int currentLeague, bool isMaxLeague = false, bool isBestPlayersHeader = false) {
		// Best-players headers show the CoolReward for the league, every other header shows the
		// SimpleReward.
		QuestReward reward = PVPRewards.Instance.GetReward(isBestPlayersHeader ? PVPRewards.RewardType.CoolReward : PVPRewards.RewardType.SimpleReward, currentLeague);
		rewardPanel.Set(reward, true, false);

		nextLeagueText.gameObject.SetActive(isBestPlayersHeader && ! isMaxLeague);
		if (isBestPlayersHeader && ! isMaxLeague) {
			// For league 3 this shows the template text followed by 4.
			nextLeagueText.text = string.Format("{0} {1}", nextLeagueTemplate, currentLeague + 1);
		}
	}
}
