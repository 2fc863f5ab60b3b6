/*
 * Window shown when a league ends: it lists up to three ranked rows from the status data, shows
 * the reward, and on OK grants that reward, plays its flying animation and closes. Init must run
 * before OK is clicked, because the button handler uses the reward Init stores.
 */
using System.Collections.Generic;

using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class PVPLeagueEndedMenu : WindowMenu {
	[SerializeField]
	private PrefabInstance rewardPanelInstance;
	[SerializeField]
	private TextV2 titleText;
	[SerializeField]
	private TextV2 text1;
	[SerializeField]
	private TextV2 rewardText;
	[SerializeField]
	private TextV2 buttonOkText;
	[SerializeField]
	private Button buttonOk;
	[SerializeField]
	private PVPPanelFake fakePanelProt;
	[SerializeField]
	private VerticalLayoutGroup group;

	private RewardPanel rewardPanel;
	[CanBeNull]
	private QuestReward rewardToAnimate;
	
	private List<PVPPanelFake> fakePanels = new List<PVPPanelFake>();


	protected override void Awake () {
		base.Awake();

		for (int i = 0; i < 3; i++) {
			fakePanels.Add(Instantiate(fakePanelProt, group.transform));
		}

		titleText.text = LocalizationManager.Instance.Get("gui.menu.pvp.leagueEnded.title");
		text1.text = LocalizationManager.Instance.Get("gui.menu.pvp.leagueEnded.text1");
		rewardText.text = LocalizationManager.Instance.Get("gui.menu.pvp.leagueEnded.rewardText");
		buttonOkText.text = LocalizationManager.Instance.Get("gui.menu.pvp.leagueEnded.ok");

		// The reward is given first, then animated, then the field is cleared before the menu
		// closes.
		buttonOk.onClick.AddListener(() => {
			rewardToAnimate.Give(true, true, DropManager.RandomSeed.Common);
			rewardPanel.AnimateFlyingReward(rewardToAnimate, null, false);
			rewardToAnimate = null;

			RaiseMenuClosed();
		});

		rewardPanel = rewardPanelInstance.GetInstance<RewardPanel>();
	}

	public void Init(QuestReward reward, StatusData statusData) {
		int place = statusData.TopPlace;
		// Nicks and Medals are read at the same index, so Medals needs at least as many entries as
		// the rows shown.
		int count = Mathf.Min(statusData.Nicks.Length, 3);

		for (int i = 0; i < 3; i++) {
			if (i < count) {
				fakePanels[i].gameObject.SetActive(true);
				// Places count up from TopPlace, so TopPlace 7 gives rows 7, 8 and 9; the row
				// whose index equals PlayerIndex is marked.
				fakePanels[i].Init(place++, statusData.Nicks[i], statusData.Medals[i]);

				if (statusData.PlayerIndex == i) {
					fakePanels[i].MarkAsMe();
				}
			}
			else {
				fakePanels[i].CustomReset();
				fakePanels[i].gameObject.SetActive(false);
			}
		}
		
		rewardToAnimate = reward;
		rewardPanel.Set(rewardToAnimate, true, false);
	}
}
