/*
 * Shows a Facebook user's profile picture in an Image, falling back to a default sprite. Init
 * stores the id and, if the component is enabled, shows a cached picture, or shows the default
 * while asking FbPicturesStorage to load it. The PictureLoaded callback then swaps in the picture
 * for the matching id. OnEnable repeats the check, so Init may be called while the object is
 * inactive.
 */
using System;
using FacebookManager;
using UnityEngine;
using UnityEngine.UI;

public class FbUserPicture : MonoBehaviour
{
	private void Awake()
	{
		this.photo.sprite = this.defaultPhotoSprite;
	}

	public void Init(string fbId)
	{
		this.fbId = fbId;
		this.UpdatePhoto();
	}

	private void OnEnable()
	{
		this.isEnabled = true;
		FacebookManager.FbPicturesStorage.PictureLoaded += this.OnFriendPictureLoaded;
		FacebookManager.FbLogin.SessionStateChanged += this.OnSessionStateChanged;
		this.UpdatePhoto();
	}

	private void OnDisable()
	{
		FacebookManager.FbPicturesStorage.PictureLoaded -= this.OnFriendPictureLoaded;
		FacebookManager.FbLogin.SessionStateChanged -= this.OnSessionStateChanged;
		this.photo.sprite = this.defaultPhotoSprite;
		this.isEnabled = false;
	}

	private void OnFriendPictureLoaded(string fbId)
	{
		// Loads for other ids arrive on the same shared event and are ignored. With no id set,
		// nothing matches.
		if (!fbId.Equals(this.fbId))
		{
			return;
		}
		Sprite picture = FacebookManager.FbPicturesStorage.GetPicture(fbId);
		if (picture != null)
		{
			this.photo.sprite = picture;
		}
	}

	private void UpdatePhoto()
	{
		if (!this.isEnabled)
		{
			return;
		}
		if (string.IsNullOrEmpty(this.fbId))
		{
			this.photo.sprite = this.defaultPhotoSprite;
			return;
		}
		Sprite picture = FacebookManager.FbPicturesStorage.GetPicture(this.fbId);
		this.photo.sprite = picture ?? this.defaultPhotoSprite;
		if (this.isEnabled && picture == null)
		{
			FacebookManager.FbPicturesStorage.LoadPicture(this.fbId);
		}
	}

	private void OnSessionStateChanged(FbLogin.LoginState state)
	{
		// Resets to the default image when the login session returns to Uninitialized.
		if (state == FbLogin.LoginState.Uninitialized)
		{
			this.photo.sprite = this.defaultPhotoSprite;
		}
	}

	[SerializeField]
	private Image photo;

	[SerializeField]
	private Sprite defaultPhotoSprite;

	private string fbId;

	private bool isEnabled;
}
