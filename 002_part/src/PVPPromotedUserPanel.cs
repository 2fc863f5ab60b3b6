/*
 * Row that shows a single promoted player's nick.
 */
using UnityEngine;

public class PVPPromotedUserPanel : MonoBehaviour {
	[SerializeField] private TextV2 userName;

	public void Init(string nick) {
		userName.text = nick;
	}
}
