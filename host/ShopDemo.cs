// The map's shop, opened by the player (the host) once the map shows: it prints what the shop
// shows, taps an in-app purchase (the App Store stand-in answers it unpaid), trades with the
// trader and opens the save's unopened packs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class ShopDemo
	{
		public static void Run()
		{
			Console.WriteLine("== shop ==");
			var shop = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(AssistantPackShopMenu.OpenState.ShopButton, false));
			// The first visit scrolls the shop from the bottom to the top.
			PlayerLoop.RunFrames(90);
			var trader = shop.TraderContent;
			// The first TextV2 under the trader content is read as its budget.
			Console.WriteLine("trader: unlocked " + SellerManager.Instance.IsSellerUnlocked + ", budget " + trader.GetComponentInChildren<TextV2>().text);
			var slots = Buttons(trader, "TraderSlot");
			foreach (var slot in slots)
			{
				Console.WriteLine("  slot: " + Text(slot) + (slot.interactable ? "" : " (sold out)"));
			}
			Console.WriteLine("promo: " + (shop.IsContentVisible ? Shop.Instance.ActiveShopBundle + " " + Text(shop.GetComponentInChildren<AssistantPackShopContent>()) : "none"));
			foreach (var panel in shop.GetComponentsInChildren<CasePanel>())
			{
				Console.WriteLine("boxes: " + panel.BoxType + ", unopened " + Shop.Instance.GetUnopenedAssistantPacksCount(panel.BoxType));
			}
			var cards = shop.GetComponentsInChildren<QuestRewardCard>();
			foreach (var card in cards)
			{
				// Where the price label is hidden, the cost nameplate's text is printed as the
				// price.
				Console.WriteLine("pack: " + card.TextReward.text + " for " + (card.TextPrice.gameObject.activeSelf ? card.TextPrice.text : card.CostNameplate.GetComponent<TextV2>().text));
			}

			// Coins are taken before the tap so the line after the frames shows any change the
			// purchase made.
			var coins = MoneyManager.Instance.Coins;
			Console.WriteLine("buy tapped: " + cards.Last().TextReward.text);
			cards.Last().GetComponentsInChildren<Button>().Last().onClick.Invoke();
			PlayerLoop.RunFrames(5);
			Console.WriteLine("App Store answered: coins " + coins + " -> " + MoneyManager.Instance.Coins);

			if (SellerManager.Instance.IsSellerUnlocked)
			{
				// First throws when every slot is sold out.
				var slot = slots.First(s => s.interactable);
				Console.WriteLine("slot tapped: " + Text(slot) + " with coins " + MoneyManager.Instance.Coins);
				slot.onClick.Invoke();
				PlayerLoop.RunFrames(30);
				Console.WriteLine("  coins " + MoneyManager.Instance.Coins + ", slot now " + Text(slot) + (slot.interactable ? "" : " (sold out)") + ", budget " + SellerManager.Instance.MoneyLeft);
				var dear = slots.Last();
				Console.WriteLine("slot tapped: " + Text(dear) + " with coins " + MoneyManager.Instance.Coins);
				dear.onClick.Invoke();
				// Locked is read right after the tap, before any frame runs.
				Console.WriteLine("  coins " + MoneyManager.Instance.Coins + (shop.Locked ? ", the shop scrolls to the gold packs" : ""));
				PlayerLoop.RunFrames(60);
				shop.ShowSellMenu();
				PlayerLoop.RunFrames(2);
				// At most three sales. The buttons are looked up again each time, since a sale can
				// remove or change them, and the loop ends early when none is left.
				for (var i = 0; i < 3 && Buttons(trader, "SellItem").Any(); i++)
				{
					var item = Buttons(trader, "SellItem").Last();
					Console.WriteLine("sell tapped: " + Text(item) + (item.interactable ? "" : " (beyond the budget)"));
					item.onClick.Invoke();
					PlayerLoop.RunFrames(2);
					Console.WriteLine("  coins " + MoneyManager.Instance.Coins + ", budget " + SellerManager.Instance.MoneyLeft);
				}
			}

			// Where runs lazily, so each panel's unopened count is read when its turn comes, after
			// the packs before it were opened.
			foreach (var panel in shop.GetComponentsInChildren<CasePanel>().Where(p => Shop.Instance.GetUnopenedAssistantPacksCount(p.BoxType) > 0))
			{
				Console.WriteLine("open tapped: " + panel.BoxType);
				panel.GetComponentInChildren<GreenButton>().onClick.Invoke();
				var open = MenuManager.Instance.GetMenu<AssistantPackOpenMenu>();
				var chestPlace = open.GetComponentInChildren<PrefabInstance>().GetInstance<ChestPlace>();
				// Goes on after 300 frames even if no chest has shown.
				PlayerLoop.RunUntil(() => chestPlace.gameObject.activeInHierarchy && chestPlace.GetComponentsInChildren<Button>().Any(), 300);
				foreach (var chest in chestPlace.GetComponentsInChildren<Button>())
				{
					chest.onClick.Invoke();
					Console.WriteLine("  chest: " + Text(chest));
				}
				open.GetComponentsInChildren<Button>().First(b => b.name == "FullscreenCloseButton").onClick.Invoke();
				PlayerLoop.RunFrames(60);
				Console.WriteLine("  closed: " + !open.IsShowing + ", unopened " + Shop.Instance.GetUnopenedAssistantPacksCount(panel.BoxType) + ", coins " + MoneyManager.Instance.Coins + ", prem " + MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem) + ", items " + string.Join(" ", ItemStorage.Instance.AvailableInventory.Select(i => i.Item.Id)));
			}
		}

		/// <summary>
		/// StartsWith also matches instance names that carry "(Clone)" after the prefab name.
		/// </summary>
		static Button[] Buttons(Component root, string prefabName)
		{
			return root.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith(prefabName)).ToArray();
		}

		static string Text(Component component)
		{
			return component.GetComponentInChildren<TextV2>().text;
		}
	}
}
