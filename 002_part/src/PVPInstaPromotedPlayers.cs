/*
 * Window listing up to three promoted player nicks: Awake builds three name rows from a prototype
 * and wires every close path to closing the menu, and Init fills or hides those rows.
 */
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PVPInstaPromotedPlayers : WindowMenu {
	[SerializeField]
	private TextV2 titleText;
	[SerializeField]
	private TextV2 text1;
	[SerializeField]
	private TextV2 buttonOkText;
	[SerializeField]
	private Button buttonOk;
	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private VerticalLayoutGroup panelsGroup;
	[SerializeField]
	private PVPPromotedUserPanel promotedUserPanelProt;

	private List<PVPPromotedUserPanel> panels = new List<PVPPromotedUserPanel>();


	protected override void Awake () {
		base.Awake();

		// Exactly three rows are made once; Init never creates more, so nicks past the third are
		// not shown.
		for (int i = 0; i < 3; i++) {
			panels.Add(Instantiate(promotedUserPanelProt, panelsGroup.transform, false));
		}

		titleText.text = LocalizationManager.Instance.Get("gui.menu.pvp.promotedPlayers.Title");
		text1.text = LocalizationManager.Instance.Get("gui.menu.pvp.promotedPlayers.Text");
		buttonOkText.text = LocalizationManager.Instance.Get("gui.btn.ok");

		// A fullscreen click, the close button and OK all just close the menu.
		FullscreenCloseButtonClicked.AddListener(RaiseMenuClosed);
		closeButton.onClick.AddListener(RaiseMenuClosed);
		buttonOk.onClick.AddListener(RaiseMenuClosed);
	}

	public void Init(List<string> nicks) {
		// With 2 nicks rows 0 and 1 show and row 2 hides; with 5 nicks only the first three
		// appear.
		int count = Mathf.Min(nicks.Count, 3);

		for (int i = 0; i < 3; i++) {
			if (i < count) {
				panels[i].Init(nicks[i]);
				panels[i].gameObject.SetActive(true);
			}
			else {
				panels[i].gameObject.SetActive(false);
			}
		}
	}
}
