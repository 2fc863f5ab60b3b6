// The team menu and a unit's card, once the map shows: the map is asked for the team menu
// (MapLoader.RequestMenu) and loaded again, the player taps the first unit of the team, swipes
// through the cards, reserves the save's item in the unit's first slot (the stats the battle uses
// change and come back with the save), opens the shop from the card and closes it (the card comes
// back with the same unit), then looks at the card with swiping denied.
using System;
using System.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class CardDemo
	{
		public static void Run()
		{
			Console.WriteLine("== team and cards ==");
			MapLoader.RequestMenu(MapLoader.RequestedMenu.TeamMenu);
			SceneSwitcher.Instance.LoadScene(MapScene.Name, null, true);
			PlayerLoop.RunUntil(() => MenuManager.Instance != null && MenuManager.Instance.CurrentMenu is TeamMenu);
			var team = (TeamMenu)MenuManager.Instance.CurrentMenu;
			var units = team.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("h_")).ToList();
			Console.WriteLine("team menu presented: " + string.Join(", ", units.Select(b => b.name)) + "; " + units[0].name + " tapped");
			units[0].onClick.Invoke();
			PlayerLoop.RunFrames(5);
			var card = MenuManager.Instance.GetMenu<CardMenu>();
			Print(card);
			for (var i = 0; i < 3; i++)
			{
				Current(card).SwipeHandler.OnSwipe(true);
				Console.Write("swiped to the next: ");
				Print(card);
			}
			Current(card).SwipeHandler.OnSwipe(false);
			Console.Write("swiped back: ");
			Print(card);

			var unit = card.UnitId;
			var item = ItemStorage.Instance.AvailableInventory.Select(i => i.Item).FirstOrDefault(i => i.UpgradeType != UnitUpgradeManager.UpgradeType.None);
			Console.WriteLine(unit + " in battle: " + Battle(unit));
			if (item != null)
			{
				ItemStorage.Instance.UnitReservedItems.SetItem(unit, 0, item);
				Console.WriteLine(item.Id + " (" + item.UpgradeType + " +" + item.Bonus + ") reserved in slot 0; " + unit + " in battle: " + Battle(unit));
				SaveGameService.Instance.SaveUserData("card");
				SaveGameService.Instance.LoadUserData();
				Console.WriteLine("saved and loaded: slots " + string.Join(", ", ItemStorage.Instance.UnitReservedItems.GetItems(unit).Select(i => i == null ? "-" : i.Id)) + "; " + unit + " in battle: " + Battle(unit));
			}

			Console.WriteLine("shop opened from the card");
			var shop = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(AssistantPackShopMenu.OpenState.ShopButton, false), MenuManager.PresentMenuOptions.HideAllMenusAndRestoreOnPresentedMenuClosed);
			PlayerLoop.RunFrames(90);
			shop.GetComponentsInChildren<Button>().First(b => b.name == "FullscreenCloseButton").onClick.Invoke();
			PlayerLoop.RunFrames(30);
			Console.Write("shop closed, card back: ");
			Print(MenuManager.Instance.GetMenu<CardMenu>());

			card.SetUnit(unit, true);
			Current(card).SwipeHandler.OnSwipe(true);
			Console.Write("swiping denied, swiped: ");
			Print(card);
		}

		static UnitUpgradeContent Current(CardMenu card)
		{
			// Only the current card holds the stat panels.
			return card.GetComponentsInChildren<UnitUpgradeContent>().First(c => c.transform.Find("Panels").childCount > 0);
		}

		static void Print(CardMenu card)
		{
			var content = Current(card);
			var level = content.GetComponentInChildren<UnitLevelIcon>(true);
			Console.WriteLine("card " + card.UnitId + (card.IsShowing ? "" : " (not showing)") + ": level " + (!level.gameObject.activeSelf ? "hidden" : level.GetComponentInChildren<TextV2>() == null ? "no number" : level.GetComponentInChildren<TextV2>().text)
				+ "; " + string.Join(", ", content.transform.Find("Panels").GetComponentsInChildren<TextV2>().Select(t => t.text))
				+ "; slots " + string.Join(", ", Enumerable.Range(0, 3).Select(i => content.transform.Find("Slot" + i).GetComponent<TextV2>().text).Select(t => t == "" ? "-" : t)));
		}

		static string Battle(CreatureTemplate.CreatureType unit)
		{
			var creature = new CreatureInstance(UnitsManager.Instance.GetCreature(unit), UnitUpgradeManager.Instance.GetBonusBattle(unit));
			return "hp " + creature.HealthPoints.Max + ", melee " + creature.MeleeDamage.Value + ", agility " + creature.Agility;
		}
	}
}
