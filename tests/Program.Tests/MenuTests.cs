/*
 * Builds a minimal scene by hand around a real MenuManager and tests how it presents, stacks and
 * hides menus. Build boots a save with a given coin count and puts prefab components under an
 * inactive holder. It wires the MapController, two canvases, the currency and fuel bars, and the
 * manager's private fields by reflection. Only then does it activate the manager, so the manager
 * wakes with every reference set. Tests present menus, close them with RaiseMenuClosed, press the
 * back key, and check CurrentMenu, the parent canvas and the AllMenusClosed count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UI.Blockers;
using UnityEngine;
using Xunit;

/// <summary>
/// J1 (menus): MenuManager presents the menus of its prefab list and of the bundles, shows the
/// currency bars, and opens QuitConfirmMenu on the back key on the map.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// One CommonUIPrefabs asset is shared by all tests. Each Build sets its empty transform again
	/// and adds it to Resources as CommonUIPrefabs.
	/// </summary>
	static readonly CommonUIPrefabs UIPrefabs = ScriptableObject.CreateInstance<CommonUIPrefabs>();

	GameObject prefabs;
	MenuManager menus;
	Canvas[] canvases;
	/// <summary>
	/// Counts AllMenusClosed raises since the last Build.
	/// </summary>
	int allClosed;

	static void Set(object target, string field, object value)
	{
		var type = target.GetType();
		while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) type = type.BaseType;
		type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static GameObject Child(Transform parent, string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		foreach (var type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>
	/// A prefab under the inactive holder, so only its clones wake.
	/// </summary>
	T Prefab<T>() where T : Component
	{
		return Child(prefabs.transform, typeof(T).Name, typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// A PrefabInstance child whose private prefab field points at the given prefab. The coins and
	/// prem bars both use the same bar prefab this way.
	/// </summary>
	PrefabInstance Holder(Transform parent, GameObject prefab)
	{
		var holder = Child(parent, prefab.name + "Holder", typeof(PrefabInstance)).GetComponent<PrefabInstance>();
		Set(holder, "prefab", prefab);
		return holder;
	}

	/// <summary>
	/// Boots the game on a save with these coins, then builds a scene as its file would: the scene
	/// controller with its input module, the canvases, the bars and the MenuManager with its
	/// references. With map false there is no rank bar: a battle.
	/// </summary>
	void Build(int coins, bool map = true, bool premEnabled = false)
	{
		var folder = NewStart.Run();
		// The save holds only MoneyManager.coins_acc and is written before StartGame, so this
		// value is what gets loaded.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"MoneyManager.coins_acc\": " + coins + "}");
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		Settings.Instance.LocalSave.IsPremEnabled = premEnabled;

		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		Set(UIPrefabs, "empty", Child(prefabs.transform, "Empty", typeof(RectTransform)).transform);
		Resources.Add("CommonUIPrefabs", UIPrefabs);
		var bar = Prefab<CurrencyBar>();
		Set(bar, "textAmount", Child(bar.transform, "Text", typeof(TextV2)).GetComponent<TextV2>());

		var controller = new GameObject("MapController");
		// The controller stays inactive while its input module is set, so the module is in place
		// when it wakes.
		controller.SetActive(false);
		Set(controller.AddComponent<MapController>(), "inputModule", controller.AddComponent<InputModule>());
		controller.SetActive(true);

		// canvases[0] holds normal menus and the bars, and canvases[1] holds high-priority menus,
		// as the parent asserts show.
		canvases = new[] { new GameObject("Canvas", typeof(Canvas)).GetComponent<Canvas>(), new GameObject("CanvasHigh", typeof(Canvas)).GetComponent<Canvas>() };
		var hud = canvases[0].transform;
		var go = new GameObject("MenuManager");
		go.SetActive(false);
		menus = go.AddComponent<MenuManager>();
		Set(menus, "canvases", canvases);
		// Only these four menus are registered. ConflictSaveMenu comes from Host.CloudMenus, and a
		// type outside the list, such as AssistantPackShopMenu, makes GetMenu throw.
		Set(menus, "menuPrefabs", new List<CommonMenu> { Prefab<QuitConfirmMenu>(), Prefab<InAppUIBlocker>(), Host.CloudMenus.ConflictSave(prefabs), Prefab<PauseMenu>() });
		Set(menus, "prefabInstanceCoinsBar", Holder(hud, bar.gameObject));
		Set(menus, "prefabInstancePremBar", Holder(hud, bar.gameObject));
		var fuelBar = Child(hud, "FuelBar", typeof(FuelBar)).GetComponent<FuelBar>();
		Set(fuelBar, "textAmount", Child(fuelBar.transform, "Text", typeof(TextV2)).GetComponent<TextV2>());
		Set(menus, "staminaBar", fuelBar);
		// Without a rank bar the back key opens PauseMenu, and bundle menus aren't offered.
		if (map)
		{
			Set(menus, "rankBar", Child(hud, "PlayerRank", typeof(PlayerRank)).GetComponent<PlayerRank>());
		}
		// The count is reset and the handler attached after activation, so each Build counts from
		// zero.
		go.SetActive(true);
		allClosed = 0;
		menus.AllMenusClosed += () => allClosed++;
	}

	[Fact]
	public void J1_APresentedMenuShowsAndClosingTheLastOneRaisesAllMenusClosed()
	{
		Build(100);
		var initialized = false;
		// The init callback runs while the menu is active but not yet showing, and initialized
		// records this.
		var menu = menus.Present<QuitConfirmMenu>(m => initialized = !m.IsShowing && m.gameObject.activeSelf);

		Assert.True(initialized);
		Assert.True(menu.IsShowing && menu.gameObject.activeInHierarchy);
		Assert.Same(menu, menus.CurrentMenu);
		Assert.Same(canvases[0].transform, menu.transform.parent);
		Assert.False(menus.AllMenusAreClosedAndNotBusy);

		// Closing the only menu deactivates it, clears CurrentMenu and raises AllMenusClosed once.
		// Presenting again returns the same instance.
		menu.RaiseMenuClosed();
		Assert.False(menu.IsShowing || menu.gameObject.activeSelf);
		Assert.Null(menus.CurrentMenu);
		Assert.Equal(1, allClosed);
		Assert.Same(menu, menus.Present<QuitConfirmMenu>());
	}

	[Fact]
	public void NothingToHideAboveTheTopMenuOrAMenuPresentedTwiceLeavesTheManagerBusy()
	{
		Build(100);
		var menu = menus.Present<QuitConfirmMenu>();
		var hidden = false;
		// With nothing above the top menu, the callback runs at once.
		menus.HideAllAbove<QuitConfirmMenu>(() => hidden = true);
		Assert.True(hidden);
		// Presenting a menu that is already showing returns null rather than a second copy.
		Assert.Null(menus.Present<QuitConfirmMenu>());

		menu.RaiseMenuClosed();
		Assert.True(menus.AllMenusAreClosedAndNotBusy);
		Assert.Equal(1, allClosed);
	}

	[Fact]
	public void J1_TheCurrencyBarsShowTheSavedCoinsAndFollowThem()
	{
		Build(1234567);
		// Coins are grouped in threes with spaces, so 1234567 shows as "1 234 567". The prem bar
		// stays inactive while prem is off.
		Assert.Equal("1 234 567", menus.CoinsBar.GetComponentInChildren<TextV2>().text);
		Assert.False(menus.PremBar.gameObject.activeSelf);

		// Adding -1234000 leaves 567, which has no separator.
		MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, -1234000);
		Assert.Equal("567", menus.CoinsBar.GetComponentInChildren<TextV2>().text);
	}

	[Fact]
	public void ThePremBarShowsWhenTheSettingsEnablePrem()
	{
		Build(0, premEnabled: true);
		Assert.True(menus.PremBar.gameObject.activeInHierarchy);
		Assert.Equal("0", menus.PremBar.GetComponentInChildren<TextV2>().text);
	}

	[Fact]
	public void J1_TheBackKeyAsksToQuitOnTheMapThenClosesTheTopMenu()
	{
		Build(0);
		// The platform read here is put back in finally, so later tests see it unchanged.
		var platform = StandInSettings.Platform;
		try
		{
			// On the default platform Escape does nothing. On Android it opens QuitConfirmMenu on
			// the map, and a second press closes the top menu.
			Input.PressKey(KeyCode.Escape);
			PlayerLoop.RunFrame(0.1f);
			Assert.Null(menus.CurrentMenu);

			StandInSettings.Platform = RuntimePlatform.Android;
			Input.PressKey(KeyCode.Escape);
			PlayerLoop.RunFrame(0.1f);
			Assert.IsType<QuitConfirmMenu>(menus.CurrentMenu);

			Input.PressKey(KeyCode.Escape);
			PlayerLoop.RunFrame(0.1f);
			Assert.Null(menus.CurrentMenu);
			Assert.Equal(1, allClosed);

			// Rebuilt without the rank bar, the same key opens PauseMenu instead.
			Build(0, map: false);
			StandInSettings.Platform = RuntimePlatform.Android;
			Input.PressKey(KeyCode.Escape);
			PlayerLoop.RunFrame(0.1f);
			Assert.IsType<PauseMenu>(menus.CurrentMenu);
		}
		finally
		{
			StandInSettings.Platform = platform;
		}
	}

	[Fact]
	public void APriorityMismatchOrAnUnregisteredMenuThrows()
	{
		Build(0);
		// ConflictSaveMenu needs HighPriority and QuitConfirmMenu must not have it. Either
		// mismatch throws InvalidOperationException and leaves no current menu.
		Assert.Throws<InvalidOperationException>(() => menus.Present<ConflictSaveMenu>());
		Assert.Throws<InvalidOperationException>(() => menus.Present<QuitConfirmMenu>(null, MenuManager.PresentMenuOptions.HighPriority));
		Assert.Throws<NullReferenceException>(() => menus.GetMenu<AssistantPackShopMenu>());
		Assert.Null(menus.CurrentMenu);

		// A high-priority menu goes under canvases[1] and is read through GetCurrentMenu(High),
		// while CurrentMenu stays null.
		var conflict = menus.Present<ConflictSaveMenu>(null, MenuManager.PresentMenuOptions.HighPriority);
		Assert.Same(canvases[1].transform, conflict.transform.parent);
		Assert.Same(conflict, menus.GetCurrentMenu(MenuManager.MenuPriority.High));
		Assert.Null(menus.CurrentMenu);
	}

	IEnumerator PresentInTurn(List<CommonMenu> shown)
	{
		// Each yield waits until its menu has finished, so the blocker shows only after
		// QuitConfirmMenu closes.
		yield return menus.CoPresentMenuAndWaitUntilFinished<QuitConfirmMenu>(m => shown.Add(m));
		yield return menus.CoPresentMenuAndWaitUntilFinished<InAppUIBlocker>(m => shown.Add(m));
	}

	[Fact]
	public void J1_QueuedMenusComeInTheirOrderEachAfterThePreviousHid()
	{
		Build(0);
		var shown = new List<CommonMenu>();
		menus.StartCoroutine(PresentInTurn(shown));
		PlayerLoop.RunFrames(3);
		Assert.IsType<QuitConfirmMenu>(Assert.Single(shown));

		// Closing the first menu raises AllMenusClosed once, even though the queued blocker
		// follows.
		menus.CurrentMenu.RaiseMenuClosed();
		PlayerLoop.RunFrames(3);
		Assert.IsType<InAppUIBlocker>(shown[1]);
		Assert.Same(shown[1], menus.CurrentMenu);
		Assert.Equal(1, allClosed);

		// HideTopMenu hides the blocker as the new menu shows, and AllMenusClosed is not raised
		// again.
		var next = menus.Present<QuitConfirmMenu>(null, MenuManager.PresentMenuOptions.HideTopMenu);
		Assert.False(shown[1].IsShowing);
		Assert.Same(next, menus.CurrentMenu);
		Assert.Equal(1, allClosed);
	}

	[Fact]
	public void ABundleMenuLoadsFromItsAssetOnTheMapAndIsUnloadedOnceHidden()
	{
		var asset = ScriptableObject.CreateInstance<RouletteScriptable>();
		// The roulette menu comes from a RouletteScriptable under bundles/roulette, and a build
		// without the rank bar can't get it.
		Resources.Add("bundles/roulette", asset);
		Build(0, map: false);
		Assert.Throws<NullReferenceException>(() => menus.GetMenu<RouletteMenu>());

		Build(0);
		// The asset's menu prefab is set after this Build and before the first Present.
		Set(asset, "menu", Prefab<RouletteMenu>());
		var roulette = menus.Present<RouletteMenu>();
		Assert.True(roulette.IsShowing);

		roulette.RaiseMenuClosed();
		// A frame after hiding, the bundle menu is destroyed, which Unity's == null detects, and
		// the next GetMenu makes a new one.
		PlayerLoop.RunFrame(0.1f);
		Assert.True(roulette == null);
		Assert.NotSame(roulette, menus.GetMenu<RouletteMenu>());
	}
}
