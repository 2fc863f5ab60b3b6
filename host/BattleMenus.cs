// The battle scene's menus, the engine's part only: the menu manager with its canvases and bars,
// the victory and pause menus' prefabs with their parts, and the floating text of picked-up loot.
// BattleScene's builder calls it; the game presents the menus.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.BattleScene;
using static Host.SceneBuilding;

namespace Host
{
	public static class BattleMenus
	{
		/// <summary>
		/// The menu manager under the controller, its menus' prefabs under the prefabs' holder; the
		/// loot's floating text goes to the battle's effects.
		/// </summary>
		public static MenuManager Build(GameObject controllerObject, GameObject prefabs, BattleEffects effects)
		{
			// The menus' shared assets, as the map's builder makes them, when the map has not yet.
			var uiPrefabs = Resources.Load<CommonUIPrefabs>("CommonUIPrefabs");
			// A loaded asset whose Empty is still null counts as not built, so a missing asset and
			// one without Empty both fall through to making a fresh one here.
			if (uiPrefabs == null || uiPrefabs.Empty == null)
			{
				// The holder is deactivated before the Empty child goes under it, so that child
				// stays inactive. It is kept across scene loads, so the shared asset's reference
				// to it survives when the battle scene unloads.
				var assets = new GameObject("Assets");
				assets.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(assets);
				uiPrefabs = ScriptableObject.CreateInstance<CommonUIPrefabs>();
				Set(uiPrefabs, "empty", Child("Empty", assets).AddComponent<RectTransform>());
				// Stored under the same key that the Load call above reads.
				Resources.Add("CommonUIPrefabs", uiPrefabs);
			}
			// The loot text is a prefab under the prefabs' holder. The effects get the prefab
			// itself, not an instance of it.
			var text = Child("FxEarnedResourceText", prefabs).AddComponent<FxEarnedResourceText>();
			Set(text, "text", text.gameObject.AddComponent<TextV2>());
			Set(effects, "fxEarnedResourceText", text);

			var holder = Child("MenuManager", controllerObject);
			// The holder stays inactive while every reference is set and is switched on only at
			// the end, so MenuManager's Awake cannot run before its fields are filled.
			holder.SetActive(false);
			var menuManager = holder.AddComponent<MenuManager>();
			var canvasMenus = Child("CanvasMenus", holder).AddComponent<Canvas>();
			Set(menuManager, "canvases", new[] { canvasMenus, Child("CanvasMenusHigh", holder).AddComponent<Canvas>() });
			Set(menuManager, "menusParent", Child("Menus", canvasMenus.gameObject).AddComponent<RectTransform>());
			var hud = Child("CanvasBars", holder);
			// The currency bar is built as a prefab, and the manager gets a PrefabInstance under
			// the bars' canvas that names it. The fuel bar below is placed in that canvas directly
			// and starts hidden.
			var currencyBar = Child("CurrencyBar", prefabs).AddComponent<CurrencyBar>();
			Set(currencyBar, "textAmount", Child("Amount", currencyBar.gameObject).AddComponent<TextV2>());
			Set(menuManager, "prefabInstanceCoinsBar", Instance(currencyBar.gameObject, hud));
			var fuelBar = Child("FuelBar", hud).AddComponent<FuelBar>();
			Set(fuelBar, "textAmount", Child("Amount", fuelBar.gameObject).AddComponent<TextV2>());
			fuelBar.gameObject.SetActive(false);
			Set(menuManager, "staminaBar", fuelBar);
			Set(menuManager, "zombiesCounter", Child("ZombiesCounter", hud).AddComponent<EventZombiesCounter>());
			// The victory, pause and PvP end-of-battle menus, in that order, each an inactive
			// prefab under the holder.
			Set(menuManager, "menuPrefabs", new List<CommonMenu> { Victory(prefabs), Pause(prefabs), PvpScene.EndBattleMenu(prefabs) });
			holder.SetActive(true);
			return menuManager;
		}

		static VictoryMenu Victory(GameObject prefabs)
		{
			var go = Child("VictoryMenu", prefabs);
			go.SetActive(false);
			var menu = go.AddComponent<VictoryMenu>();
			var content = Child("Content", go).AddComponent<RectTransform>();
			Set(menu, "content", content);
			Set(menu, "fade", Child("Fade", go).AddComponent<RawImage>());
			// Range starts at 1, so with MaxStars equal to n the children are named Star1 to
			// Starn, in that order.
			Set(menu, "stars", Enumerable.Range(1, MissionsStorage.MaxStars).Select(i => Child("Star" + i, content.gameObject)).ToList());
			// Each field name doubles as its child's name, so the children are named textSafe,
			// textVictory and so on.
			foreach (var field in new[] { "textSafe", "textVictory", "textLevelName", "textButtonOk", "textAward" })
			{
				Set(menu, field, Child(field, content.gameObject).AddComponent<TextV2>());
			}
			var panelReward = Child("PanelReward", content.gameObject);
			Set(menu, "panelReward", panelReward.AddComponent<CanvasGroup>());
			var ok = Child("ButtonOk", content.gameObject);
			ok.AddComponent<CanvasGroup>();
			Set(menu, "buttonOk", ok.AddComponent<Button>());

			// Like the currency bar, the reward panel is a prefab under the holder, and the menu
			// holds only an instance of it placed in PanelReward.
			var rewardPanel = Child("RewardPanel", prefabs).AddComponent<RewardPanel>();
			foreach (var field in new[] { "textCoins", "textPrem", "textItems" })
			{
				Set(rewardPanel, field, Child(field, rewardPanel.gameObject).AddComponent<TextV2>());
			}
			Set(rewardPanel, "toggleInfo", Child("ToggleInfo", rewardPanel.gameObject).AddComponent<Toggle>());
			Set(menu, "rewardPanelInstance", Instance(rewardPanel.gameObject, panelReward));
			// ComplexityText makes a new prefab object on each call, so the victory and pause
			// menus each point at their own MissionComplexityText.
			Set(menu, "missionComplexityText", Instance(ComplexityText(prefabs), content.gameObject));
			var video = Child("VictoryVideoRewardPanel", content.gameObject).AddComponent<VictoryVideoRewardPanel>();
			Set(menu, "victoryVideoRewardPanel", video);
			Set(menu, "linkHintHolder", Child("LinkHintHolder", content.gameObject).AddComponent<RectTransform>());
			return menu;
		}

		static PauseMenu Pause(GameObject prefabs)
		{
			var go = Child("PauseMenu", prefabs);
			go.SetActive(false);
			var menu = go.AddComponent<PauseMenu>();
			foreach (var field in new[] { "textLevelName", "textPaused" })
			{
				Set(menu, field, Child(field, go).AddComponent<TextV2>());
			}
			foreach (var button in new[] { "buttonMenu", "buttonResume" })
			{
				Set(menu, button, Child(button, go).AddComponent<Button>());
				// Find looks up the button child created on the line above, so the two calls must
				// stay in this order. The label's field is the button's name plus Text, for
				// example buttonResumeText.
				Set(menu, button + "Text", Child("Text", menu.transform.Find(button).gameObject).AddComponent<TextV2>());
			}
			Set(menu, "missionComplexityText", Instance(ComplexityText(prefabs), go));

			var stamina = Child("RetryStaminaButton", prefabs).AddComponent<RetryStaminaButton>();
			Set(stamina, "button", stamina.gameObject.AddComponent<Button>());
			Set(stamina, "textCost", Child("Cost", stamina.gameObject).AddComponent<TextV2>());
			Set(menu, "retryStaminaButtonHolder", Instance(stamina.gameObject, go));
			var video = Child("RetryVideoButton", prefabs).AddComponent<RetryVideoButton>();
			Set(video, "button", video.gameObject.AddComponent<Button>());
			Set(menu, "retryVideoButtonHolder", Instance(video.gameObject, go));
			return menu;
		}

		static GameObject ComplexityText(GameObject prefabs)
		{
			var go = Child("MissionComplexityText", prefabs);
			go.AddComponent<TextV2>();
			go.AddComponent<OutlineV2>();
			go.AddComponent<MissionComplexityText>();
			return go;
		}

		/// <summary>
		/// The placeholder is named after its prefab plus Instance, for example CurrencyBarInstance
		/// under CanvasBars.
		/// </summary>
		static PrefabInstance Instance(GameObject prefab, GameObject parent)
		{
			var instance = Child(prefab.name + "Instance", parent).AddComponent<PrefabInstance>();
			Set(instance, "prefab", prefab);
			return instance;
		}
	}
}
