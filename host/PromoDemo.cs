// -- promo: once the map shows, the cross promo's source hands the map a quest; the host presents
// CrossPromoMenu with it, prints what it shows and taps its link (PromoDemo).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class PromoDemo
	{
		public static void Run()
		{
			Console.WriteLine("== cross promo ==");
			var quest = new CrossPromoQuest(CrossPromoQuest.PromoType.Menu, "crosspromo.title", "crosspromo.description", "crosspromo.download", "https://example.com/app");
			var menu = MenuManager.Instance.Present<CrossPromoMenu>(m => m.Init(quest));
			PlayerLoop.RunFrames(5);
			Console.WriteLine("CrossPromoMenu: " + string.Join(" | ", menu.GetComponentsInChildren<TextV2>().Where(t => t.name.StartsWith("label")).Select(t => t.text)) + "; waiting to show later " + quest.IsWaitingToShowLater);
			Console.WriteLine("link tapped");
			menu.GetComponentsInChildren<Button>().First(b => b.name == "buttonOpenLink").onClick.Invoke();
			PlayerLoop.RunUntil(() => !menu.IsShowing, 300);
			PlayerLoop.RunFrames(5);
			Console.WriteLine("menu showing " + menu.IsShowing + "; URLs opened: " + string.Join(" ", Application.OpenedURLs));
		}
	}
}
