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

namespace Host
{
	public static class MapScene
	{
		public const string Name = "Map";

		static CommonUIPrefabs uiPrefabs;

		public static void Register()
		{
			SceneManager.RegisterBuilder(Name, Build);
		}

		static void Build()
		{
			// Prefabs live under an inactive holder, so only their instances wake up.
			var prefabs = Root("Prefabs");

			var audio = Root("AudioPlayer");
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
			var currencyBar = Child("CurrencyBar", prefabs).AddComponent<CurrencyBar>();
			Set(currencyBar, "textAmount", Child("Amount", currencyBar.gameObject).AddComponent<TextV2>());

			// The sound components, each clip a blank placeholder named after its field.
			var sounds = Root("Sounds");
			var soundsCommon = sounds.AddComponent<SoundsCommon>();
			foreach (var sourceField in new[] { "sourceLoot", "sourceShowMenu", "sourceGuiAddit", "sourceRewardCounting", "sourceTest" })
			{
				Set(soundsCommon, sourceField, sounds.AddComponent<AudioSource>());
			}
			foreach (var component in new Component[] { soundsCommon, sounds.AddComponent<SoundsMap>() })
			{
				foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				{
					if (field.FieldType == typeof(AudioClip))
					{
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
			canvasHUD.gameObject.SetActive(false);
			var presenter = Child("Presenter", canvasHUD.gameObject).AddComponent<MapPresenter>();
			var waitingIndicator = Child("WaitingIndicator", presenter.gameObject).AddComponent<WaitingIndicator>();
			waitingIndicator.gameObject.SetActive(false);
			Set(controller, "blackCamera", Child("BlackCamera", controllerObject).AddComponent<Camera>());
			Set(controller, "mainCamera", mainCamera);
			Set(controller, "canvasHUD", canvasHUD);
			Set(controller, "mapGUI", Child("MapGUI", canvasHUD.gameObject).AddComponent<RectTransform>());
			Set(controller, "mapViewer", Child("MapViewer", controllerObject).AddComponent<MapViewer>());
			Set(controller, "presenter", presenter);
			Set(presenter, "view", waitingIndicator);

			var mapObject = Root("Map");
			var map = mapObject.AddComponent<Map>();
			Set(map, "cells", Child("Cells", mapObject).transform);
			Set(map, "tiles", Child("Tiles", mapObject).transform);
			Set(map, "shadowBehindTile", Child("ShadowBehindTile", mapObject).AddComponent<ShadowBehindTile>());

			var menuManagerObject = Root("MenuManager");
			var menuManager = menuManagerObject.AddComponent<MenuManager>();
			var canvasMenus = Child("CanvasMenus", menuManagerObject).AddComponent<Canvas>();
			Set(menuManager, "canvases", new[] { canvasMenus, Child("CanvasMenusHigh", menuManagerObject).AddComponent<Canvas>() });
			Set(menuManager, "menusParent", Child("Menus", canvasMenus.gameObject).AddComponent<RectTransform>());
			Set(menuManager, "prefabInstanceCoinsBar", PrefabInstanceOf(currencyBar.gameObject, canvasHUD.gameObject));
			Set(menuManager, "prefabInstancePremBar", PrefabInstanceOf(currencyBar.gameObject, canvasHUD.gameObject));
			Set(menuManager, "staminaBar", Child("FuelBar", canvasHUD.gameObject).AddComponent<FuelBar>());
			Set(menuManager, "rankBar", Child("PlayerRank", canvasHUD.gameObject).AddComponent<PlayerRank>());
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
				Menu<TeamMenu>(prefabs, "closeButton"),
				Menu<PVPMenu>(prefabs, null),
				Menu<WeeklyEventMenu>(prefabs, null),
				CloudMenus.ConflictSave(prefabs),
				CloudMenus.CrossPromo(prefabs),
			});

			var questPanels = Child("QuestPanels", prefabs).AddComponent<RectTransform>();
			Child("QuestsPanelLeft", questPanels.gameObject).AddComponent<QuestsPanel>();
			Child("QuestsPanelRight", questPanels.gameObject).AddComponent<QuestsPanel>();

			var loaderObject = Root("MapLoader");
			var loader = loaderObject.AddComponent<MapLoader>();
			var cameraScroller = Child("CameraScroller", loaderObject).AddComponent<CameraScroller>();
			cameraScroller.gameObject.SetActive(false);
			var questPanelsInstance = Child("QuestPanelsInstance", canvasHUD.gameObject).AddComponent<PrefabInstance>();
			Set(questPanelsInstance, "prefab", questPanels.gameObject);
			Set(loader, "cameraScroller", cameraScroller);
			Set(loader, "questPanelsInstance", questPanelsInstance);
			Set(loader, "loadingMapEffect", Child("LoadingMapEffect", prefabs).AddComponent<LoadingMapEffect>());

			// The scene's objects wake up in the scene's order.
			foreach (var root in new[] { audio, sounds, controllerObject, mapObject, menuManagerObject, loaderObject })
			{
				root.SetActive(true);
			}
		}

		static T Menu<T>(GameObject holder, string buttonField) where T : CommonMenu
		{
			var menuObject = Child(typeof(T).Name, holder);
			menuObject.SetActive(false);
			var menu = menuObject.AddComponent<T>();
			if (buttonField != null)
			{
				Set(menu, buttonField, Child("Button", menuObject).AddComponent<Button>());
			}
			return menu;
		}

		static PrefabInstance PrefabInstanceOf(GameObject prefab, GameObject parent)
		{
			var instance = Child(prefab.name + "Instance", parent).AddComponent<PrefabInstance>();
			Set(instance, "prefab", prefab);
			return instance;
		}

		static GameObject Root(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Child(string name, GameObject parent)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent.transform, false);
			go.SetActive(true);
			return go;
		}

		/// <summary>
		/// A serialized field, as the scene file fills it.
		/// </summary>
		static void Set(object target, string field, object value)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
