// The battle scene's builder: the engine's part only. It creates the scene's objects as the scene
// file would (the battle controller with the bus, its door and roof, Bill's body on the roof, the
// player's door spawner and resources, the enemy's spawner, both bases, the unit buttons' panel,
// the camera, the effect prefabs and the deck items' prefabs under an inactive holder) and sets the
// serialized references they use. GameController sets the battle up for the mission when it starts.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.SceneBuilding;

namespace Host
{
	public static class BattleScene
	{
		public const string Name = "Battle";

		// The field, along x: the bus (the player's base) at 0, its door at 60; the enemy's spawner
		// at 500 and its base at 560. The road's middle lane is z 50.
		const float BusX = 0f, DoorX = 60f, ZombieSpawnerX = 500f, ZombieBaseX = 560f, RoadZ = 50f, RoofY = 80f;

		public static void Register()
		{
			SceneManager.RegisterBuilder(Name, Build);
		}

		static void Build()
		{
			// Prefabs live under an inactive holder, so only their instances wake up.
			var prefabs = Root("Prefabs");
			var unitPrefab = Body("BattleUnit", prefabs);
			var effects = Root("BattleEffects");
			var battleEffects = effects.AddComponent<BattleEffects>();
			Set(battleEffects, "fxBalloon", Child("FxBalloon", prefabs).AddComponent<FxBalloon>());
			Set(battleEffects, "fxBulletHit", Child("FxBulletHit", prefabs).AddComponent<FxBulletHit>());

			var unitButton = Child("UnitButton", prefabs);
			unitButton.AddComponent<RectTransform>();
			unitButton.AddComponent<Button>();
			var unitButtonView = unitButton.AddComponent<UnitButton>();
			Set(unitButtonView, "background", Child("Background", unitButton).AddComponent<Image>());
			Set(unitButtonView, "costText", Child("Cost", unitButton).AddComponent<TextV2>());

			var controllerObject = Root("GameController");
			var controller = controllerObject.AddComponent<GameController>();
			Set(controller, "battleEffects", battleEffects);
			var camera = Child("MainCamera", controllerObject);
			camera.AddComponent<Camera>().tag = "MainCamera";
			Set(controller, "cameraController", camera.AddComponent<CameraController>());
			Set(controller, "effectsParent", Child("Effects", controllerObject).transform);
			Set(controller, "aoeTemplates", Child("AoeTemplates", controllerObject).AddComponent<AoeStorage_Templates>());
			Set(controller, "skeletonSpawner", Child("SkeletonSpawner", controllerObject).AddComponent<SkeletonSpawner>());

			// The bus: its door lets the units out; Bill comes up through its roof door.
			var busObject = Child("BattleBus", controllerObject);
			busObject.transform.position = new Vector3(BusX, 0f, RoadZ);
			var bus = busObject.AddComponent<BattleBus>();
			var door = Child("Door", busObject);
			door.transform.position = new Vector3(DoorX, 0f, RoadZ);
			Set(bus, "door", Animation(door));
			var minigunFx = Child("MinigunFx", busObject).AddComponent<FxBusDamage>();
			Set(minigunFx, "fxPrefab", Child("MinigunFlash", prefabs));
			Set(bus, "minigunFx", minigunFx);
			var driver = Child("Driver", busObject);
			driver.SetActive(false);
			Set(bus, "driverMoveFromBus", driver.AddComponent<DriverMoveFromBus>());
			var presenter = Child("Presenter", busObject).AddComponent<BusPresenter>();
			var skin = Child("Skin", presenter.gameObject).AddComponent<BusSkin>();
			var doorTop = Child("DoorTop", skin.gameObject);
			Set(skin, "doorTop", Animation(doorTop));
			doorTop.SetActive(false);
			Set(presenter, "skin", skin);
			Set(bus, "presenter", presenter);
			Set(controller, "battleBus", bus);

			var bill = Body("Bill", controllerObject);
			bill.transform.position = new Vector3(BusX + 40f, RoofY, RoadZ);
			Set(controller, "billUnit", bill.GetComponent<BattleUnit>());

			Set(controller, "waterManager", Child("WaterManager", controllerObject).AddComponent<WaterManager>());
			var humanSpawner = Child("HumanSpawner", controllerObject).AddComponent<HumanSpawner>();
			humanSpawner.transform.position = new Vector3(BusX, 0f, RoadZ);
			Set(humanSpawner, "battleUnitPrefab", unitPrefab.GetComponent<BattleUnit>());
			Set(humanSpawner, "doorAudioSource", humanSpawner.gameObject.AddComponent<AudioSource>());
			Set(controller, "humanSpawner", humanSpawner);
			var zombieSpawner = Child("ZombieSpawner", controllerObject).AddComponent<ZombieSpawner>();
			zombieSpawner.transform.position = new Vector3(ZombieSpawnerX, 0f, RoadZ);
			Set(zombieSpawner, "battleUnitPrefab", unitPrefab.GetComponent<BattleUnit>());
			Set(controller, "zombieSpawner", zombieSpawner);

			var humanBase = Child("HumanBase", busObject).AddComponent<BaseBehaviour>();
			humanBase.transform.position = new Vector3(BusX, 0f, RoadZ);
			Set(controller, "humanBase", humanBase);
			var zombieBase = Child("ZombieBase", controllerObject).AddComponent<BaseBehaviour>();
			zombieBase.transform.position = new Vector3(ZombieBaseX, 0f, RoadZ);
			Set(controller, "zombieBase", zombieBase);

			var canvas = Child("CanvasHUD", controllerObject).AddComponent<Canvas>();
			Set(controller, "unitButtonPrefab", unitButtonView);
			Set(controller, "unitButtonsParent", Child("UnitButtons", canvas.gameObject).AddComponent<RectTransform>());
			Set(controller, "menuManager", BattleMenus.Build(controllerObject, prefabs, battleEffects));
			Set(controller, "inputModule", controllerObject.AddComponent<InputModule>());

			// The items a deck may hold, placed on the field by HumanSpawner.SpawnAction: each sets off
			// its area effect where it lands.
			var drops = Child("HolderActionDrops", controllerObject).AddComponent<HolderActionDrops>();
			var dropPrefabs = new System.Collections.Generic.List<GameObject>();
			foreach (var item in new[] { ("item_molotov", Aoe.Template.MolotovExplosion), ("item_red_barrel", Aoe.Template.RedBarrelExplosion), ("item_nitrogen", Aoe.Template.Freeze) })
			{
				var drop = Child(item.Item1, prefabs);
				Set(drop.AddComponent<MolotovSpawner>(), "template", item.Item2);
				dropPrefabs.Add(drop);
			}
			Set(drops, "prefabs", dropPrefabs);
			Set(controller, "holderActionDrops", drops);

			EffectsScene.Add(controller, controllerObject, prefabs);
			VanScene.Add(controller, controllerObject, prefabs, battleEffects, unitPrefab.GetComponent<BattleUnit>());
			effects.SetActive(true);
			controllerObject.SetActive(true);
		}

		/// <summary>
		/// A unit's body: the animator (with every clip of ClipData) and its sprite, the sound
		/// source, the fear sign.
		/// </summary>
		static GameObject Body(string name, GameObject parent)
		{
			var go = Child(name, parent);
			var body = go.AddComponent<BattleUnit>();
			var sprite = Child("Sprite", go);
			var animator = Child("Animator", sprite);
			animator.AddComponent<SpriteRenderer>();
			Set(body, "spriteContainer", sprite);
			Set(body, "animator", animator.AddComponent<Animator>());
			Set(body, "audioSource", go.AddComponent<AudioSource>());
			Set(body, "fearAnimationPlace", Child("Fear", sprite).AddComponent<FearAndRageAnimation>());
			Set(body, "clips", typeof(ClipData).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (int)f.GetValue(null)).ToList());
			return go;
		}

		static RepaintableAnimation Animation(GameObject go)
		{
			var animation = go.AddComponent<RepaintableAnimation>();
			Set(animation, "spriteRenderer", go.AddComponent<SpriteRenderer>());
			return animation;
		}
	}
}
