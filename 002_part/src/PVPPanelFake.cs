/*
 * Static ranking row with place, name and score, set to a default look by CustomReset and switched
 * to a larger, recolored style with the material replacer on by MarkAsMe.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPPanelFake : MonoBehaviour {
	[SerializeField]
	private TextV2 position;
	[SerializeField]
	private TextV2 userName;
	[SerializeField]
	private TextV2 score;
	[SerializeField]
	private LayoutElement layoutElement;
	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Image downerLine;
	[SerializeField]
	private MaterialGroupReplacer replacer;

	public void Init(int position, string userName, int score) {
		// Init resets first, so MarkAsMe must be called after Init or its styling is undone.
		CustomReset();

		this.position.text = position.ToString();
		this.userName.text = userName;
		this.score.text = score.ToString();

		gameObject.SetActive(true);
	}

	public void MarkAsMe() {
		layoutElement.minHeight = 254;
		rectTransform.sizeDelta = new Vector2(254, 24);

		downerLine.color = new Color32(78, 123, 21, 255);
		userName.color = new Color32(255, 159, 0, 255);

		replacer.enabled = true;
	}

	public void CustomReset() {
		replacer.enabled = false;
		
		position.text = string.Empty;
		userName.text = string.Empty;
		score.text = string.Empty;

		layoutElement.minHeight = 248;
		rectTransform.sizeDelta = new Vector2(248, 24);
		
		downerLine.color = new Color32(93, 107, 102, 255);
		userName.color = new Color32(255, 255, 255, 255);
		
		// Leaves the row hidden; Init turns it back on after filling the texts.
		gameObject.SetActive(false);
	}
}
