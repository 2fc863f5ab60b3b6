/*
 * Drives CardMenu, the unit card opened from the map's team menu, through a full map boot.
 * ShowTeam writes a save and starts the game. It wins each mission of the active set, registers
 * the map and an empty Battle scene, requests the team menu and loads Map, dismissing other
 * showing menus until the team menu is current. Tap presses the team button named after a unit and
 * fetches the CardMenu; Current picks the one UnitUpgradeContent with filled Panels, and Panels
 * reads its stat texts. The tests swipe through the card's unit list, reserve items in unit slots,
 * and check stats, the level icon and the save written back.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J9: a unit's card (CardMenu) from the map's team menu, its reserved items and level icon.
/// </summary>
public class CardMenuTests
{
	/// <summary>
	/// Boots a played save with these saved values (the bundled config, or the one given), asks the
	/// map for the team menu and loads it; taps the map's other queued menus until the team menu shows.
	/// </summary>
	static (string, TeamMenu) ShowTeam(string save, JObject config = null)
	{
		var folder = NewStart.Run();
		if (config != null)
		{
			NewStart.Server.Files["/dat"] = System.Text.Encoding.UTF8.GetBytes(config.ToString());
		}
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), save);
		NewStart.StartGame();
		// The save must load before the privacy and mission state below is changed on top of it.
		Assert.True(SaveGameService.Instance.LoadUserData());
		PrivacyManager.Instance.Accept();
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		Host.MapScene.Register();
		// Battle is registered with an empty builder so a request to load it builds nothing.
		SceneManager.RegisterBuilder("Battle", () => { });
		MapLoader.RequestMenu(MapLoader.RequestedMenu.TeamMenu);
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			// Each frame, every other showing CommonMenu has its first button pressed as its close
			// control, until the team menu is current.
			foreach (var menu in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing && !(m is TeamMenu)))
			{
				menu.GetComponentInChildren<Button>().onClick.Invoke();
			}
			return MenuManager.Instance != null && MenuManager.Instance.CurrentMenu is TeamMenu;
		}));
		return (folder, (TeamMenu)MenuManager.Instance.CurrentMenu);
	}

	static CardMenu Tap(TeamMenu team, CreatureTemplate.CreatureType unit)
	{
		// Single throws unless exactly one button carries the unit's name.
		team.GetComponentsInChildren<Button>().Single(b => b.name == unit.ToString()).onClick.Invoke();
		// Five frames let the card open before it is fetched.
		PlayerLoop.RunFrames(5);
		return MenuManager.Instance.GetMenu<CardMenu>();
	}

	/// <summary>
	/// The card shown: only the current content holds the stat panels.
	/// </summary>
	static UnitUpgradeContent Current(CardMenu card)
	{
		// Several contents sit side by side for swiping, and Single requires that exactly one of
		// them has filled panels.
		return card.GetComponentsInChildren<UnitUpgradeContent>().Single(c => c.transform.Find("Panels").childCount > 0);
	}

	static string[] Panels(CardMenu card)
	{
		return Current(card).transform.Find("Panels").GetComponentsInChildren<TextV2>().Select(t => t.text).ToArray();
	}

	static int BattleHp(CreatureTemplate.CreatureType unit)
	{
		// Battle health includes the rank and reserved item bonuses from GetBonusBattle, e.g. the
		// policeman's 45 plus one helmet's 15 gives 60.
		return new CreatureInstance(UnitsManager.Instance.GetCreature(unit), UnitUpgradeManager.Instance.GetBonusBattle(unit)).HealthPoints.Max;
	}

	/// <summary>
	/// One helmet in the inventory, Charlotte claimed and the farmer at rank 2, so the team lists
	/// farmer, policeman, charlotte in that order.
	/// </summary>
	const string Save = "{\"ItemStorage.Inventory\": {\"helmet\": 1}, \"UnitsManager.ClaimedUnits\": \"h_charlotte\", \"UnitUpgradeManager.Ranks\": {\"h_farmer\": 2}}";

	[Fact]
	public void J9_ACardShowsTheUnitsStatsSwipesInOrderAndComesBackAfterTheShop()
	{
		var (folder, team) = ShowTeam(Save);
		Assert.Equal(new[] { "h_farmer", "h_policeman", "h_charlotte" }, team.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("h_")).Select(b => b.name));
		var card = Tap(team, CreatureTemplate.CreatureType.h_farmer);
		Assert.True(card.IsShowing);
		// The level icon shows the farmer's saved rank, 2.
		Assert.Equal("2", Current(card).GetComponentInChildren<UnitLevelIcon>().GetComponentInChildren<TextV2>().text);
		// unit_h_farmer: hp 60, damage 8, speed 4; fortune (0.1 * 10 + 30) / 2 rounded.
		Assert.Equal(new[] { "Health 60", "Melee 8", "Ranged 0", "Speed 4", "Fortune 16" }, Panels(card));

		Current(card).SwipeHandler.OnSwipe(true);
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, card.UnitId);
		Assert.Equal("Health 45", Panels(card)[0]);
		var helmet = ItemStorage.Instance.GetAbstractItem("helmet");
		// Reserving the helmet raises battle health at once, while the open card still shows 45
		// until it is rebuilt after the shop.
		ItemStorage.Instance.UnitReservedItems.SetItem(CreatureTemplate.CreatureType.h_policeman, 0, helmet);
		Assert.Equal(45 + 15, BattleHp(CreatureTemplate.CreatureType.h_policeman));

		// The shop from the card hides it; closing the shop brings the card back on the same unit.
		var shop = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(AssistantPackShopMenu.OpenState.ShopButton, false), MenuManager.PresentMenuOptions.HideAllMenusAndRestoreOnPresentedMenuClosed);
		// Ninety frames let the shop finish presenting and hide the card.
		PlayerLoop.RunFrames(90);
		Assert.False(card.IsShowing);
		shop.GetComponentsInChildren<Button>().First(b => b.name == "FullscreenCloseButton").onClick.Invoke();
		PlayerLoop.RunFrames(30);
		card = MenuManager.Instance.GetMenu<CardMenu>();
		Assert.True(card.IsShowing);
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, card.UnitId);
		Assert.Equal("Health 60", Panels(card)[0]);
		Assert.Equal("helmet", Current(card).transform.Find("Slot0").GetComponent<TextV2>().text);

		SaveGameService.Instance.SaveUserData("test");
		// Each unit saves three reserved slots, empty ones as empty strings.
		Assert.Equal(new JArray("helmet", "", ""), JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveServer.json")))["UnitReservedItems"]["h_policeman"]);
		Assert.True(SaveGameService.Instance.LoadUserData());
		// After a reload the helmet is still reserved: 45 + 15 = 60.
		Assert.Equal(60, BattleHp(CreatureTemplate.CreatureType.h_policeman));
	}

	[Fact]
	public void SwipesStopAtTheEndsAndNotAtAllWhenDenied()
	{
		var (_, team) = ShowTeam(Save);
		var card = Tap(team, CreatureTemplate.CreatureType.h_farmer);
		// Swiping back on the first unit stays put; the three forward swipes below stop at the
		// last unit, charlotte.
		Current(card).SwipeHandler.OnSwipe(false);
		Assert.Equal(CreatureTemplate.CreatureType.h_farmer, card.UnitId);
		Current(card).SwipeHandler.OnSwipe(true);
		Current(card).SwipeHandler.OnSwipe(true);
		Current(card).SwipeHandler.OnSwipe(true);
		Assert.Equal(CreatureTemplate.CreatureType.h_charlotte, card.UnitId);
		Current(card).SwipeHandler.OnSwipe(false);
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, card.UnitId);

		// True denies swiping, so neither direction leaves the policeman.
		card.SetUnit(CreatureTemplate.CreatureType.h_policeman, true);
		Current(card).SwipeHandler.OnSwipe(true);
		Current(card).SwipeHandler.OnSwipe(false);
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, card.UnitId);
		// A unit outside the list is shown only with swiping denied.
		card.SetUnit(CreatureTemplate.CreatureType.h_bill, true);
		Assert.Equal(CreatureTemplate.CreatureType.h_bill, card.UnitId);
		// With swiping allowed, a unit outside the list throws from InitContent, naming the list
		// in the message.
		var e = Assert.Throws<Exception>(() => card.SetUnit(CreatureTemplate.CreatureType.h_bill, false));
		Assert.Equal("CardMenu.InitContent, item 'h_bill not found in the list [h_farmer h_policeman h_charlotte]", e.Message);
	}

	[Fact]
	public void HireableUnitsComeLastAndOnlyAtTheirRank()
	{
		var config = JObject.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "primarydata.json")));
		// An unclaimed Charlotte with unlockCoins 300 is listed as hireable, after the player's
		// own units.
		config["unit_h_charlotte"]["unlockCoins"] = 300;
		var (_, team) = ShowTeam("{}", config);
		var card = Tap(team, CreatureTemplate.CreatureType.h_policeman);
		Current(card).SwipeHandler.OnSwipe(true);
		Assert.Equal(CreatureTemplate.CreatureType.h_charlotte, card.UnitId);
		// Not the player's: no upgrade, rank 0: no level icon.
		Assert.Null(Current(card).GetComponentInChildren<UnitLevelIcon>());

		// A rank of 99 keeps Charlotte out of the list, so the swipe from the policeman, now last,
		// stays put.
		config["unit_h_charlotte"]["rank"] = 99;
		(_, team) = ShowTeam("{}", config);
		card = Tap(team, CreatureTemplate.CreatureType.h_policeman);
		Current(card).SwipeHandler.OnSwipe(true);
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, card.UnitId);
	}

	[Fact]
	public void ReservedItemsAddTheirBonusesLeaveTheInventoryAndGoBackWhenReplaced()
	{
		NewStart.Run();
		NewStart.StartGame();
		Assert.True(SaveGameService.Instance.LoadUserData());
		var config = NewStart.Config();
		// Adds a "scope" item giving Ranged +4 at price 10; ApplyConfig must accept the changed
		// config.
		config["item_scope"] = new System.Collections.Generic.Dictionary<string, object> { { "BuyPrice", 10L }, { "UpgradeType", "Ranged" }, { "Bonus", 4L } };
		Assert.True(NewStart.ApplyConfig(config));
		ItemStorage.Instance.AddItem("helmet", 2);
		ItemStorage.Instance.AddItem("scope", 1);
		var reserved = ItemStorage.Instance.UnitReservedItems;
		var policeman = UnitsManager.Instance.GetCreature(CreatureTemplate.CreatureType.h_policeman);
		reserved.SetItem(policeman.UnitId, 0, ItemStorage.Instance.GetAbstractItem("helmet"));
		// Slot 1 stays empty while both helmets are reserved.
		reserved.SetItem(policeman.UnitId, 2, ItemStorage.Instance.GetAbstractItem("helmet"));
		// Two helmets add up; the empty slot adds nothing; other stats stay the config's.
		Assert.Equal(45 + 30, reserved.GetRankAndItemsValue(policeman, UnitUpgradeManager.UpgradeType.Health));
		Assert.Equal(10, reserved.GetRankAndItemsValue(policeman, UnitUpgradeManager.UpgradeType.Ranged));
		// Reserved items leave the available inventory, so no helmet is left there.
		Assert.Empty(ItemStorage.Instance.AvailableInventory.Where(i => i.Item.Id == "helmet"));

		// Replacing slot 2's helmet with the scope sends that helmet back: health 45 + 15, ranged
		// 10 + 4, and one helmet available.
		reserved.SetItem(policeman.UnitId, 2, ItemStorage.Instance.GetAbstractItem("scope"));
		Assert.Equal(45 + 15, reserved.GetRankAndItemsValue(policeman, UnitUpgradeManager.UpgradeType.Health));
		Assert.Equal(10 + 4, reserved.GetRankAndItemsValue(policeman, UnitUpgradeManager.UpgradeType.Ranged));
		Assert.Equal(new[] { "helmet" }, ItemStorage.Instance.AvailableInventory.Select(i => i.Item.Id));

		// The debug bonus: each slot's stat (health, the unit's attack, fortune) once.
		var debug = UnitReservedItems.GetDebugBonus(CreatureTemplate.CreatureType.h_farmer, 5);
		// For the farmer, whose attack is melee, ranged and speed stay 0.
		Assert.Equal(new[] { 5, 5, 0, 0, 5 }, new[] { UnitUpgradeManager.UpgradeType.Health, UnitUpgradeManager.UpgradeType.Melee, UnitUpgradeManager.UpgradeType.Ranged, UnitUpgradeManager.UpgradeType.Speed, UnitUpgradeManager.UpgradeType.Fortune }.Select(debug.GetValue));
	}

	[Fact]
	public void TheLevelIconShowsTheRankWithoutANumberAtRankZeroAndNoTweenAtTheLastRank()
	{
		// Rank 5 is unitUpgrade_maxRank, the last rank.
		var (_, team) = ShowTeam("{\"UnitUpgradeManager.Ranks\": {\"h_farmer\": 5}}");
		var card = Tap(team, CreatureTemplate.CreatureType.h_farmer);
		var icon = Current(card).GetComponentInChildren<UnitLevelIcon>();
		// unitUpgrade_maxRank 5: no upgrade left, the number stays.
		Assert.Equal("5", icon.GetComponentInChildren<TextV2>().text);
		Assert.Equal(0, icon.GetComponentInChildren<SectionSelector>().ActiveSectionIndex);
		// At the last rank the icon's move tween is disabled.
		Assert.False(icon.GetComponentInChildren<DOAnchorPos>().enabled);

		// The policeman next is at rank 0: no number text, section 1, and the tween on.
		Current(card).SwipeHandler.OnSwipe(true);
		icon = Current(card).GetComponentInChildren<UnitLevelIcon>();
		Assert.Null(icon.GetComponentInChildren<TextV2>());
		Assert.Equal(1, icon.GetComponentInChildren<SectionSelector>().ActiveSectionIndex);
		Assert.True(icon.GetComponentInChildren<DOAnchorPos>().enabled);
	}
}
