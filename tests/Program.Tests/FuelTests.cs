/*
 * Tests the Facebook fuel window. Each test signs out, shows the map, and may sign in a Facebook
 * user with friends. It then presents AskFuelMenu in a request mode and inspects its friend
 * panels, select-all toggle, send button and limit text. What was sent or invited is read back
 * from FB.Requests, FB.Inbox and FB.Mobile.Invites. Every test ends in SignOut, which resets the
 * static login state, the friend list and the per-mode sent days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using FacebookManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J13: fuel asked of and sent to Facebook friends from the map's window, the invite panel and the
/// friends' pictures; then the rules of the friend list, the daily limit and the selection.
/// </summary>
public class FuelTests
{
	/// <summary>
	/// Friends as id and name pairs. The ids 101 and 102 are what the asserts look for in requests
	/// and pictures.
	/// </summary>
	static readonly KeyValuePair<string, string> Ann = new KeyValuePair<string, string>("101", "Ann");
	static readonly KeyValuePair<string, string> Bob = new KeyValuePair<string, string>("102", "Bob");

	/// <summary>
	/// The map shows; the player is signed in to Facebook with these friends (none signed in with null).
	/// </summary>
	static void ShowMap(params KeyValuePair<string, string>[] friends)
	{
		// Signing out first keeps friends and sent days from earlier tests out. A null argument
		// leaves the player signed out, while an empty array signs in with no friends.
		SignOut();
		CloudTests.ShowMap(0);
		if (friends != null)
		{
			FB.SignIn("100", "Me", friends);
			FbLogin.LogIn();
		}
	}

	/// <summary>
	/// Facebook's session and the game's copies of it as at a new start of the app.
	/// </summary>
	static void SignOut()
	{
		// Resets the FB session, then clears FbLogin's static properties by reflection: State goes
		// back to Uninitialized and the other four to null.
		FB.Reset();
		foreach (var name in new[] { "State", "AccessToken", "UserId", "UserName", "UserPictureUrl" })
		{
			typeof(FbLogin).GetProperty(name).SetValue(null, name == "State" ? (object)FbLogin.LoginState.Uninitialized : null);
		}
		// HasFriendList and the private friend list are static, so they are cleared here as well.
		typeof(FbFriends).GetProperty("HasFriendList").SetValue(null, false);
		((List<FbFriend>)typeof(FbFriends).GetField("friends", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		// sentDays maps each request mode to a dictionary of dates. Only the inner dictionaries
		// are cleared, so every mode keeps its entry.
		var sent = (Dictionary<FbRequests.RequestMode, Dictionary<string, DateTime>>)typeof(FbRequests).GetField("sentDays", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		foreach (var days in sent.Values) days.Clear();
	}

	static AskFuelMenu Present(FbRequests.RequestMode mode)
	{
		// Init gets the mode before the menu shows. One 0.1 s frame brings it to IsShowing.
		var menu = MenuManager.Instance.Present<AskFuelMenu>(m => m.Init(mode));
		PlayerLoop.RunFrame(0.1f);
		Assert.True(menu.IsShowing);
		return menu;
	}

	static List<AskFuelMenuPanel> Panels(AskFuelMenu menu)
	{
		return menu.GetComponentsInChildren<AskFuelMenuPanel>().ToList();
	}

	static Button SendButton(AskFuelMenu menu)
	{
		// The send button is the first Button in the hierarchy whose object is named "button".
		return menu.GetComponentsInChildren<Button>().First(b => b.name == "button");
	}

	static GameObject LimitText(AskFuelMenu menu)
	{
		// includeInactive is true because the limit text is inactive while friends can be asked.
		return menu.GetComponentsInChildren<TextV2>(true).First(t => t.name == "textTomorrow").gameObject;
	}

	static void Close(AskFuelMenu menu)
	{
		menu.Hide();
		// Waits for the hide to finish, then runs five more frames before anything else is
		// presented.
		Assert.True(PlayerLoop.RunUntil(() => !menu.IsShowing));
		PlayerLoop.RunFrames(5);
	}

	[Fact]
	public void J13_AskingFriendsForFuelListsThemSendsTheRequestAndClosesThenTheyAreAskedUntilTomorrow()
	{
		try
		{
			ShowMap(Ann, Bob);
			var menu = Present(FbRequests.RequestMode.AskFuel);
			var panels = Panels(menu);
			// Panels list friends in the order they were passed to SignIn, and all start checked.
			Assert.Equal(new[] { "Ann", "Bob" }, panels.Select(p => p.GetComponentsInChildren<TextV2>().First(t => t.name == "textFriendName").text));
			Assert.All(panels, p => Assert.True(p.IsChecked));
			Assert.False(LimitText(menu).activeSelf);
			// Each friend's picture: the placeholder loaded for the friend's id.
			Assert.Equal(FbPicturesStorage.GetPictureUrl("102"), panels[1].GetComponentInChildren<FbUserPicture>().GetComponentsInChildren<Image>().First(i => i.name == "photo").sprite.texture.name);
			Assert.True(SendButton(menu).interactable);

			// One request goes to every checked friend, and its Data is the mode's name.
			SendButton(menu).onClick.Invoke();
			var request = FB.Requests.Single();
			Assert.Equal(new[] { "101", "102" }, request.To);
			Assert.Equal("AskFuel", request.Data);
			Assert.True(PlayerLoop.RunUntil(() => !menu.IsShowing));
			PlayerLoop.RunFrames(5);

			// Both were asked today: the window shows the limit and can't ask again; fuel can still be sent.
			menu = Present(FbRequests.RequestMode.AskFuel);
			Assert.Empty(Panels(menu));
			Assert.True(LimitText(menu).activeSelf);
			Assert.False(SendButton(menu).interactable);
			Close(menu);
			// The SendFuel limit is kept apart from AskFuel, so both friends are still listed.
			menu = Present(FbRequests.RequestMode.SendFuel);
			Assert.Equal(2, Panels(menu).Count);
			Close(menu);
		}
		finally
		{
			SignOut();
		}
	}

	[Fact]
	public void J13_AFriendsFuelGiftArrivesWhenTheMapLoadsOnTheFuelBarAndIsTakenOnce()
	{
		try
		{
			SignOut();
			// The callback runs inside CloudTests.ShowMap. The asserts below show its sign-in and
			// inbox entries were in place when the map loaded.
			CloudTests.ShowMap(0, () =>
			{
				FB.SignIn("100", "Me", Ann, Bob);
				FbLogin.LogIn();
				foreach (var data in new[] { "SendFuel", "AskFuel", "SendFuel" })
				{
					FB.Inbox.Add(new FB.Request { From = "101", To = new List<string> { "100" }, Data = data });
				}
			});
			// Starting from 0, the two SendFuel gifts give 2 stamina and the AskFuel one gives
			// none. All three leave the inbox, and the new value is in the server save under
			// StaminaManager.stamina.
			Assert.Equal(2, StaminaManager.Instance.Stamina);
			Assert.Equal(2, (int)SaveGame.SaveGameService.Instance.ServerJson["StaminaManager.stamina"]);
			Assert.Empty(FB.Inbox);
			var bar = UnityEngine.Object.FindObjectOfType<FuelBar>().GetComponentInChildren<TextV2>();
			Assert.Equal("2", bar.text);
			// The bar keeps following stamina after the load: removing 1 shows "1".
			StaminaManager.Instance.Remove(1);
			Assert.Equal("1", bar.text);
		}
		finally
		{
			SignOut();
		}
	}

	[Fact]
	public void WithoutFacebookOrFriendsTheWindowShowsTheLimitAndADisabledButton()
	{
		try
		{
			// Runs once signed out (null) and once signed in with no friends. Both give the same
			// window, and only HasFriendList tells them apart.
			foreach (var friends in new[] { null, new KeyValuePair<string, string>[0] })
			{
				ShowMap(friends);
				var menu = Present(FbRequests.RequestMode.SendFuel);
				Assert.Empty(Panels(menu));
				Assert.True(LimitText(menu).activeSelf);
				Assert.False(SendButton(menu).interactable);
				Assert.Equal(friends != null, FbFriends.HasFriendList);
				Close(menu);
			}
		}
		finally
		{
			SignOut();
		}
	}

	[Fact]
	public void UncheckingFriendsClearsSelectAllAndACancelledRequestKeepsTheWindowAndTheFriends()
	{
		try
		{
			ShowMap(Ann, Bob);
			var menu = Present(FbRequests.RequestMode.SendFuel);
			var panels = Panels(menu);
			// Single fails unless the menu holds exactly one Toggle, the select-all.
			var selectAll = menu.GetComponentsInChildren<Toggle>().Single();
			// A panel's own "button" toggles its check. Unchecking one clears select-all, and the
			// send button stays usable until no friend is checked.
			panels[0].GetComponentsInChildren<Button>().First(b => b.name == "button").onClick.Invoke();
			Assert.False(panels[0].IsChecked);
			Assert.True(panels[1].IsChecked);
			Assert.False(selectAll.isOn);
			Assert.True(SendButton(menu).interactable);
			panels[1].GetComponentsInChildren<Button>().First(b => b.name == "button").onClick.Invoke();
			Assert.False(SendButton(menu).interactable);
			// Turning select-all on checks every panel again.
			selectAll.isOn = true;
			Assert.All(panels, p => Assert.True(p.IsChecked));

			// The player cancels Facebook's dialog: nothing sent, the window stays, nobody is limited.
			FB.CancelRequests = true;
			SendButton(menu).onClick.Invoke();
			PlayerLoop.RunFrames(5);
			Assert.True(menu.IsShowing);
			Assert.Empty(FB.Requests);
			// Both friends stay permitted for SendFuel, since the cancelled request recorded no
			// sent day.
			Assert.Equal(2, FbRequests.GetPermittedFriends(FbRequests.RequestMode.SendFuel).Count());
			Close(menu);
		}
		finally
		{
			SignOut();
		}
	}

	[Fact]
	public void TheInvitePanelInvitesThroughTheAppLinkAndAPictureWithoutAnIdIsThePlaceholder()
	{
		try
		{
			ShowMap(Ann);
			var menu = Present(FbRequests.RequestMode.AskFuel);
			menu.GetComponentInChildren<FbInvitePanel>().GetComponentInChildren<Button>().onClick.Invoke();
			// The invite button sends FbRequests.AppInviteLink as the only mobile invite URI.
			Assert.Equal(new[] { new Uri(FbRequests.AppInviteLink) }, FB.Mobile.Invites);

			var picture = Panels(menu)[0].GetComponentInChildren<FbUserPicture>();
			var photo = picture.GetComponentsInChildren<Image>().First(i => i.name == "photo");
			// defaultPhotoSprite is private, so it is read by reflection to compare against.
			var placeholder = (Sprite)typeof(FbUserPicture).GetField("defaultPhotoSprite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(picture);
			Assert.NotSame(placeholder, photo.sprite);
			// Init with a null id falls back to the placeholder. Init with an id shows that id's
			// picture from FbPicturesStorage.
			picture.Init(null);
			Assert.Same(placeholder, photo.sprite);
			picture.Init("101");
			Assert.Same(FbPicturesStorage.GetPicture("101"), photo.sprite);
			Close(menu);
		}
		finally
		{
			SignOut();
		}
	}
}
