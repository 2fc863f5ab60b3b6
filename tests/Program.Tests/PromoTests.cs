/*
 * Tests for the cross promo menu and for the discussion deeplink opened from the map. They show
 * the map through CloudTests.ShowMap and advance the game with PlayerLoop.
 * OpenDiscussionFromTheMap requests discussion 1 before the map appears and records each logged
 * deeplink stage with its game time, so tests check the order and the gaps. The Game Center
 * classes are set on LeaderboardService.Leaderboard through reflection to make the login decline
 * or hang.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Leaderboards;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J18 (cross promo menu) and J19 (a KTPlay discussion deeplink from the map).
/// </summary>
public class PromoTests
{
	[Fact]
	public void J18_CrossPromoMenuShowsTheQuestAndOpensItsLinkAfterTheHide()
	{
		CloudTests.ShowMap(0);
		var quest = new CrossPromoQuest(CrossPromoQuest.PromoType.Menu, "btn.invite", "fb.inviteDescription", "gui.btn.ask", "https://example.com/app");
		// Clearing the list means only URLs opened by this test are counted.
		Application.OpenedURLs.Clear();
		var menu = MenuManager.Instance.Present<CrossPromoMenu>(m => m.Init(quest));
		// One frame lets the menu finish presenting.
		PlayerLoop.RunFrame(0.1f);
		Assert.True(menu.IsShowing);
		// The quest counts as waiting to show later while its menu is showing.
		Assert.True(quest.IsWaitingToShowLater);
		Assert.Equal(new[] { quest.GetTitle(), quest.GetDescription(), quest.GetButtonText() },
			new[] { "labelTitle", "labelDescription", "labelDownload" }.Select(n => menu.GetComponentsInChildren<TextV2>().First(t => t.name == n).text));

		var hidden = 0;
		menu.HideFinished += m => hidden++;
		menu.GetComponentsInChildren<Button>().First(b => b.name == "buttonOpenLink").onClick.Invoke();
		Assert.True(PlayerLoop.RunUntil(() => hidden == 1));
		Assert.Equal(new[] { "https://example.com/app" }, Application.OpenedURLs);

		menu = MenuManager.Instance.Present<CrossPromoMenu>(m => m.Init(quest));
		PlayerLoop.RunFrame(0.1f);
		// Any other button closes the menu without opening the link, so the count stays at one
		// even after extra frames.
		menu.GetComponentsInChildren<Button>().First(b => b.name != "buttonOpenLink").onClick.Invoke();
		Assert.True(PlayerLoop.RunUntil(() => !menu.IsShowing));
		PlayerLoop.RunFrames(5);
		Assert.Single(Application.OpenedURLs);
	}

	/// <summary>
	/// The map's deeplink process as KTPlayManager logs it outside production: stage or status, at
	/// the game's time.
	/// </summary>
	static List<Tuple<string, float>> OpenDiscussionFromTheMap(Action beforeMap = null)
	{
		var steps = new List<Tuple<string, float>>();
		Application.LogCallback callback = (condition, stack, type) =>
		{
			if (condition.StartsWith("KTPlay: KTPlayDeeplink+OpeningProcess"))
			{
				// The text between "Status: " and the next ";" is the status. For Processing, the
				// text between "Processing: " and "]" names the stage instead.
				var status = condition.Split(new[] { "Status: ", ";" }, StringSplitOptions.None)[1];
				steps.Add(Tuple.Create(status == "Processing" ? condition.Split(new[] { "Processing: ", "]" }, StringSplitOptions.None)[1] : status, Time.time));
			}
		};
		// Subscribing before the map shows catches the first stages. The finally unsubscribes so
		// later tests do not collect these logs.
		Application.logMessageReceived += callback;
		try
		{
			// Setting the request before the map shows is what starts the deeplink process when
			// the map loads.
			MapLoader.KTPlaySetDiscussionRequested = 1;
			CloudTests.ShowMap(0, beforeMap);
			return steps;
		}
		finally
		{
			Application.logMessageReceived -= callback;
		}
	}

	[Fact]
	public void J19_ADiscussionDeeplinkFromTheMapGoesThroughTheFakeKTPlay()
	{
		var steps = OpenDiscussionFromTheMap();
		Assert.Equal(new[] { "CheckingRequest", "LoggingIn", "WaitingKTPlayAvailable", "Finishing", "InsideKTPlay", "Ready" }, steps.Select(s => s.Item1));
		// Finishing to InsideKTPlay takes 2 to 2.1 seconds of game time, and InsideKTPlay to Ready
		// takes 5 to 5.1.
		Assert.InRange(steps[4].Item2 - steps[3].Item2, 2f, 2.1f);
		Assert.InRange(steps[5].Item2 - steps[4].Item2, 5f, 5.1f);
		Assert.True(LeaderboardService.Instance.IsAuthenticated);
		// The request is cleared once handled, so the next map show does not open it again.
		Assert.Null(MapLoader.KTPlaySetDiscussionRequested);
	}

	/// <summary>
	/// A Game Center whose player declines to sign in.
	/// </summary>
	class DecliningGameCenter : IGameCenter
	{
		public override bool IsAuthenticated { get { return false; } }
		public override string LocalPlayerId { get { return null; } }
		public override string LocalPlayerAlias { get { return null; } }
		/// <summary>
		/// The callback answers false at once, so the login fails before any view waits.
		/// </summary>
		public override void Authenticate(Action<bool> callback) { callback(false); }
		public override void GenerateIdentityVerificationSignature() { }
	}

	/// <summary>
	/// A Game Center whose login view is still open until the test closes it.
	/// </summary>
	class PendingGameCenter : DecliningGameCenter
	{
		public Action<bool> Close;
		/// <summary>
		/// The callback is kept instead of called, so the login stays pending until the test calls
		/// Close.
		/// </summary>
		public override void Authenticate(Action<bool> callback) { Close = callback; }
	}

	[Fact]
	public void ADeclinedLoginFailsTheDeeplinkWhereALoginViewExists()
	{
		var warnings = new List<string>();
		Application.LogCallback callback = (condition, stack, type) => { if (condition.StartsWith("WarningMessageManager")) warnings.Add(condition); };
		Application.logMessageReceived += callback;
		try
		{
			// The declining Game Center is set through beforeMap, after the reset in ShowMap but
			// before the deeplink runs.
			var steps = OpenDiscussionFromTheMap(() => typeof(LeaderboardService).GetProperty("Leaderboard").SetValue(LeaderboardService.Instance, new DecliningGameCenter()));
			// The process fails right after LoggingIn, and the warning names the declined login as
			// the reason.
			Assert.Equal(new[] { "CheckingRequest", "LoggingIn", "Failed" }, steps.Select(s => s.Item1));
			Assert.Contains(warnings, w => w.Contains("Failure: UserDontWantToLogin"));
		}
		finally
		{
			Application.logMessageReceived -= callback;
		}
	}

	[Fact]
	public void KTPlayDeeplinkRefusesUnknownLinksAndUnsupportedSDKs()
	{
		CloudTests.ShowMap(0);
		// An unknown discussion id throws a plain Exception, the exact type Assert.Throws
		// requires.
		Assert.Throws<Exception>(() => new KTPlayDeeplink(new KTPlayFakeManager()).Open(new KTPlayDeeplink.SetDiscussionOptions(99)));
		// The manager's own deeplink fails with InvalidEnviroment, while the fake manager gets as
		// far as login.
		var process = KTPlayManager.Instance.Deeplink.Open(new KTPlayDeeplink.SetDiscussionOptions(1));
		Assert.Equal(KTPlayDeeplink.OpeningStatus.Failed, process.Status);
		Assert.Equal(KTPlayDeeplink.FailedReason.InvalidEnviroment, process.Failure);

		// A login view that closes after ForceQuit leaves the quit process as it is.
		var gameCenter = new PendingGameCenter();
		typeof(LeaderboardService).GetProperty("Leaderboard").SetValue(LeaderboardService.Instance, gameCenter);
		var deeplink = new KTPlayDeeplink(new KTPlayFakeManager());
		process = deeplink.Open(new KTPlayDeeplink.SetDiscussionOptions(1));
		// The process waits in LoggingIn because the pending Game Center has not answered.
		Assert.True(process.IsProcessing(KTPlayDeeplink.ProcessingStage.LoggingIn));
		deeplink.ForceQuit();
		// The late answer comes after ForceQuit and does not replace its failure reason.
		gameCenter.Close(false);
		Assert.Equal(KTPlayDeeplink.FailedReason.ForceQuit, process.Failure);
	}
}
