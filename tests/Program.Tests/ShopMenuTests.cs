/*
 * Boots a won save onto the map scene, opens the shop window through MenuManager and drives it by
 * tapping buttons found by their texts. Each test then checks coins, currencies, packs and the
 * saved file. ShowMap builds the shared starting state and returns the save folder. OpenShop
 * presents the window in a chosen open state and runs frames until it is built, while Card, Find,
 * Slot and Buy locate and press its controls. A tapped store purchase pays nothing until
 * IOSDevice.CompletePurchase, so tests tap first, complete second, then run frames for the payout.
 * Trader labels read as reward and price, and the tests trace the coin arithmetic through them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J7 (shop), J8 (packs) and J12 (trader): the map's shop window as the map scene holds it.
/// </summary>
public class ShopMenuTests
{
	/// <summary>
	/// Boots a played save (privacy accepted, the first set won) with these saved values at the
	/// server date (the bundled config, or the one given), loads the map, taps its queued menus until it shows.
	/// </summary>
	static string ShowMap(DateTime? serverDate = null, string save = "{}", JObject config = null)
	{
		var folder = NewStart.Run();
		// Set before StartGame so the boot reads this config in place of the bundled one.
		if (config != null)
		{
			NewStart.Server.Files["/dat"] = System.Text.Encoding.UTF8.GetBytes(config.ToString());
		}
		// Written before the boot so LoadUserData below loads it. The default "{}" gives an empty
		// save.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), save);
		NewStart.StartGame(serverDate);
		Assert.True(SaveGameService.Instance.LoadUserData());
		PrivacyManager.Instance.Accept();
		// Winning every mission of the active set with full stars makes the save a played one
		// before the map loads.
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		// The last win's reward was given on an earlier map.
		MissionsStorage.Instance.MissionIdToGiveReward = 0;
		Host.MapScene.Register();
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		// Each frame taps the first button of every showing menu, dismissing whatever the map
		// queues. It stops once the map loader exists and has finished showing unlockables.
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			foreach (var menu in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing))
			{
				menu.GetComponentInChildren<Button>().onClick.Invoke();
			}
			return MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished;
		}));
		return folder;
	}

	static AssistantPackShopMenu OpenShop(AssistantPackShopMenu.OpenState state = AssistantPackShopMenu.OpenState.ShopButton, QuestReward attempted = null)
	{
		// Init runs on the presented menu. Five frames let it build its cards before the test
		// looks for them.
		var shop = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(state, false, attempted));
		PlayerLoop.RunFrames(5);
		return shop;
	}

	static readonly byte[] Receipt = { 0x30, 0x82, 0x01 };

	/// <summary>
	/// Returns the first T under root that has, anywhere below it, a TextV2 whose text matches
	/// exactly. It throws if none does.
	/// </summary>
	static T Find<T>(Component root, string text) where T : Component
	{
		return root.GetComponentsInChildren<T>().First(c => c.GetComponentsInChildren<TextV2>().Any(t => t.text == text));
	}

	static QuestRewardCard Card(AssistantPackShopMenu shop, string reward)
	{
		// Uses Single, so two cards with the same reward text would fail the lookup.
		return shop.GetComponentsInChildren<QuestRewardCard>().Single(c => c.TextReward.text == reward);
	}

	static void Buy(QuestRewardCard card)
	{
		// The card's last button is taken as its buy button. Two frames let the tap's handling
		// run.
		card.GetComponentsInChildren<Button>().Last().onClick.Invoke();
		PlayerLoop.RunFrames(2);
	}

	static JObject Saved(string folder)
	{
		return JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveServer.json")));
	}

	[Fact]
	public void ABundleWithoutItsPromoContentIsBoughtWithTheShopOpen()
	{
		ShowMap(new DateTime(2025, 6, 2));
		var menu = MenuManager.Instance.GetMenu<AssistantPackShopMenu>();
		// Emptying the private content list through reflection makes the shop open with no promo
		// content, so the purchase below must complete without it.
		typeof(AssistantPackShopMenu).GetField("contentList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(menu, new List<AssistantPackShopContent.ShopContent_relation>());
		var shop = OpenShop();
		Assert.Null(shop.GetComponentInChildren<AssistantPackShopContent>());

		Billing.StoreService.Instance.RequestPayment(ProductId.ShopBundle_Starter);
		// The payment is requested and completed with no promo on screen. Sixty frames give the
		// payout time, after which the bundle has ended and nothing threw.
		Assert.True(IOSDevice.CompletePurchase("ShopBundle_Starter", "t4", Receipt));
		PlayerLoop.RunFrames(60);
		Assert.Equal(Shop.ShopBundleType.None, Shop.Instance.ActiveShopBundle);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void J7_TheMapsShopShowsStorePricesAndGivesOnlyWhatTheStorePaid()
	{
		var folder = ShowMap();
		var shop = OpenShop();
		Assert.NotNull(shop.TraderContent);
		Assert.Equal("$0.99", Card(shop, "pack legbox 5").TextPrice.text);
		var coinPack = Card(shop, "coins 1000");
		Assert.Equal("$0.99", coinPack.TextPrice.text);

		// The prices shown are the store's. Tapping a coin pack only starts a payment, so coins
		// stay 0 until the store completes it.
		Buy(coinPack);
		Assert.Equal(0, MoneyManager.Instance.Coins);

		// Completion pays 1000, finalizes transaction t1 and saves the new balance to the server
		// file.
		Assert.True(IOSDevice.CompletePurchase("CoinPack1", "t1", Receipt));
		PlayerLoop.RunFrames(2);
		Assert.Equal(1000, MoneyManager.Instance.Coins);
		Assert.Equal("t1", IOSDevice.FinalizedTransaction("CoinPack1"));
		Assert.Equal(1000, (int)Saved(folder)["MoneyManager.coins_acc"]);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void J7_ABundleBoughtInItsDiscountIsGivenOnceSavedAndItsPromoCollapses()
	{
		var folder = ShowMap(new DateTime(2025, 6, 2));
		Assert.Equal(Shop.ShopBundleType.Starter, Shop.Instance.ActiveShopBundle);
		var shop = OpenShop();
		var promo = shop.GetComponentInChildren<AssistantPackShopContent>();
		Assert.Equal("$0.99", promo.GetComponentInChildren<TextV2>().text);

		// Tapping the promo starts the payment without paying, and the shop content stays visible
		// meanwhile.
		promo.GetComponentInChildren<Button>().onClick.Invoke();
		PlayerLoop.RunFrames(2);
		Assert.Equal(0, MoneyManager.Instance.Coins);
		Assert.True(shop.IsContentVisible);

		// Two completions for the same bundle pay it once: 2000 coins, 20 prem and two Shop_Box1
		// packs, not twice that. The bundle then ends, the content hides, the save records it as
		// bought and the last finalized transaction is t3.
		Assert.True(IOSDevice.CompletePurchase("ShopBundle_Starter", "t2", Receipt));
		Assert.True(IOSDevice.CompletePurchase("ShopBundle_Starter", "t3", Receipt));
		PlayerLoop.RunFrames(60);
		Assert.Equal(2000, MoneyManager.Instance.Coins);
		Assert.Equal(20, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem));
		Assert.Equal(2, Shop.Instance.GetUnopenedAssistantPacksCount(Shop.Box.Shop_Box1));
		Assert.Equal(Shop.ShopBundleType.None, Shop.Instance.ActiveShopBundle);
		Assert.False(shop.IsContentVisible);
		Assert.Equal("t3", IOSDevice.FinalizedTransaction("ShopBundle_Starter"));
		Assert.Equal("Starter", (string)Saved(folder)["Shop.boughtShopBundles"]);
		Assert.Equal("shop_box1 2", (string)Saved(folder)["Shop.UnopenedAssistantPacks"]);
	}

	[Fact]
	public void J7_TooFewCoinsOpenTheShopAtTheFirstGoldPackThatCoversThem()
	{
		ShowMap(save: "{\"MoneyManager.coins_acc\": 400}");
		// With 400 coins, a 3200-coin reward is 2800 short. The 1000 pack does not cover that and
		// the 3000 pack is the first that does, so only its card moves over the next 30 frames.
		var shop = OpenShop(AssistantPackShopMenu.OpenState.Coins, QuestReward.Parse("coins 3200"));
		var cards = new[] { "coins 1000", "coins 3000", "coins 8000" }.Select(r => Card(shop, r)).ToArray();
		// Records each card's starting y. Any frame where it differs marks that card as moved.
		var start = cards.Select(c => c.transform.localPosition.y).ToArray();
		var moved = new bool[3];
		for (var i = 0; i < 30; i++)
		{
			PlayerLoop.RunFrame(1f / 30f);
			for (var c = 0; c < 3; c++) moved[c] |= cards[c].transform.localPosition.y != start[c];
		}
		Assert.Equal(new[] { false, true, false }, moved);
	}

	[Fact]
	public void APricesOwnColorTurnsRedWhileTheCurrencyFallsShort()
	{
		ShowMap(save: "{\"MoneyManager.coins_acc\": 500}");
		var label = new GameObject("Cost").AddComponent<TextV2>();
		var cost = label.gameObject.AddComponent<CostNameplate>();
		var flips = new List<bool>();
		cost.HasEnoughCurrencyChanged += flips.Add;
		// 500 coins meet a cost of 500, so the label takes the coin colour and the event first
		// reports true. Dropping to 499 turns it red and reports false, and one coin back reports
		// true again.
		cost.SetCost(InGameCurrencies.Coins, 500);
		Assert.Equal(Colors.InGameCurrenciesColors[InGameCurrencies.Coins], label.color);

		MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, -1);
		Assert.Equal(Colors.MoneyTextInsufficient, label.color);
		MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, 1);
		Assert.Equal(new[] { true, false, true }, flips);
	}

	[Fact]
	public void J8_APackIsOpenedIntoChestsWhoseRewardsReachTheInventoryAndTheSave()
	{
		// One unopened Shop_Box1 pack is in the save, and its panel's green button opens the pack
		// menu.
		var folder = ShowMap(save: "{\"Shop.UnopenedAssistantPacks\": \"shop_box1 1\"}");
		var shop = OpenShop();
		Find<CasePanel>(shop, "shopbox.shop_box1").GetComponentInChildren<GreenButton>().onClick.Invoke();
		var open = MenuManager.Instance.GetMenu<AssistantPackOpenMenu>();
		Assert.True(open.IsShowing);
		// Waits up to 300 frames for a chest place with three buttons. On failure the message
		// lists the logged exceptions.
		Assert.True(PlayerLoop.RunUntil(() => open.GetComponentsInChildren<ChestPlace>().Any(p => p.GetComponentsInChildren<Button>().Length == 3), 300), string.Join("\n", PlayerLoop.LoggedExceptions));

		Assert.Equal(0, Shop.Instance.GetUnopenedAssistantPacksCount(Shop.Box.Shop_Box1));
		// shopReward_shop_box1's rows: coins 100, random item 1, prem 2; one a chest.
		var saved = Saved(folder);
		var coins = (int)saved["MoneyManager.coins_acc"];
		var prem = (int)saved["MoneyManager.prem_acc"];
		var items = ((JObject)saved["ItemStorage.Inventory"]).Properties().Sum(p => (int)p.Value);
		// Each of the three rows counts once: coins in units of 100, prem in units of 2 and items
		// one each. The sum is 3 whichever row became the chest.
		Assert.Equal(3, coins / 100 + prem / 2 + items);
		Assert.Equal(coins, MoneyManager.Instance.Coins);
		Assert.Equal("shop_box1 0", (string)saved["Shop.UnopenedAssistantPacks"]);

		// Closing with the chests untouched keeps the menu open. Only after every chest is tapped
		// does closing hide it.
		var chests = open.GetComponentInChildren<ChestPlace>().GetComponentsInChildren<Button>();
		open.GetComponentsInChildren<Button>().First(b => b.name == "FullscreenCloseButton").onClick.Invoke();
		PlayerLoop.RunFrames(30);
		Assert.True(open.IsShowing);
		foreach (var chest in chests) chest.onClick.Invoke();
		open.GetComponentsInChildren<Button>().First(b => b.name == "FullscreenCloseButton").onClick.Invoke();
		PlayerLoop.RunFrames(30);
		Assert.False(open.IsShowing);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void OpeningWithNoPackLeftScrollsToTheLegendaryBoxesOrWarns()
	{
		ShowMap();
		var shop = OpenShop();
		var warnings = new List<string>();
		// Collects warnings only. The handler is removed in finally so it does not reach other
		// tests.
		Application.LogCallback log = (message, stack, type) => { if (type == LogType.Warning) warnings.Add(message); };
		Application.logMessageReceived += log;
		try
		{
			// With no legendary box owned, the tap locks the shop to scroll without a warning.
			// With no Shop_Box1 pack, the tap logs the no-boxes warning and the pack menu stays
			// hidden.
			Find<CasePanel>(shop, "shopbox.legbox").GetComponentInChildren<GreenButton>().onClick.Invoke();
			Assert.True(shop.Locked);
			Assert.Empty(warnings);
			PlayerLoop.RunFrames(30);
			Find<CasePanel>(shop, "shopbox.shop_box1").GetComponentInChildren<GreenButton>().onClick.Invoke();
			Assert.Equal(new[] { "WarningMessageManager: gui.menu.shop.warning.noBoxes" }, warnings);
			Assert.False(MenuManager.Instance.GetMenu<AssistantPackOpenMenu>().IsShowing);
		}
		finally
		{
			Application.logMessageReceived -= log;
		}
	}

	static Button Slot(AssistantPackShopMenu shop, int slotId)
	{
		// Includes inactive buttons and picks the slot by its position among buttons named
		// TraderSlot, so slotId is that order rather than a stored id.
		return shop.TraderContent.GetComponentsInChildren<Button>(true).Where(b => b.name.StartsWith("TraderSlot")).ElementAt(slotId);
	}

	[Fact]
	public void J12_ATradersSlotCostsItsPriceWhichRisesPerSaleUpToTheRanksCap()
	{
		// Rank 2: two sales a slot; seller_drop's slot 3 is "item bandage 3" (bandage: 20).
		var folder = ShowMap(save: "{\"MoneyManager.coins_acc\": 200, \"RankStorage.xp\": 150}");
		var shop = OpenShop(AssistantPackShopMenu.OpenState.Seller);
		var slot = Slot(shop, 3);
		Assert.Equal("item bandage 3: 60", slot.GetComponentInChildren<TextV2>().text);

		// With 200 coins the first sale costs 60 (3 × 20), leaving 140 and raising the label to
		// 66. The second leaves 140 - 66 = 74 and uses up the slot's sales, so a third tap changes
		// nothing.
		slot.onClick.Invoke();
		Assert.Equal(140, MoneyManager.Instance.Coins);
		Assert.Equal("item bandage 3: 66", slot.GetComponentInChildren<TextV2>().text);
		slot.onClick.Invoke();
		Assert.Equal(74, MoneyManager.Instance.Coins);
		Assert.False(slot.interactable);
		slot.onClick.Invoke();
		Assert.Equal(74, MoneyManager.Instance.Coins);
		// Two sales of 3 bandages give 6 in the saved inventory. The trader's MoneyLeft ends 126
		// above 600, the two prices paid.
		SaveGameService.Instance.SaveUserData("test");
		Assert.Equal(6, (int)Saved(folder)["ItemStorage.Inventory"]["bandage"]);
		Assert.Equal(600 + 126, SellerManager.Instance.MoneyLeft);
	}

	[Fact]
	public void TooFewCoinsForASlotScrollTheShopToTheGoldPacks()
	{
		ShowMap(save: "{\"MoneyManager.coins_acc\": 10}");
		var shop = OpenShop(AssistantPackShopMenu.OpenState.Seller);
		var slot = Slot(shop, 4);
		Assert.Equal("prem 5: 500", slot.GetComponentInChildren<TextV2>().text);
		Assert.False(shop.Locked);

		// 10 coins cannot pay 500, so the tap locks the shop to scroll to the gold packs and
		// neither currency changes.
		slot.onClick.Invoke();
		Assert.True(shop.Locked);
		Assert.Equal(10, MoneyManager.Instance.Coins);
		Assert.Equal(0, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem));
	}

	[Fact]
	public void J12_SellingToTheTraderPaysFromItsBudgetWithTheRepeatDiscountAndIsRefusedBeyondIt()
	{
		var config = JObject.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "primarydata.json")));
		// The first trader limit's buying budget is set to 150 in the served config, so sales can
		// exhaust it.
		config["sellerLimit_1"]["CoinsForBuy"] = 150;
		ShowMap(save: "{\"ItemStorage.Inventory\": {\"battery\": 2, \"gasmask\": 1}}", config: config);
		// Opened in Seller state with the second flag true. Sell buttons are named SellItem and
		// labelled with the item key and its price.
		var shop = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(AssistantPackShopMenu.OpenState.Seller, true));
		PlayerLoop.RunFrames(5);
		Func<string, Button> item = text => shop.TraderContent.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("SellItem")).Single(b => b.GetComponentInChildren<TextV2>().text == text);

		// Selling a battery pays 90 and leaves 150 - 90 = 60 in the budget. The next battery drops
		// to 81 under the repeat discount, which is above 60, so it is disabled while the 45
		// gasmask still fits.
		item("item.battery: 90").onClick.Invoke();
		PlayerLoop.RunFrames(1);
		Assert.Equal(90, MoneyManager.Instance.Coins);
		Assert.Equal(60, SellerManager.Instance.MoneyLeft);
		Assert.False(item("item.battery: 81").interactable);
		Assert.True(item("item.gasmask: 45").interactable);

		// The refused battery pays nothing. The gasmask pays 45, giving 135 coins and 60 - 45 = 15
		// left, and one battery stays in the inventory.
		item("item.battery: 81").onClick.Invoke();
		PlayerLoop.RunFrames(1);
		Assert.Equal(90, MoneyManager.Instance.Coins);
		item("item.gasmask: 45").onClick.Invoke();
		PlayerLoop.RunFrames(1);
		Assert.Equal(135, MoneyManager.Instance.Coins);
		Assert.Equal(15, SellerManager.Instance.MoneyLeft);
		Assert.Equal(new[] { "battery" }, ItemStorage.Instance.AvailableInventory.Select(i => i.Item.Id));
	}

	[Fact]
	public void WithPremShownTheGoldPacksAreSoldForPremAndRefusedWhileItFallsShort()
	{
		ShowMap(save: "{\"MoneyManager.prem_acc\": 15}");
		// With prem shown, the card hides its store price and costs 10 prem. A buy leaves 15 - 10
		// = 5, too few for another, so the nameplate turns red and the second tap gives no coins.
		Settings.Instance.LocalSave.IsPremEnabled = true;
		var shop = OpenShop();
		var card = Card(shop, "coins 1000");
		Assert.False(card.TextPrice.gameObject.activeSelf);
		Assert.Equal("10", card.CostNameplate.GetComponent<TextV2>().text);

		Buy(card);
		Assert.Equal(1000, MoneyManager.Instance.Coins);
		Assert.Equal(5, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem));
		Assert.Equal(Colors.MoneyTextInsufficient, card.CostNameplate.GetComponent<TextV2>().color);
		Buy(card);
		Assert.Equal(1000, MoneyManager.Instance.Coins);
	}

	[Fact]
	public void AUnitsBadgeShowsItsDiscountWhileItRunsAndNewUntilTheUnitIsShown()
	{
		var config = JObject.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "primarydata.json")));
		config["discount_saw"] = JObject.Parse("{\"unit\": \"h_saw\", \"percent\": 30, \"start\": \"2025-07-01 00:00:00\", \"end\": \"2025-07-03 00:00:00\"}");
		ShowMap(new DateTime(2025, 7, 2), "{\"UnitsManager.ClaimedUnits\": \"h_jailer\"}", config);
		var prefabs = new GameObject("Prefabs");
		// An inactive parent keeps the badge template inactive, and it gets a TextV2 child for the
		// badge label.
		prefabs.SetActive(false);
		var badgePrefab = new GameObject("Badge");
		badgePrefab.transform.SetParent(prefabs.transform, false);
		new GameObject("Text").AddComponent<TextV2>().transform.SetParent(badgePrefab.transform, false);
		// Each indicator gets the template through its private prefab field before Init, which
		// places a labelled badge under the indicator.
		Func<CreatureTemplate.CreatureType, OfferIndicator> indicator = unit =>
		{
			var offer = new GameObject("Offer").AddComponent<OfferIndicator>();
			typeof(OfferIndicator).GetField("prefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(offer, badgePrefab);
			offer.Init(unit, true);
			return offer;
		};

		var saw = indicator(CreatureTemplate.CreatureType.h_saw);
		var jailer = indicator(CreatureTemplate.CreatureType.h_jailer);
		// The server date lies inside the saw discount, so its badge shows the percent. Jailer is
		// claimed but not yet shown, so it reads New!.
		Assert.Equal("-30%", saw.GetComponentInChildren<TextV2>().text);
		Assert.Equal("New!", jailer.GetComponentInChildren<TextV2>().text);

		// Marking the unit shown and ending the discount, followed by one frame, removes both
		// badges.
		UnitsManager.Instance.SetUnitShowed(CreatureTemplate.CreatureType.h_jailer);
		DiscountsManager.Instance.RemoveCurrentDiscount();
		PlayerLoop.RunFrame(0f);
		Assert.Null(saw.GetComponentInChildren<TextV2>());
		Assert.Null(jailer.GetComponentInChildren<TextV2>());
	}
}
