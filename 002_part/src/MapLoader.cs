/*
 * Runs the map scene once it has loaded. Start launches one coroutine that waits for privacy
 * acceptance, may go straight into a battle, plays the completion animations, and then shows the
 * rank, set, migration and weekly-event menus one after another. After that it handles syncing, a
 * launch notification or a requested menu, and the quest panel animations. A counter of running
 * unlock coroutines, read through IsShowUnlockablesFinished, lets the level-gained rank menu and
 * the launch notification handling wait until that sequence and any tile animation are done. The
 * static requested menu and discussion id can be set before the scene exists, and the sequence
 * consumes them. Instance is set in Awake and cleared in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapLoader : MonoBehaviour
{
	public enum RequestedMenu
	{
		None,
		TimeBoxes,
		TeamMenu,
		LeaderboardMenu,
		PVPMenu
	}

	/// <summary>
	/// Static so a menu can be requested before this scene's MapLoader exists. CoShowUnlockables
	/// reads it and resets it to None.
	/// </summary>
	private static MapLoader.RequestedMenu staticRequestedMenu = MapLoader.RequestedMenu.None;

	[SerializeField]
	private CameraScroller cameraScroller;

	[SerializeField]
	private PrefabInstance questPanelsInstance;

	[SerializeField]
	private LoadingMapEffect loadingMapEffect;

	private bool mapScaleAnimationComplete;

	private bool isShowingRankGainedMenu;

	/// <summary>
	/// int.MinValue means no pass has started yet, so IsShowUnlockablesFinished stays false until
	/// the first CoShowUnlockables sets the count to 1 and later brings it down to 0.
	/// </summary>
	private int showUnlockablesCoroutinesCount = int.MinValue;

	private Coroutine coWaitForUnlockablesAfterLoadScreen;

	private List<QuestsPanel> questPanels;

	private bool didHandleBattleLoadOnStart;

	private bool mapLoadingEffectStarted;

	public static MapLoader Instance { get; private set; }

	/// <summary>
	/// The discussion id is kept only until CoShowUnlockables opens the deep link, and then it is
	/// set back to null.
	/// </summary>
	public static int? KTPlaySetDiscussionRequested { get; set; }

	public bool IsShowUnlockablesFinished
	{
		get
		{
			return showUnlockablesCoroutinesCount == 0;
		}
	}

	public static void RequestMenu(MapLoader.RequestedMenu menu)
	{
		staticRequestedMenu = menu;
	}

	private void Awake()
	{
		Instance = this;
		AudioPlayer.Instance.PlayMusic(AudioPlayer.MusicTrack.Menu, null);
		SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.EnterTheMap());
		// The quest panels are collected before ApplySafeAreaInset runs, because that method
		// shifts questPanels[0] and questPanels[1].
		RectTransform questPanelsRoot = questPanelsInstance.GetInstance<RectTransform>();
		questPanels = new List<QuestsPanel>();
		for (int i = 0; i < questPanelsRoot.childCount; i++)
		{
			questPanels.Add(questPanelsRoot.GetChild(i).GetComponent<QuestsPanel>());
		}
		ApplySafeAreaInset();
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void OnEnable()
	{
		RankStorage.Instance.LevelGained += OnLevelGained;
		MenuManager.Instance.AllMenusClosed += OnAllMenusClosed;
	}

	private void OnDisable()
	{
		RankStorage.Instance.LevelGained -= OnLevelGained;
		// This null check lets unsubscribing be skipped when MenuManager is already gone as this
		// object is disabled.
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.AllMenusClosed -= OnAllMenusClosed;
		}
	}

	private void Start()
	{
		if (!ConfigAndDateLoader.Instance.IsConfigLoaded)
		{
			throw new UnityException("config is not loaded");
		}
		// GetMissionToLoad returns a mission only while this flag is false, so a battle can be
		// auto-loaded only on the first start.
		didHandleBattleLoadOnStart = !MapController.Instance.IsFirstStart;
		DiscountsManager.Instance.ProcessDiscounts();
		cameraScroller.gameObject.SetActive(true);
		ShowUnlockables();
		// The first pass has turned the load screen (the black camera) off.
		OnLoadScreenFinished();
	}

	public void ShowUnlockables()
	{
		StartCoroutine(CoShowUnlockables());
	}

	private IEnumerator CoShowUnlockables()
	{
		// The first pass replaces the sentinel with 1. Example: MinValue becomes 1, then the
		// decrement further down makes it 0 and the pass counts as finished. Each later pass adds
		// one to the current count.
		showUnlockablesCoroutinesCount = ((showUnlockablesCoroutinesCount != int.MinValue) ? (showUnlockablesCoroutinesCount + 1) : 1);
		MapController.Instance.BlackCamera.gameObject.SetActive(false);
		MapController.Instance.CanvasHUD.gameObject.SetActive(true);
		MissionInfo missionInfo = GetMissionToLoad();
		// The privacy menu is shown before anything else, and the coroutine polls every frame
		// until the player has chosen.
		if (PrivacyManager.Instance.PrivacyState == PrivacyManager.State.Undefined)
		{
			StartMapLoadingEffect();
			PrivacyAcceptMenu.Mode mode = PrivacyAcceptMenu.Mode.CloseMenuOnAccept;
			MenuManager.Instance.Present(delegate(PrivacyAcceptMenu m)
			{
				m.Init(mode);
			});
			while (PrivacyManager.Instance.PrivacyState == PrivacyManager.State.Undefined)
			{
				yield return null;
			}
		}
		// A pending mission goes straight to battle only when no promo purchases are waiting.
		// Otherwise those purchases are processed first, and the battle is loaded further down.
		if (missionInfo != null && !Billing.StoreService.Instance.HasUnconsumedPromoIAPs)
		{
			MapController.Instance.LoadBattle(missionInfo);
			yield break;
		}
		if (KTPlayManager.Instance.IsFeatureAvailable && KTPlayManager.Instance.WasSuccessLoginBeforeShow)
		{
			KTPlayManager.Log("Calling TryInstantiateKTplayObject on MapLoader.Start()");
			KTPlayManager.Instance.TryInstantiateKTplayObject(KTPlayStarter.OnCompleteBehaviour.None);
		}
		StartMapLoadingEffect();
		if (KTPlaySetDiscussionRequested.HasValue)
		{
			KTPlayDeeplink.OpeningProcess process = null;
			KTPlayDeeplink.IDeeplinkOptions options = new KTPlayDeeplink.SetDiscussionOptions(KTPlaySetDiscussionRequested.Value);
			if (!Game.IsProduction && !KTPlayManager.Instance.SupportedEnviroment)
			{
				KTPlayFakeManager ktplayService = new KTPlayFakeManager();
				KTPlayDeeplink ktplayDeeplink = new KTPlayDeeplink(ktplayService);
				process = ktplayDeeplink.Open(options);
			}
			else
			{
				process = KTPlayManager.Instance.Deeplink.Open(options);
			}
			KTPlaySetDiscussionRequested = null;
			// This waits for the deep link to finish or time out before any map animation plays.
			yield return StartCoroutine(WaitForKTPDeeplinkProcessing(process));
		}
		yield return MapController.Instance.MapViewer.StartCoroutine(MapController.Instance.MapViewer.CoAnimateCompletedMission());
		yield return MapController.Instance.MapViewer.StartCoroutine(MapController.Instance.MapViewer.CoAnimateCompleteEventBattle());
		// This flag is set by the loading effect's completion callback. The effect is always
		// started just above, so the wait ends when that callback fires.
		while (!mapScaleAnimationComplete)
		{
			yield return null;
		}
		if (RankStorage.Instance.NeedTakeReward)
		{
			yield return new WaitForSeconds(0.2f);
		}
		yield return StartCoroutine(CoShowRankGainedMenu());
		yield return StartCoroutine(CoShowSetCompletedMenu());
		yield return StartCoroutine(CoShowMigrationMenu());
		yield return StartCoroutine(CoShowWeeklyEventWelcomeScreen());
		KTPlayManager.Instance.ReActivate();
		// Writes to local storage during sync are allowed only after the startup menus have been
		// shown.
		SyncManager.Instance.IsAllowedToWriteLocalOnSync = true;
		if (Billing.StoreService.Instance.HasUnconsumedPromoIAPs)
		{
			yield return CoAwaitSyncAndConsumePromoIAPs();
			if (missionInfo != null)
			{
				MapController.Instance.LoadBattle(missionInfo);
				yield break;
			}
		}
		else
		{
			FacebookManager.FbLogin.CheckFBAccessTokenValidity(delegate(bool possibleSync)
			{
				if (possibleSync)
				{
					SyncManager.Instance.Synchronize();
				}
			});
		}
		// The pass is marked as finished before the notification and menu handling, so work
		// waiting on IsShowUnlockablesFinished can run from here.
		showUnlockablesCoroutinesCount--;
		// When a launch notification opens a menu, that takes the place of both the requested menu
		// and the PVP-available menu.
		if (!HandleLaunchNotification())
		{
			if (staticRequestedMenu != RequestedMenu.None)
			{
				switch (staticRequestedMenu)
				{
				case RequestedMenu.TimeBoxes:
					MenuManager.Instance.Present(delegate(TimeBoxesMenu m)
					{
						m.Init();
					});
					break;
				case RequestedMenu.TeamMenu:
					MenuManager.Instance.Present(delegate(TeamMenu m)
					{
						m.Init();
					});
					break;
				case RequestedMenu.LeaderboardMenu:
					MenuManager.Instance.Present<WeeklyEventMenu>();
					break;
				case RequestedMenu.PVPMenu:
					MenuManager.Instance.Present(delegate(PVPMenu m)
					{
						m.Init();
					});
					break;
				default:
					throw new Exception("staticRequestedMenu: " + staticRequestedMenu);
				}
				// The request is cleared so it is acted on once. An unknown value throws before
				// this line is reached, so in that case the request is kept.
				staticRequestedMenu = MapLoader.RequestedMenu.None;
			}
			else if (PVPManager.Instance.NeedShowPVPAvailableMenu)
			{
				MenuManager.Instance.Present(delegate(PVPAvailableMenu m)
				{
					m.Init();
				});
			}
		}
		// The panels animate one after another, and each one finishes before the next begins.
		foreach (QuestsPanel questPanel in questPanels)
		{
			yield return questPanel.StartCoroutine(questPanel.CoAnimateCompletedAndNewQuests());
		}
	}

	private void StartMapLoadingEffect()
	{
		// This guard means only one effect is ever created, even though both the privacy branch
		// and the main path call this method.
		if (!mapLoadingEffectStarted)
		{
			mapLoadingEffectStarted = true;
			LoadingMapEffect loadingMapEffect = UnityEngine.Object.Instantiate(this.loadingMapEffect);
			loadingMapEffect.transform.SetParent(MapController.Instance.CanvasHUD.transform, false);
			loadingMapEffect.StartEffect(MapController.Instance.MainCamera, delegate
			{
				mapScaleAnimationComplete = true;
			});
		}
	}

	private MissionInfo GetMissionToLoad()
	{
		if (!didHandleBattleLoadOnStart)
		{
			didHandleBattleLoadOnStart = true;
			// Outside production, a stored debug mission id greater than zero takes priority over
			// the first-mission rule.
			if (!Game.IsProduction && Settings.Instance.LocalSave.LastDebugMissionToStartId > 0)
			{
				return MissionsStorage.Instance.GetMission(Settings.Instance.LocalSave.LastDebugMissionToStartId);
			}
			// The first mission is chosen only when there are no packs to refund and it has never
			// been attempted. Otherwise null means no battle is loaded.
			if (Migration.Instance.PacksToRefund == 0 && MissionsStorage.Instance.GetMissionData(MissionsStorage.Instance.FirstMission.Id, true).Attempts == 0)
			{
				return MissionsStorage.Instance.FirstMission;
			}
		}
		return null;
	}

	/// <summary>
	/// With a leaderboard id or a Facebook login, the token check is retried until a
	/// sync can start. The method then waits for a full sync before processing the promo purchases.
	/// </summary>
	private IEnumerator CoAwaitSyncAndConsumePromoIAPs()
	{
		// Without a leaderboard player id and with Facebook login still uninitialized, the sync
		// wait is skipped and the promo purchases are processed right away.
		if (!string.IsNullOrEmpty(Leaderboards.LeaderboardService.Instance.PlayerId) || FacebookManager.FbLogin.State != FacebookManager.FbLogin.LoginState.Uninitialized)
		{
			bool syncStarted = false;
			do
			{
				// This flag is reset on each round, so the WaitUntil below waits only for this
				// round's token-check callback.
				bool fbChecked = false;
				FacebookManager.FbLogin.CheckFBAccessTokenValidity(delegate(bool possibleSync)
				{
					if (possibleSync)
					{
						SyncManager.Instance.Synchronize(true);
						syncStarted = true;
					}
					fbChecked = true;
				});
				yield return new WaitUntil(() => fbChecked);
			}
			while (!syncStarted);
			yield return new WaitUntil(() => SyncManager.Instance.DidFullSyncAtLeastOnce);
		}
		yield return Billing.StoreService.Instance.ProcessPromoIAPs();
	}

	private IEnumerator WaitForKTPDeeplinkProcessing(KTPlayDeeplink.OpeningProcess process)
	{
		int processingTimeSeconds = 0;
		while (true)
		{
			// Seconds count toward the 15-second limit only while the process is not logging in.
			// Example: 5 s of logging in followed by 15 s of other processing ends the wait after
			// about 20 s. Realtime waits are used, so Time.timeScale does not stretch the limit.
			if (process.Status == KTPlayDeeplink.OpeningStatus.Processing && processingTimeSeconds < 15)
			{
				if (!process.IsProcessing(KTPlayDeeplink.ProcessingStage.LoggingIn))
				{
					processingTimeSeconds++;
				}
				yield return new WaitForSecondsRealtime(1f);
				continue;
			}
			if (!Game.IsProduction && process.Status == KTPlayDeeplink.OpeningStatus.Failed)
			{
				WarningMessageManager.Instance.ShowMessage(process.ToString());
			}
			// Once processing stops, the coroutine still waits every frame while the player is
			// inside the deep-linked view, and then hides the presenter view.
			while (process.Status == KTPlayDeeplink.OpeningStatus.InsideKTPlay)
			{
				yield return null;
			}
			MapController.Instance.Presenter.View.Hide();
			break;
		}
	}

	public IEnumerator CoAnimateLastOpenedNonMissionTile()
	{
		// Raising the counter keeps IsShowUnlockablesFinished false while the tile animation
		// plays, so the rank menu and the launch notification wait for it to end.
		showUnlockablesCoroutinesCount++;
		MapController.Instance.MapViewer.GiveExpFromOpenedTiles();
		yield return StartCoroutine(MapController.Instance.MapViewer.CoAnimateLastOpenedTile());
		showUnlockablesCoroutinesCount--;
	}

	private void OnLevelGained()
	{
		StartCoroutine(CoShowRankMenuOnLevelGained());
	}

	private IEnumerator CoShowRankMenuOnLevelGained()
	{
		// This waits 0.2 s, then waits for any reward animation and the unlock sequence to finish,
		// so the rank menu does not appear on top of them.
		yield return new WaitForSeconds(0.2f);
		while (MapController.Instance.MapViewer.IsAnimatingReward || !IsShowUnlockablesFinished)
		{
			yield return null;
		}
		yield return StartCoroutine(CoShowRankGainedMenu());
	}

	private IEnumerator CoShowRankGainedMenu()
	{
		// This flag stops the startup sequence and a level-gained event from running two
		// presenting loops at once.
		if (!isShowingRankGainedMenu)
		{
			isShowingRankGainedMenu = true;
			// The menu is presented again while RankStorage still reports a reward to take. Each
			// showing is awaited until it finishes.
			while (RankStorage.Instance.NeedTakeReward)
			{
				yield return MenuManager.Instance.CoPresentMenuAndWaitUntilFinished<RankGainedMenu>();
			}
			isShowingRankGainedMenu = false;
		}
	}

	private IEnumerator CoShowSetCompletedMenu()
	{
		if (SetManager.Instance.IsSetHaveMaxEarnedStars(SetManager.Instance.ActiveSet) && !SetManager.Instance.WasSetCompletedMenuShowed(SetManager.Instance.ActiveSet))
		{
			yield return MenuManager.Instance.CoPresentMenuAndWaitUntilFinished<SetCompletedMenu>();
		}
	}

	private IEnumerator CoShowMigrationMenu()
	{
		if (Migration.Instance.PacksToRefund != 0)
		{
			yield return MenuManager.Instance.CoPresentMenuAndWaitUntilFinished(delegate(NewUpdateMenu m)
			{
				m.Init(Migration.Instance.IsPayingUser, Migration.Instance.PacksToRefund);
			});
		}
	}

	private IEnumerator CoShowWeeklyEventWelcomeScreen()
	{
		if (WeeklyEventManager.Instance.NeedShowScreen)
		{
			yield return MenuManager.Instance.CoPresentMenuAndWaitUntilFinished<WeeklyEventWelcomeScreen>(null, MenuManager.PresentMenuOptions.HideAllMenus);
		}
	}

	public void OnLoadScreenFinished()
	{
		SyncManager.Instance.Synchronize();
		FacebookManager.FbRequests.LoadInbox();
		// Only one waiting coroutine exists at a time. The field is cleared when that coroutine
		// ends, so a later call can start a new one.
		if (coWaitForUnlockablesAfterLoadScreen == null)
		{
			coWaitForUnlockablesAfterLoadScreen = StartCoroutine(CoWaitForUnlockablesAfterLoadScreen());
		}
	}

	private IEnumerator CoWaitForUnlockablesAfterLoadScreen()
	{
		while (!IsShowUnlockablesFinished)
		{
			yield return null;
		}
		HandleLaunchNotification();
		coWaitForUnlockablesAfterLoadScreen = null;
	}

	private bool HandleLaunchNotification()
	{
		NotificationType launchNotificationToHandle = NotificationManager.Instance.LaunchNotificationToHandle;
		if (launchNotificationToHandle == NotificationType.None)
		{
			return false;
		}
		// The notification is marked as handled before its feature is checked. If TimeBoxes or PVP
		// is unavailable, it is dropped and the method returns false.
		NotificationManager.Instance.SetLaunchNotificationHandled();
		switch (launchNotificationToHandle)
		{
		case NotificationType.ClaimTimeBox:
			if (!TimeBoxes.Instance.IsFeatureAvailable)
			{
				return false;
			}
			PresentTimeBoxesMenu();
			break;
		case NotificationType.PVPLeagueEnded:
		case NotificationType.PVPLeagueEndedSoon:
			if (PVPManager.Instance.PVPAvailabilityState != PVPManager.PVPAvailability.FightAvailable)
			{
				return false;
			}
			PresentPVPMenu();
			break;
		default:
			return false;
		}
		// True means a TimeBoxes or PVP menu was presented, or was already showing.
		// CoShowUnlockables then skips the requested menu.
		return true;
	}

	private void PresentTimeBoxesMenu()
	{
		// If the menu is already showing, it is not presented again.
		if (!MenuManager.Instance.GetMenu<TimeBoxesMenu>().IsShowing)
		{
			MenuManager.Instance.Present(delegate(TimeBoxesMenu m)
			{
				m.Init();
			}, MenuManager.PresentMenuOptions.HideAllMenus);
		}
	}

	private void PresentPVPMenu()
	{
		if (!MenuManager.Instance.GetMenu<PVPMenu>().IsShowing)
		{
			MenuManager.Instance.Present(delegate(PVPMenu m)
			{
				m.Init();
			}, MenuManager.PresentMenuOptions.HideAllMenus);
		}
	}

	private void OnAllMenusClosed()
	{
	}

	private void ApplySafeAreaInset()
	{
		// The left panel moves right by the left safe-area inset, and the right panel moves left
		// by the right inset. Example: a left inset of 44 moves a panel at x = 10 to x = 54. Any
		// panels after the second are not moved.
		if (questPanels.Count >= 1)
		{
			int leftInset = ScreenUtils.GetSafeAreaInsetForHUD(ScreenUtils.Edge.Left);
			questPanels[0].transform.SetLocalX(questPanels[0].transform.localPosition.x + leftInset);
		}
		if (questPanels.Count >= 2)
		{
			int rightInset = ScreenUtils.GetSafeAreaInsetForHUD(ScreenUtils.Edge.Right);
			questPanels[1].transform.SetLocalX(questPanels[1].transform.localPosition.x - rightInset);
		}
	}
}
