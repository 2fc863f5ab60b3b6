using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// The battle's effects: the area effects the templates place (a blast once, freeze, fire, the
/// necromancer's spawns), lightning, health bars, the van, sounds; the bus's parts, layers and
/// paint. Then the rules they rest on.
/// </summary>
public class BattleEffectsTests
{
	/// <summary>
	/// Every call starts over from NewStart.Run, so a second call in one test (the storm test's
	/// mission 1) replaces the earlier battle rather than adding to it. Seeding Random with 7 after
	/// the save has loaded makes later random draws repeat from run to run.
	/// </summary>
	static GameController StartBattle(int mission = 1)
	{
		NewStart.Run();
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		UnityEngine.Random.InitState(7);
		Host.BattleScene.Register();
		GameController.Settings = new GameController.BattleSettings { Mission = MissionsStorage.Instance.GetMission(mission), Mode = GameController.Mode.Campaign };
		SceneManager.LoadScene(Host.BattleScene.Name);
		// One frame runs the loaded scene before GameController.Instance is read; the tests use
		// the instance as that frame leaves it.
		PlayerLoop.RunFrames(1);
		return GameController.Instance;
	}

	static List<CommonUnitBehaviour> Zombies(GameController controller)
	{
		// A snapshot of the living right-team units: units dying or spawning later do not change
		// the returned list.
		return controller.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => u.Team == UnitTeam.Right && !u.IsDead).ToList();
	}

	static int Hp(CommonUnitBehaviour unit)
	{
		return unit.Creature.HealthPoints.Current;
	}

	[Fact]
	public void J5_AnExplosionHitsTheUnitsInItsAreaOnceAndTheFireBurnsThem()
	{
		var controller = StartBattle();
		var zombies = Zombies(controller);
		var target = zombies[0];
		// Zombies more than 18 from the target on x, or more than 12 on z, count as outside the
		// blast. A zombie 20 to the side at the same z is "far", and so is one 13 behind at the
		// same x.
		var far = zombies.Where(z => Math.Abs(z.XYZ.x - target.XYZ.x) > 18f || Math.Abs(z.XYZ.z - target.XYZ.z) > 12f).ToList();
		var baseHp = controller.ZombieBase.HealthPoints.Current;

		// The target's 100 points let it survive the blast and the burns so its losses can be
		// counted; the far zombies are expected to keep the 40 they start with.
		target.Creature.HealthPoints = new HealthPoints(100, 0);

		// The blast (35) and the fire zone's first burn (5) on the first update.
		controller.AoeTemplates.Spawn(Aoe.Template.FirefighterExplosion, target.XYZ);
		PlayerLoop.RunFrames(1);
		// 100 - 35 - 5 = 60 after the single frame.
		Assert.Equal(100 - 35 - 5, Hp(target));
		Assert.All(far, z => Assert.Equal(40, Hp(z)));
		Assert.True(controller.FireManager.IsBurning(target));
		Assert.Single(controller.FireZonesTracker.Zones);

		// Set alight, it takes 5 a second three times, besides the zone's burns while it stands in it.
		Assert.True(PlayerLoop.RunUntil(() => !controller.FireManager.IsBurning(target), 120));
		// From 60, three burns of 5 leave at most 45; "at most" because the zone's own burns also
		// land while the target stands in it.
		Assert.True(Hp(target) <= 60 - 3 * 5);
		// The zombie base's points are unchanged after the explosion and the fire.
		Assert.Equal(baseHp, controller.ZombieBase.HealthPoints.Current);
		// The zone ends after 8 s.
		PlayerLoop.RunFrames(9 * 30);
		Assert.Empty(controller.FireZonesTracker.Zones);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<AoeObject>());
	}

	[Fact]
	public void J16_TheBussPartsTakeHitsAndExplodeAndABundlesPaintIsSetAndSaved()
	{
		var controller = StartBattle();
		var part = controller.GetComponentInChildren<CarPartSimple>();
		Assert.Equal(CarPartId.WindowBars, part.OwnedPart.Id);
		Assert.Equal(CarPartCategory.Window, part.Category);
		Assert.Equal(30, part.HP.Current);
		var died = new List<CarPartBase>();
		part.Died += died.Add;
		// The window bars start at 30: the first hit of 20 leaves 10 and returns false, the second
		// takes them past zero and returns true. Died is raised once, and the part is deactivated
		// at once.
		Assert.False(part.Attacked(20));
		Assert.True(part.Attacked(20));
		Assert.Single(died);
		Assert.False(part.gameObject.activeSelf);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("BangExplosion") && t.gameObject.activeInHierarchy);
		PlayerLoop.RunFrames(1);
		// A frame later the part is destroyed, and == null is true through Unity's overloaded
		// equality for destroyed objects.
		Assert.True(part == null);

		// The starter bundle brings the black paint; it is set and survives a reload.
		var folder = NewStart.Run();
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		// Black cannot be set before the starter bundle unlocks it.
		Assert.Throws<InvalidOperationException>(() => PaintManager.Instance.Current = PaintManager.Paint.black);
		Shop.Instance.BuyShopBundle(Shop.ShopBundleType.Starter, ProductId.SupplyPack, "starter");
		PaintManager.Instance.Current = PaintManager.Paint.black;
		SaveGame.SaveGameService.Instance.SaveUserData("test");
		NewStart.Run(folder);
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		Assert.Equal(PaintManager.Paint.black, PaintManager.Instance.Current);
		Assert.True(PaintManager.Instance.IsPaintUnlocked(PaintManager.Paint.black));
	}

	static List<string> Played()
	{
		// The names of every clip played so far on all the AudioSources of the SoundsBattle
		// object.
		return UnityEngine.Object.FindObjectOfType<SoundsBattle>().GetComponents<AudioSource>().SelectMany(a => a.PlayedClips).Select(c => c.name).ToList();
	}

	[Fact]
	public void J5_TheBattlesSoundsPlayThroughTheSoundManager()
	{
		StartBattle();
		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayVanKick());
		Assert.Contains("soundVanKick", Played());

		// A hero's normal melee hit plays one of the humans' melee list, a critical one the crit clip.
		var hero = UnityEngine.Object.FindObjectOfType<BillBehaviour>();
		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.MeleeHit(false, hero));
		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.MeleeHit(true, hero));
		var played = Played();
		Assert.Contains(played, c => c.StartsWith("soundsMeleeAttacksHumans"));
		Assert.Contains("soundMeleeCritAttack", played);
	}

	[Fact]
	public void FreezeStopsTheUnitsInItsZoneForTheNitrogensSecondsExceptThoseResisting()
	{
		var controller = StartBattle();
		var zombies = Zombies(controller);
		var resisting = zombies[1];
		// The resisting zombie is moved 10 along x and 5 along z from the centre, inside the 50 by
		// 20 box the test treats as the freeze zone; the Contains assert confirms it is among
		// those inside.
		resisting.HaveResistForFreezeDebuff = true;
		var centre = zombies[0].XYZ;
		resisting.transform.position = centre + new Vector3(10f, 0f, 5f);
		var inside = zombies.Where(z => Math.Abs(z.XYZ.x - centre.x) <= 50f && Math.Abs(z.XYZ.z - centre.z) <= 20f).ToList();
		Assert.Contains(resisting, inside);

		controller.AoeTemplates.Spawn(Aoe.Template.Freeze, centre);
		PlayerLoop.RunFrames(1);
		Assert.All(inside.Where(z => z != resisting), z => Assert.True(controller.FreezeManager.IsFrozen(z)));
		Assert.False(controller.FreezeManager.IsFrozen(resisting));
		// The nitrogen's level 0 freezes for 3 s.
		PlayerLoop.RunFrames(80);
		Assert.True(controller.FreezeManager.IsFrozen(zombies[0]));
		PlayerLoop.RunFrames(20);
		Assert.False(controller.FreezeManager.IsFrozen(zombies[0]));
	}

	[Fact]
	public void AFireZoneGoesInStrongWindAndABlastSparesTheBasesItsFireDoesNot()
	{
		var controller = StartBattle();
		var baseHp = controller.ZombieBase.HealthPoints.Current;
		controller.AoeTemplates.Spawn(Aoe.Template.SmallFireExplosion, controller.ZombieBase.XYZ);
		PlayerLoop.RunFrames(1);
		// Only the zone's burn (5) reaches the base; the blast (75) ignores bases.
		Assert.Equal(baseHp - 5, controller.ZombieBase.HealthPoints.Current);
		Assert.Single(controller.FireZonesTracker.Zones);

		// Forcing the storm straight to Active makes its strong wind clear the fire zone within 20
		// frames.
		controller.BackgroundManager.SandEffect.State = SandEffect.SandStormState.Active;
		PlayerLoop.RunFrames(20);
		Assert.Empty(controller.FireZonesTracker.Zones);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<AoeObject>());
	}

	[Fact]
	public void J5_TheStormComesAfterTheMissionsSandCooldownRisesBlowsWithItsSandWaveAndGoes()
	{
		// Mission 2: sandEffectCooldown "20 40", sand wave 1 "z_naked-3".
		var controller = StartBattle(2);
		// The bus stands through two storms.
		controller.HumanBase.Init(UnitTeam.Left, 100000);
		var storm = controller.BackgroundManager.SandEffect;
		// The one AudioSource whose clip is the sandstorm loop; its isPlaying is checked in each
		// state.
		var sound = UnityEngine.Object.FindObjectOfType<SoundsBattle>().GetComponents<AudioSource>().Single(a => a.clip != null && a.clip.name == "sourceSandstorm");
		var time = Time.time;
		var before = Zombies(controller);
		var seconds = new List<float>();
		// Raising, Active, Disappear, None, then Raising again: the second Raising measures the
		// next cooldown.
		foreach (var state in new[] { SandEffect.SandStormState.Raising, SandEffect.SandStormState.Active, SandEffect.SandStormState.Disappear, SandEffect.SandStormState.None, SandEffect.SandStormState.Raising })
		{
			// Each frame the state is not reached yet, before is refreshed, so when Active arrives
			// it holds the zombies of the frame just before. The Except then gives the units added
			// on that frame: the sand wave's three z_naked. The limit of 30 * 45 frames (45 s)
			// covers the 40 s top of the cooldown.
			Assert.True(PlayerLoop.RunUntil(() => { if (storm.State == state) return true; before = Zombies(controller); return false; }, 30 * 45));
			seconds.Add(Time.time - time);
			time = Time.time;
			if (state == SandEffect.SandStormState.Active)
			{
				Assert.True(storm.IsStrongWind);
				Assert.Equal(new[] { CreatureType.z_naked, CreatureType.z_naked, CreatureType.z_naked }, Zombies(controller).Except(before).Select(z => z.CreatureType));
			}
			// The sound plays in every storm state except None.
			Assert.Equal(state != SandEffect.SandStormState.None, sound.isPlaying);
		}
		// The first wait falls in the cooldown range 20 to 40, with 0.1 s of slack for frame
		// steps.
		Assert.InRange(seconds[0], 20f, 40.1f);
		// The rising, active and disappearing durations, rounded to one decimal, match the class's
		// constants.
		Assert.Equal(new[] { SandEffect.RisingSeconds, SandEffect.ActiveSeconds, SandEffect.DisappearingSeconds }, seconds.Skip(1).Take(3).Select(s => (float)Math.Round(s, 1)));
		Assert.InRange(seconds[4], 20f, 40.1f);

		// A mission without a sand cooldown has no storm.
		controller = StartBattle(1);
		// RunUntil returns false when the frame limit runs out, so the storm never leaves None in
		// 45 s.
		Assert.False(PlayerLoop.RunUntil(() => controller.BackgroundManager.SandEffect.State != SandEffect.SandStormState.None, 30 * 45));
	}

	[Fact]
	public void TheNecromancersZoneBringsOneBlackSkeletonASpawnEventInsideIt()
	{
		var controller = StartBattle();
		var zone = controller.AoeTemplates.Spawn(Aoe.Template.NecromancerZone, new Vector3(300f, 0f, 50f));
		// An event of None brings no skeleton; the Spawn event brings exactly one black skeleton,
		// within 18 of the zone's x of 300.
		zone.RaiseEvent(Aoe.Event.None);
		zone.RaiseEvent(Aoe.Event.Spawn);
		var skeletons = controller.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => u.CreatureType == CreatureType.z_blackSkeleton).ToList();
		Assert.Single(skeletons);
		Assert.InRange(skeletons[0].XYZ.x, 282f, 318f);
	}

	[Fact]
	public void TemplatesLoadOnlyWhenEveryEffectTheyListExists()
	{
		var controller = StartBattle();
		// The None template is not registered, so Spawn fails on the lookup.
		Assert.Throws<KeyNotFoundException>(() => controller.AoeTemplates.Spawn(Aoe.Template.None, Vector3.zero));

		var effects = controller.AoeTemplates.GetComponentInChildren<AoeStorage_Effects>();
		// The private visualEffects list is read by reflection, and dropping its first entry makes
		// Load fail. The error's message names the missing visual effect, beginning "AoeEffect not
		// found: Visual_".
		var field = typeof(AoeStorage_Effects).GetField("visualEffects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		var list = (System.Collections.IList)field.GetValue(effects);
		list.RemoveAt(0);
		var error = Assert.Throws<Exception>(() => controller.AoeTemplates.Load(controller.FireZonesTracker));
		Assert.StartsWith("AoeEffect not found: Visual_", error.Message);
	}

	/// <summary>
	/// As StartBattle without the battle or the Random seed; a folder reloads an earlier save.
	/// </summary>
	static void Boot(string folder = null)
	{
		NewStart.Run(folder);
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
	}

	[Fact]
	public void APaintUnlocksOnceAndRandomUnlocksTakeOnlyReservedUsualPaints()
	{
		Boot();
		var paints = PaintManager.Instance;
		// The first unlock returns the paint, the second returns none because it is already
		// unlocked, and unlocking none itself throws.
		Assert.Equal(PaintManager.Paint.blue, paints.UnlockPaint(PaintManager.Paint.blue, false));
		Assert.Equal(PaintManager.Paint.none, paints.UnlockPaint(PaintManager.Paint.blue, false));
		Assert.True(paints.HaveNewPaint);
		Assert.Throws<InvalidOperationException>(() => paints.UnlockPaint(PaintManager.Paint.none, false));

		// Bundle and christmas paints are never random; the reserve is capped at the usual locked ones.
		var ready = paints.GetRandomPaintsCountReadyToUnlock();
		// Asking to reserve 5 more than are ready reserves only the ready count, leaving none
		// ready.
		Assert.Equal(ready, paints.TryReserveToUnlock(ready + 5));
		Assert.Equal(0, paints.GetRandomPaintsCountReadyToUnlock());
		var random = paints.GetRandomPaintForUnlock(DropManager.RandomSeed.Common, null);
		Assert.True(PaintManager.IsUsualPaint(random));
		// Unlocking with true uses one of the reserved slots, as the CancelReserve assert below
		// relies on.
		Assert.Equal(random, paints.UnlockPaint(random, true));
		// With the locked paints passed as its second argument, no paint can be chosen and the
		// call throws.
		Assert.Throws<InvalidOperationException>(() => paints.GetRandomPaintForUnlock(DropManager.RandomSeed.Common, paints.LockedPaints));

		// The circus bundle brings the circus paint.
		Shop.Instance.BuyShopBundle(Shop.ShopBundleType.Circus, ProductId.SupplyPack, "circus");
		Assert.True(paints.IsPaintUnlocked(PaintManager.Paint.circus));
		// One reserved slot is used: releasing them all is one too many.
		Assert.Throws<InvalidOperationException>(() => paints.CancelReserve(ready));
	}

	[Fact]
	public void ASavedPaintThatIsLockedFallsBackToYellow()
	{
		var folder = NewStart.Run();
		// The saved list has an empty entry between blue and red, and a current paint, black, that
		// is not unlocked. After loading, current falls back to yellow, and the unlocked set is
		// yellow, blue and red, with nothing from the empty entry.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"PaintManager.Unlocked\": \"blue;;red\", \"PaintManager.Current\": \"black\"}");
		Boot(folder);
		Assert.Equal(PaintManager.Paint.yellow, PaintManager.Instance.Current);
		Assert.Equal(new[] { PaintManager.Paint.yellow, PaintManager.Paint.blue, PaintManager.Paint.red }, PaintManager.Instance.UnlockedPaints.OrderBy(p => p));
	}

	[Fact]
	public void TheBussLayersBounceOnRollJumpAndTouchAndRestAfterwards()
	{
		NewStart.Run();
		var holder = new GameObject("Holder").transform;
		Func<string, Transform> layer = name =>
		{
			var t = new GameObject(name).transform;
			t.SetParent(holder, false);
			return t;
		};
		var back = layer("Back");
		var middle = layer("Middle");
		var front = layer("Front");
		var effects = new CarLayersEffects(layer("NoJump"), back, middle, front, holder);
		var moved = new HashSet<string>();
		// != is the stub's approximate comparison, so a layer counts as moved only when more than
		// about 1E-05 from zero.
		Action record = () => { foreach (var t in new[] { back, middle, front, holder }) if (t.localPosition != Vector3.zero) moved.Add(t.name); };

		effects.StartRolling(2);
		for (var i = 0; i < 60; i++) { PlayerLoop.RunFrames(1); record(); }
		Assert.NotEmpty(moved);
		effects.StopRolling();
		moved.Clear();
		effects.Jump();
		for (var i = 0; i < 60; i++) { PlayerLoop.RunFrames(1); record(); }
		Assert.Contains("Holder", moved);
		moved.Clear();
		effects.StartRollingTouch();
		for (var i = 0; i < 60; i++) { PlayerLoop.RunFrames(1); record(); }
		Assert.NotEmpty(moved);
		PlayerLoop.RunFrames(120);
		// 120 frames after the touch roll, the three layers are back at zero; the holder is not
		// checked here.
		Assert.All(new[] { back, middle, front }, t => Assert.Equal(Vector3.zero, t.localPosition));

		effects.Kill();
		effects.SetRollToDown(3);
		// After Kill, SetRollToDown leaves the middle layer where it was, at zero.
		Assert.Equal(Vector3.zero, middle.localPosition);
	}

	[Fact]
	public void J5_LightningStrikesThenItsExplosionGoesOffAndTheCameraShakes()
	{
		var controller = StartBattle();
		var zombies = Zombies(controller);
		var source = zombies[0];
		// The hit points of every zombie before the strike, compared after the explosion.
		var hp = zombies.ToDictionary(z => z, Hp);
		var camera = controller.CameraController.transform;
		var cameraAt = camera.localPosition;

		new FxLightingSpawner().DoLightStikeByUnit(source);
		PlayerLoop.RunFrames(1);
		Assert.Contains(source.BattleUnit.AudioSource.PlayedClips, c => c.name == "soundLighting");
		var names = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name).ToList();
		Assert.Contains(names, n => n.StartsWith("FxLightning"));
		Assert.Contains(names, n => n.StartsWith("FxDustExplosion"));

		var shaken = false;
		for (var i = 0; i < 30; i++)
		{
			PlayerLoop.RunFrames(1);
			// The camera must leave its starting position on at least one of the 30 frames.
			shaken |= camera.localPosition != cameraAt;
		}
		Assert.True(shaken);
		// Within 30 frames the DamageExplosion has gone off and been removed.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DamageExplosion>());
		// The explosion hits the striker's enemies only.
		Assert.All(zombies, z => Assert.Equal(hp[z], Hp(z)));
		PlayerLoop.RunFrames(60);
		// 60 frames later the shake is over and the camera is back where it started.
		Assert.Equal(cameraAt, camera.localPosition);
	}
}
