using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle: the mission's battle scene as the host builds it, units sent from the bus for their
/// cost, the waves, Bill's shots on taps, the end when a base falls; then the rules they rest on.
/// </summary>
public class BattleTests
{
	/// <summary>
	/// Boots the game and loads the battle scene for the config's mission, as the map does (a lost
	/// battle goes back to the map).
	/// </summary>
	static GameController StartBattle(Action<MissionInfo> prepare = null, string save = null)
	{
		// The save is written before StartGame so the boot reads it. prepare edits the mission
		// before it goes into the settings.
		var folder = NewStart.Run();
		if (save != null) File.WriteAllText(Path.Combine(folder, "SaveServer.json"), save);
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		UnityEngine.Random.InitState(7);
		Host.BattleScene.Register();
		// The map scene is registered because a lost battle goes back to the map.
		Host.MapScene.Register();
		var mission = MissionsStorage.Instance.GetMission(1);
		if (prepare != null) prepare(mission);
		GameController.Settings = new GameController.BattleSettings { Mission = mission, Mode = GameController.Mode.Campaign };
		SceneManager.LoadScene(Host.BattleScene.Name);
		PlayerLoop.RunFrames(1);
		Assert.Equal(GameController.BattleStateEnum.Battle, GameController.Instance.BattleState);
		return GameController.Instance;
	}

	static UnitButton Button(CreatureTemplate.CreatureType unit)
	{
		// Single throws when the deck holds no button, or more than one, for the type.
		return UnityEngine.Object.FindObjectsOfType<UnitButton>().Single(b => b.CreatureType == unit);
	}

	static void Tap(UnitButton button)
	{
		// Invoking onClick skips pointer handling and runs the button's listeners directly.
		button.GetComponent<Button>().onClick.Invoke();
	}

	static List<CommonUnitBehaviour> Units(GameController controller, UnitTeam team)
	{
		// Bill is in the register too and is left out.
		return controller.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => u.Team == team && !(u is BillBehaviour)).ToList();
	}

	[Fact]
	public void J5_UnitsSentFromTheBusWinTheBattleAgainstTheWaves()
	{
		var controller = StartBattle();
		var water = controller.LeftTeam.WaterManager;
		var ended = new List<GameController.BattleStateEnum>();
		controller.BattleEnded += () => ended.Add(controller.BattleState);
		var spawned = new HashSet<CommonUnitBehaviour>();
		// The start wave stands on the road at once.
		Assert.Equal(3, Units(controller, UnitTeam.Right).Count(u => u.CreatureType == CreatureTemplate.CreatureType.z_naked));

		// Courage grows a point a second; the farmer costs 10 when he is queued.
		Assert.True(PlayerLoop.RunUntil(() => water.Water.Resource >= 10, 600));
		Tap(Button(CreatureTemplate.CreatureType.h_farmer));
		// The wait stops on the first frame with 10, so paying 10 leaves exactly 0.
		Assert.Equal(0, water.Water.Resource);
		Assert.Empty(Units(controller, UnitTeam.Left));
		// He comes out at the next door event, by the door (x 60).
		Assert.True(PlayerLoop.RunUntil(() => Units(controller, UnitTeam.Left).Count == 1, 60));
		var farmer = Units(controller, UnitTeam.Left)[0];
		// The door's x of 60, give or take about 15.
		Assert.InRange(farmer.XYZ.x, 47f, 77f);

		// Bill shoots a tapped enemy while there is Rage: each shot costs his 10.
		water.Rage.Resource = 20;
		var bill = UnityEngine.Object.FindObjectOfType<BillBehaviour>();
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			// Each frame aims at the enemy with the least x. FirstOrDefault gives null when none
			// is left.
			var enemy = Units(controller, UnitTeam.Right).OrderBy(u => u.XYZ.x).FirstOrDefault();
			if (enemy != null) bill.DoManualShoot(enemy.XYZ);
			return water.Rage.Resource == 0;
		}, 3000));
		Assert.True(bill.DidFire);

		// The player sends a farmer whenever he can; the waves come until the final one, then the
		// enemy's base falls.
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			// A tap without the courage, or during the cooldown, does nothing, so tapping every
			// frame sends a farmer as soon as one can go.
			Tap(Button(CreatureTemplate.CreatureType.h_farmer));
			// Units are gathered every frame because dead ones leave the register before the end.
			foreach (var unit in Units(controller, UnitTeam.Right)) spawned.Add(unit);
			return ended.Count > 0;
		}, 30 * 600));
		// BattleEnded fires once, and the state is already set when it does.
		Assert.Equal(new[] { GameController.BattleStateEnum.LeftTeamWon }, ended);
		Assert.True(controller.ZombieBase.IsDead);
		Assert.False(controller.HumanBase.IsDead);
		Assert.Contains(spawned, u => u.CreatureType == CreatureTemplate.CreatureType.z_nakedRun);
		Assert.True(controller.ZombieSpawner.IsStopped);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void WithoutUnitsTheWavesDestroyTheBus()
	{
		var controller = StartBattle();
		var ended = 0;
		controller.BattleEnded += () => ended++;
		Assert.True(PlayerLoop.RunUntil(() => ended > 0, 30 * 600));
		Assert.Equal(1, ended);
		Assert.Equal(GameController.BattleStateEnum.RightTeamWon, controller.BattleState);
		Assert.Equal(0, controller.HumanBase.HealthPoints.Current);
		// After the end the spawners send nobody.
		int count = Units(controller, UnitTeam.Right).Count;
		PlayerLoop.RunFrames(30 * 20);
		// Units may still die, hence <=. Any new unit would show as a rise.
		Assert.True(Units(controller, UnitTeam.Right).Count <= count);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void AUnitIsPaidWhenQueuedAndLeavesOnlyThroughAnOpenDoor()
	{
		var controller = StartBattle();
		var water = controller.LeftTeam.WaterManager;
		// Without the courage for it, a tap sends nobody and spends nothing.
		Assert.Equal(0, water.Water.Resource);
		Tap(Button(CreatureTemplate.CreatureType.h_farmer));
		PlayerLoop.RunFrames(60);
		Assert.Empty(Units(controller, UnitTeam.Left));

		// A locked door keeps the paid unit queued; opened, it lets him out. (The policeman's 5 s
		// cooldown runs from the battle's start.)
		PlayerLoop.RunFrames(30 * 5);
		water.Water.Resource = 30;
		HumanSpawner.Instance.LockDoorNow();
		Tap(Button(CreatureTemplate.CreatureType.h_policeman));
		// 30 − 20 = 10: the policeman costs 20.
		Assert.Equal(10, water.Water.Resource);
		PlayerLoop.RunFrames(90);
		Assert.Empty(Units(controller, UnitTeam.Left));
		HumanSpawner.Instance.Activate();
		Assert.True(PlayerLoop.RunUntil(() => Units(controller, UnitTeam.Left).Count == 1, 90));
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, Units(controller, UnitTeam.Left)[0].CreatureType);

		// The farmer's cooldown holds the next tap back even with courage for it.
		water.Water.Resource = 30;
		Tap(Button(CreatureTemplate.CreatureType.h_farmer));
		Tap(Button(CreatureTemplate.CreatureType.h_farmer));
		// 30 − 10 = 20: only the first tap paid.
		Assert.Equal(20, water.Water.Resource);
		// The policeman and this farmer.
		Assert.True(PlayerLoop.RunUntil(() => Units(controller, UnitTeam.Left).Count == 2, 90));
		// Stopping the spawner drops the units still queued.
		HumanSpawner.Instance.LockDoorNow();
		water.Water.Resource = 30;
		HumanSpawner.Instance.SpawnFromDoorAndPay(CreatureTemplate.CreatureType.h_policeman);
		HumanSpawner.Instance.Stop();
		HumanSpawner.Instance.Activate();
		PlayerLoop.RunFrames(90);
		// The dropped policeman never comes out after Activate, so only the earlier two remain.
		Assert.Equal(2, Units(controller, UnitTeam.Left).Count);
	}

	[Fact]
	public void J5_AnItemsButtonThenATapOnTheFieldPlacesTheItemThereForItsCost()
	{
		var controller = StartBattle(save: "{\"UnitsManager.UnitsSelectedForBattle\": \"h_farmer item_nitrogen item_molotov\"}");
		var water = controller.LeftTeam.WaterManager;
		var zombie = Units(controller, UnitTeam.Right)[0];
		water.Water.Resource = 40;
		// The item's cooldown is cut short so the first tap picks it.
		controller.CooldownManager.ForceCooldownEnd(CreatureTemplate.CreatureType.item_nitrogen);
		// The button picks the nitrogen; the tap on the field places it and pays its 15.
		Tap(Button(CreatureTemplate.CreatureType.item_nitrogen));
		// Picking alone pays nothing.
		Assert.Equal(40, water.Water.Resource);
		HumanSpawner.Instance.PlaceAction(zombie.XYZ);
		// 40 − 15 = 25.
		Assert.Equal(25, water.Water.Resource);
		PlayerLoop.RunFrames(2);
		Assert.True(controller.FreezeManager.IsFrozen(zombie));
		Assert.False(controller.FireManager.IsBurning(zombie));

		// Its cooldown holds the next tap back; a field tap with nothing picked places nothing.
		Tap(Button(CreatureTemplate.CreatureType.item_nitrogen));
		HumanSpawner.Instance.PlaceAction(zombie.XYZ);
		// The cooldown refused the pick, so the field tap placed nothing and paid nothing.
		Assert.Equal(25, water.Water.Resource);

		controller.CooldownManager.ForceCooldownEnd(CreatureTemplate.CreatureType.item_molotov);
		Tap(Button(CreatureTemplate.CreatureType.item_molotov));
		HumanSpawner.Instance.PlaceAction(zombie.XYZ);
		// 25 − 10 = 15: the molotov costs 10.
		Assert.Equal(15, water.Water.Resource);
		PlayerLoop.RunFrames(2);
		Assert.True(controller.FireManager.IsBurning(zombie));
	}

	[Fact]
	public void AMisspelledUnitOfTheSaveIsSkippedAndTheBattleStarts()
	{
		// h_farmerr names no type and is dropped from both lists.
		StartBattle(save: "{\"UnitsManager.UnitsSelectedForBattle\": \"h_builder h_farmerr\", \"UnitsManager.ClaimedUnits\": \"h_farmerr h_charlotte\"}");
		Assert.Equal(new[] { CreatureTemplate.CreatureType.h_builder }, UnityEngine.Object.FindObjectsOfType<UnitButton>().Select(b => b.CreatureType));
		Assert.Equal(new[] { CreatureTemplate.CreatureType.h_charlotte }, UnitsManager.Instance.UnitsAvailableForPVP);
	}

	[Fact]
	public void TheMainWaveLoopsUntilTheMissionTimeThenTheFinalWaveComesOnce()
	{
		var controller = StartBattle(mission =>
		{
			mission.ZombieStartWave = string.Empty;
			mission.ZombieMainWave = "z_naked 5 z_nakedRun 5";
			mission.MissionTimeSeconds = 12;
			mission.ZombieFinalWave = "3 z_naked-2";
		});
		// The final wave is counted from the battle's start; its 15 s is what puts the final units
		// at 15 below.
		Assert.Equal(15, controller.ZombieSpawner.SecondsFromStartToFinalWave);
		float start = Time.time;
		var spawns = new List<string>();
		var seen = new HashSet<CommonUnitBehaviour>();
		PlayerLoop.RunUntil(() =>
		{
			foreach (var unit in Units(controller, UnitTeam.Right).Where(seen.Add))
			{
				// Seconds are rounded so the frame steps don't show in the strings.
				spawns.Add(unit.CreatureType + "@" + Mathf.RoundToInt(Time.time - start));
			}
			return Time.time - start > 30f;
		}, 30 * 40);
		// Each delay ends where the last one did; the final wave cuts the main one at 12 s.
		Assert.Equal(new[] { "z_naked@0", "z_nakedRun@5", "z_naked@10", "z_naked@15", "z_naked@15" }, spawns);
		Assert.True(controller.ZombieSpawner.IsStopped);
	}

	[Fact]
	public void ARestartedWaveStartsAgainFromItsFirstCard()
	{
		var controller = StartBattle(mission =>
		{
			mission.ZombieStartWave = string.Empty;
			mission.ZombieMainWave = "z_naked 5 z_nakedRun 5";
			mission.MissionTimeSeconds = 100;
		});
		// 7 s covers the cards at 0 and 5 s: two units.
		PlayerLoop.RunFrames(30 * 7);
		Assert.Equal(2, Units(controller, UnitTeam.Right).Count);
		controller.ZombieSpawner.Restart();
		// 15 frames, 0.5 s after the restart, the first card's z_naked comes again.
		PlayerLoop.RunFrames(15);
		Assert.False(controller.ZombieSpawner.IsStopped);
		Assert.Equal(2, Units(controller, UnitTeam.Right).Count(u => u.CreatureType == CreatureTemplate.CreatureType.z_naked));
	}

	[Fact]
	public void BillShootsOnTapsOnlyWithRageAndNotAfterTheEnd()
	{
		var controller = StartBattle();
		var water = controller.LeftTeam.WaterManager;
		var bill = UnityEngine.Object.FindObjectOfType<BillBehaviour>();
		var enemy = Units(controller, UnitTeam.Right)[0];
		// 5 Rage is short of a shot's 10: taps do nothing.
		water.Rage.Resource = 5;
		// 10 s of taps, none of which may spend Rage.
		PlayerLoop.RunUntil(() => { bill.DoManualShoot(enemy.XYZ); return false; }, 30 * 10);
		Assert.Equal(5, water.Rage.Resource);

		water.Rage.Resource = 15;
		// 15 − 10 = 5: exactly one shot.
		Assert.True(PlayerLoop.RunUntil(() => { bill.DoManualShoot(enemy.XYZ); return water.Rage.Resource == 5; }, 30 * 10));

		// After the battle's end taps are ignored.
		water.Rage.Resource = 30;
		controller.ZombieBase.Attacked(null, 1000, DamageType.Range, 1, new AttackOptions());
		PlayerLoop.RunFrames(1);
		Assert.Equal(GameController.BattleStateEnum.LeftTeamWon, controller.BattleState);
		// enemy != null uses Unity's null for a destroyed object.
		PlayerLoop.RunUntil(() => { if (enemy != null && !enemy.IsDead) bill.DoManualShoot(enemy.XYZ); return false; }, 30 * 5);
		Assert.Equal(30, water.Rage.Resource);
	}

	[Fact]
	public void UnitsRiseFromTheRoadOnTheSkeletonSpawnersTimer()
	{
		var controller = StartBattle(mission =>
		{
			mission.ZombieStartWave = string.Empty;
			mission.ZombieMainWave = "100";
			mission.SpawnUnderTheRoad = "z_nakedRun 4";
		});
		float start = Time.time;
		// A unit every 4 s: the second comes at 2 × 4 = 8 s.
		Assert.True(PlayerLoop.RunUntil(() => Units(controller, UnitTeam.Right).Count == 2, 30 * 10));
		Assert.InRange(Time.time - start, 7.9f, 8.2f);
		Assert.All(Units(controller, UnitTeam.Right), u =>
		{
			Assert.Equal(CreatureTemplate.CreatureType.z_nakedRun, u.CreatureType);
			Assert.InRange(u.XYZ.x, 156f, 500f);
		});

		var spawner = new GameObject("Skeletons").AddComponent<SkeletonSpawner>();
		// A missing delay, an unknown type and a delay that is not a number each throw.
		Assert.Throws<InvalidOperationException>(() => spawner.Init("z_nakedRun"));
		Assert.Throws<InvalidOperationException>(() => spawner.Init("nobody 4"));
		Assert.Throws<InvalidOperationException>(() => spawner.Init("z_nakedRun soon"));

		// The config's delay has a dot under a culture with a decimal comma too: 0.5 s.
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE writes 0,5, so a culture-bound parse would misread "0.5". The culture is restored
		// in finally so other tests keep theirs.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
		try
		{
			spawner.Init("z_nakedRun 0.5");
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
		var count = Units(controller, UnitTeam.Right).Count;
		// 20 frames is about 0.67 s, past the 0.5 s delay: one more unit.
		PlayerLoop.RunFrames(20);
		Assert.Equal(count + 1, Units(controller, UnitTeam.Right).Count);
	}

	[Fact]
	public void BanditsLeaveTheTruckOnlyAfterActivateSpawnerEachWave()
	{
		var controller = StartBattle(mission =>
		{
			mission.ZombieStartWave = string.Empty;
			mission.ZombieMainWave = "100";
		});
		var root = new GameObject("Bandits");
		// The root is inactive while the private fields are wired, so the components' Awake and
		// OnEnable wait until the wiring is done.
		root.SetActive(false);
		var truck = Child(root, "Truck").AddComponent<BanditTruckController>();
		truck.transform.position = new Vector3(450f, 0f, 70f);
		var door = Child(truck.gameObject, "Door");
		Set(truck, "doorAnimator", door.AddComponent<Animator>());
		Set(truck, "door", door.transform);
		foreach (var layer in new[] { "noJumpLayer", "backLayer", "middleLayer", "frontLayer", "layersHolder" })
		{
			Set(truck, layer, Child(truck.gameObject, layer).transform);
		}
		// The human spawner's own unit prefab is reused for the truck and the bandits.
		var prefab = typeof(Spawner).GetField("battleUnitPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(HumanSpawner.Instance);
		var truckSpawner = Child(root, "TruckSpawner").AddComponent<BanditTruckSpawner>();
		Set(truckSpawner, "battleUnitPrefab", prefab);
		Set(truckSpawner, "doorAudioSource", truckSpawner.gameObject.AddComponent<AudioSource>());
		var bandits = Child(root, "BanditSpawner").AddComponent<BanditSpawner>();
		Set(bandits, "truckSpawner", truckSpawner);
		Set(bandits, "battleUnitPrefab", prefab);
		root.SetActive(true);
		bandits.InitWithDeckString("b_naked 2");
		bandits.InitBanditSpawner(UnitTeam.Right, truck);

		var seen = new HashSet<CommonUnitBehaviour>();
		Func<int> count = () =>
		{
			foreach (var unit in Units(controller, UnitTeam.Right).Where(u => u.CreatureType == CreatureTemplate.CreatureType.b_naked)) seen.Add(unit);
			return seen.Count;
		};
		// This wait is meant to time out: no bandit may leave before ActivateSpawner.
		PlayerLoop.RunUntil(() => count() > 0, 30 * 5);
		Assert.Equal(0, count());
		bandits.ActivateSpawner();
		Assert.True(PlayerLoop.RunUntil(() => count() == 1, 30 * 3));
		// Out of the truck's door.
		Assert.InRange(seen.Single().XYZ.x, 449f, 451f);
		// The wave's restart freezes the spawner and locks the door again.
		PlayerLoop.RunUntil(() => count() > 1, 30 * 6);
		Assert.Equal(1, count());
		Assert.False(truckSpawner.DoorActive);
		bandits.ActivateSpawner();
		Assert.True(PlayerLoop.RunUntil(() => count() == 2, 30 * 3));
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void BattleDeckMenuShowsTheDecksHumanUnitsWithTheirLevels()
	{
		NewStart.Run();
		NewStart.StartGame();
		var holder = new GameObject("Prefabs");
		// Kept inactive so the prefabs' components don't start with unset fields.
		holder.SetActive(false);
		var unitButton = new GameObject("UnitButton", typeof(RectTransform), typeof(Button), typeof(UnitButton));
		unitButton.transform.SetParent(holder.transform, false);
		Set(unitButton.GetComponent<UnitButton>(), "background", Child(unitButton, "Background").AddComponent<Image>());
		Set(unitButton.GetComponent<UnitButton>(), "costText", Child(unitButton, "Cost").AddComponent<TextV2>());
		var deckUnit = new GameObject("DeckUnit", typeof(RectTransform));
		deckUnit.transform.SetParent(holder.transform, false);
		var deckUnitView = deckUnit.AddComponent<BattleDeckMenuUnit>();
		Set(deckUnitView, "levelText", Child(deckUnit, "Level").AddComponent<TextV2>());
		var instance = Child(deckUnit, "UnitButton").AddComponent<PrefabInstance>();
		Set(instance, "prefab", unitButton);
		Set(deckUnitView, "prefabInstanceUnitButton", instance);

		var menuObject = new GameObject("BattleDeckMenu", typeof(RectTransform));
		menuObject.SetActive(false);
		var menu = menuObject.AddComponent<BattleDeckMenu>();
		Set(menu, "unitButtonPrefab", deckUnitView);
		Set(menu, "battleDeckGroup", Child(menuObject, "Deck").AddComponent<HorizontalLayoutGroup>());
		var content = Child(menuObject, "Content");
		content.AddComponent<RectTransform>();
		Set(menu, "mainContent", content.AddComponent<HorizontalLayoutGroup>());
		var corners = Child(menuObject, "Arrow");
		corners.AddComponent<RectTransform>();
		Set(menu, "corners", corners.AddComponent<Corners>());
		Set(menu, "canvasGroup", menuObject.AddComponent<CanvasGroup>());
		Set(menu, "closeButton", Child(menuObject, "Close").AddComponent<Button>());
		menuObject.SetActive(true);

		// Entry 0 is skipped; then (type, level) pairs: a zombie's slot stays hidden.
		menu.Init(new[] { 0, (int)CreatureTemplate.CreatureType.h_farmer, 3, (int)CreatureTemplate.CreatureType.z_naked, 1, (int)CreatureTemplate.CreatureType.h_policeman, 5 }, Vector3.zero);
		var units = menu.GetComponentsInChildren<BattleDeckMenuUnit>(true);
		// Six slots for three pairs. Only the first and third are shown.
		Assert.Equal(6, units.Length);
		Assert.Equal(new[] { true, false, true, false, false, false }, units.Select(u => u.gameObject.activeSelf));
		Assert.Equal(CreatureTemplate.CreatureType.h_farmer, units[0].GetComponentInChildren<UnitButton>().CreatureType);
		// true includes inactive children.
		Assert.Equal("Lvl 3", units[0].GetComponentsInChildren<TextV2>(true).First(t => t.name == "Level").text);
		Assert.Equal(CreatureTemplate.CreatureType.h_policeman, units[2].GetComponentInChildren<UnitButton>().CreatureType);
		Assert.Equal("Lvl 5", units[2].GetComponentsInChildren<TextV2>(true).First(t => t.name == "Level").text);
		// Only a view: its unit button can't be tapped.
		Assert.False(units[0].GetComponentInChildren<Button>().enabled);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Set(object target, string field, object value)
	{
		var type = target.GetType();
		while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) type = type.BaseType;
		type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
