/*
 * Row for the local player in the PVP list, showing place, nick and score, and exchanging flying
 * dog-tag animations with other user rows, each landing adding one to the receiving row's score.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PVPMePanel : MonoBehaviour {
	[SerializeField]
	private Image crownIcon;
	[SerializeField]
	private TextV2 positionText;
	[SerializeField]
	private TextV2 userName;
	[SerializeField]
	private TextV2 scoreText;
	[SerializeField]
	private Image dogTag;

	public Image DogTagImage {
		get { return dogTag; }
	}

	public void Init(int position, int score, string nick) {
		// Position is zero-based: 0 shows the crown and the text 1.
		crownIcon.gameObject.SetActive(position == 0);
		
		positionText.text = (position + 1).ToString();
		
		userName.text = nick;
		scoreText.text = score.ToString();
	}

	public void IncrementScore() {
		int v = 0;
		// The score lives only in the label, so it is parsed back; a non-numeric label only logs
		// an error.
		if (int.TryParse(scoreText.text, out v)) {
			v++;
			scoreText.text = v.ToString();
		}
		else {
			Debug.LogError("Broken score");
		}
	}

	public void SendMedalTo(PVPUserPanel panel) {
		if (panel.NeedClaimDogTag) {
			MenuManager.Instance.FlyingMoney.AnimateItems(dogTag, panel.DogTagImage, new List<Sprite>{dogTag.sprite}, () => {
				panel.IncrementScore();
			}, FlyingMoney.Options.None);
		}
	}
}
