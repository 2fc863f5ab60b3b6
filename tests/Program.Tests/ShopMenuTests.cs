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
	/// server date, loads the map, taps its queued menus until it shows.
	/// </summary>
	static string ShowMap(DateTime? serverDate = null, string save = "{}")
	{
		var folder = NewStart.Run();
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), save);
		NewStart.StartGame(serverDate);
		Assert.True(SaveGameService.Instance.LoadUserData());
		PrivacyManager.Instance.Accept();
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		Host.MapScene.Register();
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", null, false);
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
		var shop = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(state, false, attempted));
		PlayerLoop.RunFrames(5);
		return shop;
	}

	static readonly byte[] Receipt = { 0x30, 0x82, 0x01 };

	static T Find<T>(Component root, string text) where T : Component
	{
		return root.GetComponentsInChildren<T>().First(c => c.GetComponentsInChildren<TextV2>().Any(t => t.text == text));
	}

	static QuestRewardCard Card(AssistantPackShopMenu shop, string reward)
	{
		return shop.GetComponentsInChildren<QuestRewardCard>().Single(c => c.TextReward.text == reward);
	}

	static void Buy(QuestRewardCard card)
	{
		card.GetComponentsInChildren<Button>().Last().onClick.Invoke();
		PlayerLoop.RunFrames(2);
	}

	static JObject Saved(string folder)
	{
		return JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveServer.json")));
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

		Buy(coinPack);
		Assert.Equal(0, MoneyManager.Instance.Coins);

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

		promo.GetComponentInChildren<Button>().onClick.Invoke();
		PlayerLoop.RunFrames(2);
		Assert.Equal(0, MoneyManager.Instance.Coins);
		Assert.True(shop.IsContentVisible);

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
		var shop = OpenShop(AssistantPackShopMenu.OpenState.Coins, QuestReward.Parse("coins 3200"));
		var cards = new[] { "coins 1000", "coins 3000", "coins 8000" }.Select(r => Card(shop, r)).ToArray();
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
		var folder = ShowMap(save: "{\"Shop.UnopenedAssistantPacks\": \"shop_box1 1\"}");
		var shop = OpenShop();
		Find<CasePanel>(shop, "shopbox.shop_box1").GetComponentInChildren<GreenButton>().onClick.Invoke();
		var open = MenuManager.Instance.GetMenu<AssistantPackOpenMenu>();
		Assert.True(open.IsShowing);
		Assert.True(PlayerLoop.RunUntil(() => open.GetComponentsInChildren<ChestPlace>().Any(p => p.GetComponentsInChildren<Button>().Length == 3), 300), string.Join("\n", PlayerLoop.LoggedExceptions));

		Assert.Equal(0, Shop.Instance.GetUnopenedAssistantPacksCount(Shop.Box.Shop_Box1));
		var coins = MoneyManager.Instance.Coins;
		var prem = MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem);
		var items = ItemStorage.Instance.AvailableInventory.Count();
		Assert.True(coins > 0 || prem > 0 || items > 0);
		Assert.Equal(3, coins / 100 + prem / 2 + (items > 0 ? 1 : 0) + (items > 1 ? items - 1 : 0) + 0 * items);
		var saved = Saved(folder);
		Assert.Equal(coins, (int)saved["MoneyManager.coins_acc"]);
		Assert.Equal("shop_box1 0", (string)saved["Shop.UnopenedAssistantPacks"]);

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
}
