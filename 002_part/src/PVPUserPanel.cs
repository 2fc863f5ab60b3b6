/*
 * Row for another player in the PVP list, shown either as a greyed find-user placeholder or as a
 * real player with score, badges and an optional combat button that raises CombatButtonClicked
 * with the player's id and nick. It also sends or receives flying dog tags with the local player's
 * row, each landing adding one to the receiving score.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PVPUserPanel : MonoBehaviour {
	
	[SerializeField]
	private Image crownIcon;
	[SerializeField]
	private TextV2 position;
	[SerializeField]
	private TextV2 userName;
	[SerializeField]
	private OutlineV2 positionOutline;
	[SerializeField]
	private OutlineV2 userNameOutline;
	[SerializeField]
	private TextV2 userScore;
	[SerializeField]
	private Image combatAvailabilityIcon;
	[SerializeField]
	private Button combatButton;
	[SerializeField]
	private Image badgeIcon;
	[SerializeField]
	private RectTransform newImage;
	[SerializeField]
	private TextV2 newImageText;
	[SerializeField]
	private Image star;
	
	private Color normalTextColor = new Color32(255, 255, 255, 255);
	private Color normalOutlineColor = new Color32(0, 0, 0, 64);
	private Color findUserTextColor = new Color32(142, 152, 148, 255);
	private Color findUserOutlineColor = new Color32(76, 88, 84, 64);

	private string nick;
	private string gcid;

	/// <summary>
	/// Starts with an empty handler so it can be raised without a null check.
	/// </summary>
	public event Action<string, string> CombatButtonClicked = delegate { };

	private string findUserText;
	private bool needSendDogTag;
	


	public Image DogTagImage {
		// The combat-availability icon serves as both the dog-tag target and source.
		get { return combatAvailabilityIcon; }
	}
	
	public bool NeedClaimDogTag {get; private set;}
	
	private void Awake() {
		findUserText = LocalizationManager.Instance.Get("gui.menu.pvp.userPanel.findUser");
		newImageText.text = LocalizationManager.Instance.Get("gui.menu.pvp.userPanel.new");

		// gcid and nick are read at click time, so they follow the latest Init.
		combatButton.onClick.AddListener(() => {
			CombatButtonClicked(gcid, nick);
		});
	}

	public void CustomReset() {
		gameObject.SetActive(false);
		// Drops all subscribers so a reused pooled row does not call handlers from its previous
		// use.
		CombatButtonClicked = delegate { };
	}

	public void InitAsFindUser(int index) {
		gameObject.SetActive(true);

		needSendDogTag = false;
		NeedClaimDogTag = false;

		// Placeholder rows carry empty ids and an empty score, so IncrementScore on them only logs
		// an error.
		gcid = string.Empty;
		nick = string.Empty;

		position.text = (index + 1).ToString();
		userName.text = findUserText;
		userScore.text = string.Empty;
		
		position.color = findUserTextColor;
		userName.color = findUserTextColor;
		positionOutline.EffectColor = findUserOutlineColor;
		userNameOutline.EffectColor = findUserOutlineColor;
		
		star.gameObject.SetActive(false);
		combatAvailabilityIcon.gameObject.SetActive(false);
		crownIcon.gameObject.SetActive(false);
		combatButton.gameObject.SetActive(false);
		badgeIcon.gameObject.SetActive(false);
		newImage.gameObject.SetActive(false);
	}

	public void Init(int index, string gcid, string nick, int medals, bool needShowBattleButton, bool needSendDogTag, bool needClaimDogTag, bool newUser) {
		gameObject.SetActive(true);
		
		this.needSendDogTag = needSendDogTag;
		NeedClaimDogTag = needClaimDogTag;
		
		this.gcid = gcid;
		this.nick = nick;

		position.text = (index + 1).ToString();
		userName.text = nick;
		// A row waiting for a dog tag shows one medal less, so 5 shows as 4 and becomes 5 when the
		// tag from the local row lands and calls IncrementScore.
		userScore.text = needClaimDogTag ? (medals - 1).ToString() : medals.ToString();
		
		position.color = normalTextColor;
		userName.color = normalTextColor;
		positionOutline.EffectColor = normalOutlineColor;
		userNameOutline.EffectColor = normalOutlineColor;
		
		star.gameObject.SetActive(true);
		// The icon shows for either a tag to send or an available battle.
		combatAvailabilityIcon.gameObject.SetActive(needSendDogTag || needShowBattleButton);
		crownIcon.gameObject.SetActive(index == 0);
		combatButton.gameObject.SetActive(needShowBattleButton);
		badgeIcon.gameObject.SetActive(true);
		newImage.gameObject.SetActive(newUser);
	}

	public void SendDogTagTo(PVPMePanel pvpMePanel) {
		if (needSendDogTag) {
			// The icon hides while its flying copy travels to the local row, whose score then goes
			// up by one.
			combatAvailabilityIcon.gameObject.SetActive(false);
			MenuManager.Instance.FlyingMoney.AnimateItems(combatAvailabilityIcon, pvpMePanel.DogTagImage, new List<Sprite>{combatAvailabilityIcon.sprite}, () => {
				pvpMePanel.IncrementScore();
			}, FlyingMoney.Options.None);
		}
	}

	public void IncrementScore() {
		int v = 0;
		if (int.TryParse(userScore.text, out v)) {
			v++;
			userScore.text = v.ToString();
		}
		else {
			Debug.LogError("Broken score");
		}
	}
}
