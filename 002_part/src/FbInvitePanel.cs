using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localized invite button that opens the Facebook mobile app invite for FbRequests' invite link.
/// </summary>
public class FbInvitePanel : MonoBehaviour
{
	private void Awake()
	{
		this.textInvite.text = LocalizationManager.Instance.Get("btn.invite");
		this.textDescription.text = LocalizationManager.Instance.Get("fb.inviteDescription");
		this.buttonInvite.onClick.AddListener(this.OnButtonInviteClicked);
	}

	private void OnButtonInviteClicked()
	{
		// new Uri throws if AppInviteLink is null or is not a valid absolute URI.
		FB.Mobile.AppInvite(new Uri(FacebookManager.FbRequests.AppInviteLink), null, null);
	}

	[SerializeField]
	private TextV2 textInvite;

	[SerializeField]
	private TextV2 textDescription;

	[SerializeField]
	private Button buttonInvite;
}
