// The map scene's builder: the engine's part only. It creates the scene's objects as the scene file
// would (the map controller with its cameras and HUD canvas, the map, the menu manager with its menu
// prefabs under an inactive holder, the map loader) and sets the serialized references they use.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI.Blockers;
using UnityEngine.UI;
using static Host.SceneBuilding;

namespace Host
{
	/// <summary>
	/// Build lays out every object, fills its serialized fields through Set, and only then
	/// activates the scene roots; ShopMenu, PackOpenMenu and the small helpers below it exist only
	/// to feed Build's menu list.
	/// </summary>
	public static class MapScene
	{
		/// <summary>
		/// The key that Register pairs with Build, so loading a scene under this name runs Build.
		/// </summary>
		public const string Name = "Map";

		/// <summary>
		/// Static, so it outlives each Build call and each scene; the check below rebuilds it only
		/// when it is missing or its Empty has been destroyed.
		/// </summary>
		static CommonUIPrefabs uiPrefabs;

		/// <summary>
		/// Must run before the scene is loaded by name, or no builder is known for it.
		/// </summary>
		public static void Register()
		{
			SceneManager.RegisterBuilder(Name, Build);
		}

		/// <summary>
		/// The order matters: prefabs and referenced children are created and wired first, and the
		/// roots are activated last, so components see their fields already set when they wake.
		/// </summary>
		static void Build()
		{
			// Prefabs live under an inactive holder, so only their instances wake up.
			var prefabs = Root("Prefabs");

			var audio = Root("AudioPlayer");
			// A looping music source: the single clip below is 44100 * 60 samples at 44100 Hz in
			// stereo, so one 60 s track repeats.
			var source = audio.AddComponent<AudioSource>();
			source.loop = true;
			var audioPlayer = audio.AddComponent<AudioPlayer>();
			Set(audioPlayer, "musicSource", source);
			Set(audioPlayer, "musicClips", new[] { AudioClip.Create("MenuMusic", 44100 * 60, 2, 44100, false) });

			// Assets outlive the scenes: made once, kept under an inactive holder that scene loads keep.
			if (uiPrefabs == null || uiPrefabs.Empty == null)
			{
				var assets = Root("Assets");
				UnityEngine.Object.DontDestroyOnLoad(assets);
				uiPrefabs = ScriptableObject.CreateInstance<CommonUIPrefabs>();
				Set(uiPrefabs, "empty", Child("Empty", assets).AddComponent<RectTransform>());
				Resources.Add("CommonUIPrefabs", uiPrefabs);
			}
			// A template under the prefabs holder; the coin and premium bars further down are both
			// PrefabInstances of it.
			var currencyBar = Child("CurrencyBar", prefabs).AddComponent<CurrencyBar>();
			Set(currencyBar, "textAmount", Child("Amount", currencyBar.gameObject).AddComponent<TextV2>());

			// The sound components, each clip a blank placeholder named after its field.
			var sounds = Root("Sounds");
			var soundsCommon = sounds.AddComponent<SoundsCommon>();
			// The sources are set by name here because the loop below fills only fields typed
			// exactly AudioClip.
			foreach (var sourceField in new[] { "sourceLoot", "sourceShowMenu", "sourceGuiAddit", "sourceRewardCounting", "sourceTest" })
			{
				Set(soundsCommon, sourceField, sounds.AddComponent<AudioSource>());
			}
			// Both components go through the same reflection pass; fields that are public or are
			// lists are left untouched.
			foreach (var component in new Component[] { soundsCommon, sounds.AddComponent<SoundsMap>() })
			{
				foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				{
					if (field.FieldType == typeof(AudioClip))
					{
						// Each placeholder holds 44100 samples, mono, at 44100 Hz: one second of
						// silence named after its field.
						field.SetValue(component, AudioClip.Create(field.Name, 44100, 1, 44100, false));
					}
				}
			}

			var controllerObject = Root("MapController");
			var controller = controllerObject.AddComponent<MapController>();
			Set(controller, "inputModule", controllerObject.AddComponent<InputModule>());
			var mainCamera = Child("MainCamera", controllerObject).AddComponent<Camera>();
			mainCamera.tag = "MainCamera";
			var canvasHUD = Child("CanvasHUD", controllerObject).AddComponent<Canvas>();
			// While the HUD canvas is inactive, its children (presenter, bars, balloons, quest
			// panels instance) stay inactive in the hierarchy even after the controller root is
			// activated.
			canvasHUD.gameObject.SetActive(false);
			var presenter = Child("Presenter", canvasHUD.gameObject).AddComponent<MapPresenter>();
			var waitingIndicator = Child("WaitingIndicator", presenter.gameObject).AddComponent<WaitingIndicator>();
			// Kept inactive under the presenter, which gets it as its view.
			waitingIndicator.gameObject.SetActive(false);
			Set(controller, "blackCamera", Child("BlackCamera", controllerObject).AddComponent<Camera>());
			Set(controller, "mainCamera", mainCamera);
			Set(controller, "canvasHUD", canvasHUD);
			Set(controller, "canvasDebug", Child("CanvasDebug", controllerObject).AddComponent<Canvas>());
			Set(controller, "mapGUI", Child("MapGUI", canvasHUD.gameObject).AddComponent<RectTransform>());
			Set(controller, "mapViewer", Child("MapViewer", controllerObject).AddComponent<MapViewer>());
			Set(controller, "presenter", presenter);
			Set(presenter, "view", waitingIndicator);
			// The manager sits on the HUD canvas, while its balloon template stays under the
			// prefabs holder.
			var balloons = Child("BalloonMsgManager", canvasHUD.gameObject).AddComponent<BalloonMsgManager>();
			var balloon = Child("BalloonMessage", prefabs).AddComponent<BalloonMessage>();
			Set(balloon, "text", Child("Text", balloon.gameObject).AddComponent<TextV2>());
			Set(balloons, "prefab", balloon);
			Set(controller, "balloonMsgManager", balloons);
			var fuelBar = Child("FuelBar", canvasHUD.gameObject).AddComponent<FuelBar>();
			Set(fuelBar, "textAmount", Child("Amount", fuelBar.gameObject).AddComponent<TextV2>());
			var syncIndicator = Child("SyncIndicator", canvasHUD.gameObject);
			syncIndicator.AddComponent<Animator>();
			syncIndicator.AddComponent<SyncIndicator>();

			var mapObject = Root("Map");
			// Cells and tiles are plain Transforms that the map gets as parents; the shadow is a
			// component.
			var map = mapObject.AddComponent<Map>();
			Set(map, "cells", Child("Cells", mapObject).transform);
			Set(map, "tiles", Child("Tiles", mapObject).transform);
			Set(map, "shadowBehindTile", Child("ShadowBehindTile", mapObject).AddComponent<ShadowBehindTile>());
			// The tile template for the map viewer: a Button with a Number text child that is not
			// stored in any field.
			var tile = Child("Tile", prefabs).AddComponent<Button>();
			Child("Number", tile.gameObject).AddComponent<TextV2>();
			// MapViewer is read only after the mapViewer field has been set above, so these two
			// Set calls depend on that order.
			Set(controller.MapViewer, "map", map);
			Set(controller.MapViewer, "tilePrefab", tile);

			var menuManagerObject = Root("MenuManager");
			var menuManager = menuManagerObject.AddComponent<MenuManager>();
			var canvasMenus = Child("CanvasMenus", menuManagerObject).AddComponent<Canvas>();
			// Two menu canvases: the first also parents the menus container and the flying money
			// instance.
			Set(menuManager, "canvases", new[] { canvasMenus, Child("CanvasMenusHigh", menuManagerObject).AddComponent<Canvas>() });
			Set(menuManager, "menusParent", Child("Menus", canvasMenus.gameObject).AddComponent<RectTransform>());
			// The coin and premium bars are two separate instances of the same currency bar
			// template, both placed on the HUD canvas.
			Set(menuManager, "prefabInstanceCoinsBar", PrefabInstanceOf(currencyBar.gameObject, canvasHUD.gameObject));
			Set(menuManager, "prefabInstancePremBar", PrefabInstanceOf(currencyBar.gameObject, canvasHUD.gameObject));
			// Unlike the currency bars, the stamina bar is the HUD's own FuelBar object, not an
			// instance of a template.
			Set(menuManager, "staminaBar", fuelBar);
			Set(menuManager, "rankBar", Child("PlayerRank", canvasHUD.gameObject).AddComponent<PlayerRank>());
			Set(menuManager, "prefabInstanceFlyingMoney", PrefabInstanceOf(Child("FlyingMoney", prefabs).AddComponent<FlyingMoney>().gameObject, canvasMenus.gameObject));
			// Each entry is an inactive menu under the prefabs holder; simple ones come from
			// Menu<T>, the rest from the builders of other scenes and from ShopMenu and
			// PackOpenMenu below.
			Set(menuManager, "menuPrefabs", new List<CommonMenu>
			{
				Menu<InAppUIBlocker>(prefabs, null),
				Menu<QuitConfirmMenu>(prefabs, null),
				Menu<PrivacyAcceptMenu>(prefabs, "acceptButton"),
				Menu<RankGainedMenu>(prefabs, "closeButton"),
				Menu<SetCompletedMenu>(prefabs, "closeButton"),
				Menu<NewUpdateMenu>(prefabs, "closeButton"),
				Menu<WeeklyEventWelcomeScreen>(prefabs, "closeButton"),
				Menu<TimeBoxesMenu>(prefabs, "closeButton"),
				CardMenus.Team(prefabs),
				CardMenus.Card(prefabs),
				PvpScene.Menu(prefabs),
				PvpScene.LeagueEndedMenu(prefabs),
				PvpScene.PromotedPlayersMenu(prefabs),
				Menu<PVPAvailableMenu>(prefabs, "closeButton"),
				WeeklyEventDemo.Menu(prefabs),
				CloudMenus.ConflictSave(prefabs),
				CloudMenus.CrossPromo(prefabs),
				CloudMenus.AskFuel(prefabs),
				ShopMenu(prefabs),
				PackOpenMenu(prefabs),
			});

			// A template with a left and a right quests panel, placed on the HUD through the
			// PrefabInstance created for the loader.
			var questPanels = Child("QuestPanels", prefabs).AddComponent<RectTransform>();
			Child("QuestsPanelLeft", questPanels.gameObject).AddComponent<QuestsPanel>();
			Child("QuestsPanelRight", questPanels.gameObject).AddComponent<QuestsPanel>();

			var loaderObject = Root("MapLoader");
			var loader = loaderObject.AddComponent<MapLoader>();
			var cameraScroller = Child("CameraScroller", loaderObject).AddComponent<CameraScroller>();
			// Kept inactive under the loader root, so activating that root does not wake it.
			cameraScroller.gameObject.SetActive(false);
			var questPanelsInstance = Child("QuestPanelsInstance", canvasHUD.gameObject).AddComponent<PrefabInstance>();
			Set(questPanelsInstance, "prefab", questPanels.gameObject);
			Set(loader, "cameraScroller", cameraScroller);
			Set(loader, "questPanelsInstance", questPanelsInstance);
			Set(loader, "loadingMapEffect", Child("LoadingMapEffect", prefabs).AddComponent<LoadingMapEffect>());

			// The scene's objects wake up in the scene's order.
			foreach (var root in new[] { audio, sounds, controllerObject, mapObject, menuManagerObject, loaderObject })
			{
				// SetActive(true) is what makes Unity run Awake and OnEnable on these roots'
				// active components, after every reference above has been set.
				root.SetActive(true);
			}
		}

		/// <summary>
		/// The shop window and the prefabs it spawns its sections from: the trader, the promo holder
		/// and promos, the open-boxes section with its case panels, the pack sections and cards.
		/// </summary>
		static AssistantPackShopMenu ShopMenu(GameObject prefabs)
		{
			// Menu<T> returns the component on an inactive child of prefabs; adding a
			// RectTransform below turns that object into a UI object.
			var menu = Menu<AssistantPackShopMenu>(prefabs, null);
			var go = menu.gameObject;
			go.AddComponent<RectTransform>();
			Set(menu, "caption", RectChild("Caption", go).AddComponent<TextV2>());
			var scrollRect = RectChild("Scroll", go).AddComponent<ScrollRect>();
			var scrollGroup = RectChild("Content", scrollRect.gameObject).AddComponent<VerticalLayoutGroup>();
			// ScrollRect.content needs a RectTransform; the cast holds because RectChild added one
			// to the content object.
			scrollRect.content = (RectTransform)scrollGroup.transform;
			Set(menu, "scrollRect", scrollRect);
			Set(menu, "scrollGroup", scrollGroup);
			Set(menu, "wideMask", (RectTransform)RectChild("WideMask", go).transform);
			Set(menu, "craftRewardFade", RectChild("CraftRewardFade", go).AddComponent<RawImage>());
			Set(menu, "contentHideBeforeStart", 0.2f);
			Set(menu, "contentHideTimeHide", 0.4f);
			// Three box and three gold sprites, each a blank texture told apart only by its name.
			Set(menu, "imagesBoxes", new List<Sprite> { Sprite("box_legbox_1"), Sprite("box_legbox_2"), Sprite("box_legbox_3") });
			Set(menu, "goldImages", new List<Sprite> { Sprite("gold_1"), Sprite("gold_2"), Sprite("gold_3") });

			// The panel template for the shop: image, reward and price texts, a cost nameplate
			// whose text sits on the same object, and a buy button.
			var card = RectChild("QuestRewardCard", prefabs).AddComponent<QuestRewardCard>();
			Set(card, "image", RectChild("Image", card.gameObject).AddComponent<Image>());
			Set(card, "textReward", RectChild("Reward", card.gameObject).AddComponent<TextV2>());
			Set(card, "textPrice", RectChild("Price", card.gameObject).AddComponent<TextV2>());
			var cost = RectChild("Cost", card.gameObject).AddComponent<CostNameplate>();
			Set(cost, "text", cost.gameObject.AddComponent<TextV2>());
			Set(card, "costNameplate", cost);
			Set(card, "buttonBuy", RectChild("Buy", card.gameObject).AddComponent<Button>());
			Set(menu, "panelPrefab", card);

			var section = RectChild("ShopMenuSection", prefabs).AddComponent<ShopMenuSection>();
			Set(section, "title", RectChild("Title", section.gameObject).AddComponent<TextV2>());
			Set(section, "groupPanels", RectChild("Panels", section.gameObject).AddComponent<VerticalLayoutGroup>());
			Set(menu, "prefabShopMenuSection", section);

			// The cast is valid because RectChild gave the holder a RectTransform.
			var holder = (RectTransform)RectChild("PromoContentHolder", prefabs).transform;
			holder.gameObject.AddComponent<CanvasGroup>();
			// The mask component exists on the holder but starts disabled.
			holder.gameObject.AddComponent<RectMask2DManual>().enabled = false;
			holder.gameObject.AddComponent<VerticalLayoutGroup>();
			holder.gameObject.AddComponent<LayoutElement>();
			Set(menu, "prefabContentHolder", holder);
			var contents = new List<AssistantPackShopContent.ShopContent_relation>();
			// One content template per ContentType except none, each paired with its type in a
			// ShopContent_relation.
			foreach (AssistantPackShopContent.ContentType type in Enum.GetValues(typeof(AssistantPackShopContent.ContentType)))
			{
				if (type == AssistantPackShopContent.ContentType.none) continue;
				// Only circusShopBundle gets the subclass; every other type gets the base
				// AssistantPackShopContent.
				var content = type == AssistantPackShopContent.ContentType.circusShopBundle
					? RectChild("APshopContent_" + type, prefabs).AddComponent<APshopContent_circusShopBundle>()
					: RectChild("APshopContent_" + type, prefabs).AddComponent<AssistantPackShopContent>();
				// The label loop runs for every type, but only the circus bundle gets its five
				// TextV2 labels set; for the other types the loop body does nothing.
				foreach (var label in new[] { "topTitle", "labelTitle", "labelDescription", "labelUnits", "labelSkin" })
				{
					if (content is APshopContent_circusShopBundle) Set(content, label, RectChild(label, content.gameObject).AddComponent<TextV2>());
				}
				// Every content, whatever its class, gets an InitInfo with its own buy button and
				// price text.
				var info = new APshopContentController.InitInfo();
				Set(info, "buyButton", RectChild("Buy", content.gameObject).AddComponent<Button>());
				Set(info, "priceText", RectChild("Price", content.gameObject).AddComponent<TextV2>());
				Set(content, "info", info);
				var relation = new AssistantPackShopContent.ShopContent_relation();
				Set(relation, "contentType", type);
				Set(relation, "content", content);
				contents.Add(relation);
			}
			Set(menu, "contentList", contents);

			var trader = RectChild("TraderContent", prefabs).AddComponent<TraderContent>();
			Set(trader, "textMoneyLeft", RectChild("MoneyLeft", trader.gameObject).AddComponent<TextV2>());
			Set(trader, "slotsHolder", (RectTransform)RectChild("Slots", trader.gameObject).transform);
			Set(trader, "sellMenu", (RectTransform)RectChild("SellMenu", trader.gameObject).transform);
			// Slot and sell item templates are both plain buttons with a text child.
			Set(trader, "prefabSlot", ButtonWithText("TraderSlot", prefabs));
			Set(trader, "prefabSellItem", ButtonWithText("SellItem", prefabs));
			Set(menu, "prefabTraderContent", trader);

			var rewardPanel = RectChild("RewardPanel", prefabs).AddComponent<RewardPanel>();
			foreach (var text in new[] { "textCoins", "textPrem", "textItems" })
			{
				Set(rewardPanel, text, RectChild(text, rewardPanel.gameObject).AddComponent<TextV2>());
			}
			Set(rewardPanel, "toggleInfo", RectChild("Info", rewardPanel.gameObject).AddComponent<Toggle>());
			// Two box sprites; PackOpenMenu builds its own separate holder with the same two
			// names.
			var boxes = ScriptableObject.CreateInstance<SpriteHolder>();
			Set(boxes, "sprites", new List<Sprite> { Sprite("box_Shop_Box1"), Sprite("box_LegBox") });
			var casePanel = RectChild("CasePanel", prefabs).AddComponent<CasePanel>();
			var open = RectChild("Open", casePanel.gameObject).AddComponent<GreenButton>();
			open.gameObject.AddComponent<MaterialGroupReplacer>();
			Set(casePanel, "buttonOpen", open);
			foreach (var text in new[] { "textButtonOpen", "textPacksCount", "textTitle", "textContains" })
			{
				Set(casePanel, text, RectChild(text, casePanel.gameObject).AddComponent<TextV2>());
			}
			Set(casePanel, "imageCase", RectChild("Case", casePanel.gameObject).AddComponent<Image>());
			Set(casePanel, "imageNotifHasPacks", RectChild("HasPacks", casePanel.gameObject).AddComponent<Image>());
			// The reward panel template is instanced inside each case panel instead of being
			// referenced directly.
			Set(casePanel, "rewardPanelInstance", PrefabInstanceOf(rewardPanel.gameObject, casePanel.gameObject));
			Set(casePanel, "spriteHolderShopBoxesBig", boxes);
			// The section spawns its case panels from the template and lays them out in its
			// vertical group.
			var cases = RectChild("OpenCasesSection", prefabs).AddComponent<OpenCasesSection>();
			Set(cases, "prefabCasePanel", casePanel);
			Set(cases, "groupPanels", RectChild("Panels", cases.gameObject).AddComponent<VerticalLayoutGroup>());
			Set(menu, "prefabOpenCasesSection", cases);
			return menu;
		}

		/// <summary>
		/// The pack opening: the closed case, the opening animation with its event, the chests.
		/// </summary>
		static AssistantPackOpenMenu PackOpenMenu(GameObject prefabs)
		{
			var menu = Menu<AssistantPackOpenMenu>(prefabs, null);
			var go = menu.gameObject;
			// The menu object gets a CanvasGroup, while ShopMenu's object gets a RectTransform
			// instead.
			go.AddComponent<CanvasGroup>();
			Set(menu, "background", RectChild("Background", go).AddComponent<Image>());
			Set(menu, "backgroundGradient", RectChild("Gradient", go).AddComponent<Image>());
			Set(menu, "imageClosedCase", RectChild("ClosedCase", go).AddComponent<Image>());
			// The opened case carries an Image, an AnimationEventHandler and the Animator stored
			// in animatorOpenedCase, all on one object.
			var opened = RectChild("OpenedCase", go);
			opened.AddComponent<Image>();
			opened.AddComponent<AnimationEventHandler>();
			Set(menu, "animatorOpenedCase", opened.AddComponent<Animator>());
			var chestPlace = RectChild("ChestPlace", prefabs).AddComponent<ChestPlace>();
			Set(chestPlace, "chestPrefab", ButtonWithText("Chest", prefabs));
			// The chest place template keeps its chest button template, and the menu holds an
			// instance of it under its own object.
			Set(menu, "chestPlaceInstance", PrefabInstanceOf(chestPlace.gameObject, go));
			Set(menu, "prefabExplosion", RectChild("FlyingMoneyExplosion", prefabs).AddComponent<FlyingMoneyExplosion>());
			var boxes = ScriptableObject.CreateInstance<SpriteHolder>();
			Set(boxes, "sprites", new List<Sprite> { Sprite("box_Shop_Box1"), Sprite("box_LegBox") });
			Set(menu, "spriteHolderShopBoxesBig", boxes);
			return menu;
		}

		/// <summary>
		/// The text child is created but not returned, so callers keep only the Button.
		/// </summary>
		static Button ButtonWithText(string name, GameObject parent)
		{
			var button = RectChild(name, parent).AddComponent<Button>();
			RectChild("Text", button.gameObject).AddComponent<TextV2>();
			return button;
		}

		/// <summary>
		/// A UI object: its transform is a RectTransform.
		/// </summary>
		static GameObject RectChild(string name, GameObject parent)
		{
			var go = Child(name, parent);
			// Later code casts transform to RectTransform (content, holders, slots) and relies on
			// this component being there.
			go.AddComponent<RectTransform>();
			return go;
		}

		static Sprite Sprite(string name)
		{
			// A blank 1×1 texture with its pivot at zero; only the name differs between the
			// sprites built here.
			var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			sprite.name = name;
			return sprite;
		}

		static T Menu<T>(GameObject holder, string buttonField) where T : CommonMenu
		{
			var menuObject = Child(typeof(T).Name, holder);
			// The object is made inactive before the component is added, so the menu's Awake does
			// not run until an instance of it is activated.
			menuObject.SetActive(false);
			var menu = menuObject.AddComponent<T>();
			// A null buttonField adds no button. For example, QuitConfirmMenu gets none, while
			// RankGainedMenu gets a Button child set into its closeButton field.
			if (buttonField != null)
			{
				Set(menu, buttonField, Child("Button", menuObject).AddComponent<Button>());
			}
			return menu;
		}

		static PrefabInstance PrefabInstanceOf(GameObject prefab, GameObject parent)
		{
			// The child is named after the template plus "Instance", so the two currency bars end
			// up as two siblings that are both named CurrencyBarInstance.
			var instance = Child(prefab.name + "Instance", parent).AddComponent<PrefabInstance>();
			Set(instance, "prefab", prefab);
			return instance;
		}
	}
}
