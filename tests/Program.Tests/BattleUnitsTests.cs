/*
 * Exercises the battle's units in running fights and checks the rules beneath them on their own.
 * The fight tests first call Battle, which boots the game through NewStart, waits for the save,
 * seeds Unity's random generator and leaves a disabled GameController holding the unit register.
 * Spawn then builds each unit by writing BattleUnit's private fields through Set, adding the
 * behaviour CreatureTemplate maps the type to, and calling SpawnerInitialization. Hits records
 * each health drop while PlayerLoop runs frames until a condition holds or the frame limit passes.
 * The last four tests need no fight: resist arithmetic, costs, config templates and the behaviour
 * map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's units: two teams placed in a scene as the battle scene builder and the spawners place
/// them take targets, fight in melee and at range, deal damage through resistances, and die; then the
/// rules those rest on.
/// </summary>
public class BattleUnitsTests
{
	/// <summary>
	/// Idle, move, melee, fire, reload and death clip hashes; Spawn gives every BattleUnit these as
	/// its clips list.
	/// </summary>
	static readonly int[] Clips = { ClipData.HashIdle, ClipData.HashMove, ClipData.HashMelee, ClipData.HashFire, ClipData.HashReload, ClipData.HashDeath };

	/// <summary>
	/// Walks up from the runtime type until a class declares the field, because GetField with
	/// NonPublic does not return private fields declared on a base class; a name no class declares
	/// makes type null and the next GetField throws.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		var type = target.GetType();
		while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) type = type.BaseType;
		type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// SetParent with false keeps the new object's local transform, so it sits at the parent's
	/// origin.
	/// </summary>
	static GameObject Child(Transform parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// Boots the game (config and save) and builds the battle scene's controller.
	/// </summary>
	static void Battle()
	{
		NewStart.Run();
		NewStart.StartGame();
		// The result is asserted so a save that never loads fails here, not later inside a fight.
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		// A fixed seed makes every UnityEngine.Random draw during the fight repeat from run to
		// run.
		UnityEngine.Random.InitState(7);
		GameController.Settings = new GameController.BattleSettings { Mode = GameController.Mode.Campaign };
		// The controller holds the battle's register; no mission is fought.
		new GameObject("GameController", typeof(GameController)).GetComponent<GameController>().enabled = false;
	}

	/// <summary>
	/// A unit as the spawners make one: the battle unit prefab (animator with the unit's clips,
	/// sprite, sound source, fear sign), then the behaviour CreatureTemplate maps its type to.
	/// </summary>
	static CommonUnitBehaviour Spawn(CreatureTemplate.CreatureType type, UnitTeam team, float x, float z)
	{
		var go = new GameObject(type.ToString());
		// Units stand on the y = 0 plane; the tests put left units near x 0 and right units at x
		// 150 or more.
		go.transform.position = new Vector3(x, 0f, z);
		var battleUnit = go.AddComponent<BattleUnit>();
		var sprite = Child(go.transform, "Sprite");
		Set(battleUnit, "spriteContainer", sprite);
		Set(battleUnit, "animator", Child(sprite.transform, "Animator", typeof(Animator)).GetComponent<Animator>());
		Set(battleUnit, "audioSource", go.AddComponent<AudioSource>());
		Set(battleUnit, "fearAnimationPlace", Child(sprite.transform, "Fear", typeof(FearAndRageAnimation)).GetComponent<FearAndRageAnimation>());
		// ToList gives each unit its own list built from the shared array.
		Set(battleUnit, "clips", Clips.ToList());

		Type behaviour;
		// The test stops here for a type with no behaviour, such as one the config has no template
		// for.
		Assert.True(CreatureTemplate.TryGetBehaviourType(out behaviour, type));
		var unit = (CommonUnitBehaviour)go.AddComponent(behaviour);
		// Left units, which sit at smaller x, face +x and right units face -x, so each side starts
		// out looking at the other.
		unit.SpawnerInitialization(new Spawner.SpawnInfo { Team = team, BattleUnit = battleUnit, RealType = type, VisualType = type, SpawnLookDirectionX = team == UnitTeam.Left ? 1 : -1 });
		return unit;
	}

	/// <summary>
	/// The closure keeps last, so the list goes on filling during later frames: Total going 30, 23,
	/// 16 records 7 then 7, and a heal is recorded as a negative entry.
	/// </summary>
	static List<int> Hits(CommonUnitBehaviour unit)
	{
		var hits = new List<int>();
		var hp = unit.Creature.HealthPoints;
		int last = hp.Total;
		hp.Changed += () => { hits.Add(last - hp.Total); last = hp.Total; };
		return hits;
	}

	[Fact]
	public void MeleeAndRangedHumansKillTheZombies()
	{
		Battle();
		var policeman = (HumanRangeBehaviour)Spawn(CreatureTemplate.CreatureType.h_policeman, UnitTeam.Left, 0f, 40f);
		var farmer = Spawn(CreatureTemplate.CreatureType.h_farmer, UnitTeam.Left, 60f, 50f);
		// Three zombies at x 200, 230 and 260, with z 40, 45 and 50.
		var zombies = Enumerable.Range(0, 3).Select(i => Spawn(CreatureTemplate.CreatureType.z_naked, UnitTeam.Right, 200f + i * 30, 40f + i * 5)).ToArray();
		var hits = zombies.Select(Hits).ToArray();
		var died = new List<CommonUnitBehaviour>();
		foreach (var zombie in zombies) zombie.Died += died.Add;

		Assert.True(PlayerLoop.RunUntil(() => zombies.All(z => z.IsDead), 6000));
		// Extra frames let the dead zombies' objects be destroyed before the null checks below.
		PlayerLoop.RunFrames(60);

		// Equal compares the sequences in order, so the zombies must also die in spawn order,
		// nearest first.
		Assert.Equal(zombies, died);
		// Unity's overloaded == treats a destroyed object as null.
		Assert.All(zombies, z => Assert.True(z == null));
		// Each zombie's last hit takes only what health it had left.
		var all = hits.SelectMany(h => h.Where(x => x > 0).Reverse().Skip(1)).ToList();
		// The pistol's 10 loses the zombie's 30% range resist: 7 (14 on a crit); the farmer's 8
		// melee passes whole (16 on a crit).
		Assert.Contains(7, all);
		Assert.Contains(8, all);
		// Any drop other than these four whole hits fails the test.
		Assert.All(all, h => Assert.Contains(h, new[] { 7, 14, 8, 16 }));
		// More shots than the pistol's clip: the policeman reloaded.
		Assert.True(all.Count(h => h == 7 || h == 14) > policeman.Creature.Weapon.Cage.Size);
		// At least one human must still be alive at the end.
		Assert.False(farmer.IsDead && policeman.IsDead);
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void ZombiesReachAndKillAHuman()
	{
		Battle();
		var farmer = Spawn(CreatureTemplate.CreatureType.h_farmer, UnitTeam.Left, 0f, 40f);
		// Four zombies in a line at x 150 to 180, at the farmer's z of 40.
		var zombies = Enumerable.Range(0, 4).Select(i => Spawn(CreatureTemplate.CreatureType.z_naked, UnitTeam.Right, 150f + i * 10, 40f)).ToArray();
		var hits = Hits(farmer);

		Assert.True(PlayerLoop.RunUntil(() => farmer.IsDead, 6000));

		// Every positive drop is 6 or double that.
		Assert.All(hits.Where(h => h > 0), h => Assert.Contains(h, new[] { 6, 12 }));
		// Health ends at 0; it does not go negative.
		Assert.Equal(0, farmer.Creature.HealthPoints.Current);
		// A dead unit is taken out of the controller's register.
		Assert.DoesNotContain((ICommonBehaviour)farmer, GameController.Instance.UnitRegister.Units);
		// Attacking a unit that is already dead returns false.
		Assert.False(farmer.Attacked(zombies[0], 10, DamageType.Melee, -1, new AttackOptions()));
		Assert.Empty(PlayerLoop.LoggedExceptions);
	}

	[Fact]
	public void ShieldTakesAWholeHitUnlessDamagePastShield()
	{
		Battle();
		var shielders = new[] { Spawn(CreatureTemplate.CreatureType.z_shielder, UnitTeam.Right, 0f, 40f), Spawn(CreatureTemplate.CreatureType.z_shielder, UnitTeam.Right, 0f, 60f) };
		Assert.All(shielders, s => Assert.Equal(30, s.Creature.HealthPoints.ShieldCurrent));

		// The 30 shield takes all of the 12, leaving 18, and the call returns false while the
		// shield holds.
		Assert.False(AttackManager.DoAttack(null, shielders[0], 12, DamageType.Melee, 1));
		Assert.Equal(18, shielders[0].Creature.HealthPoints.ShieldCurrent);
		// The shield stops all of a hit bigger than itself; a shield unit falls with its shield.
		Assert.True(AttackManager.DoAttack(null, shielders[0], 40, DamageType.Melee, 1));
		// The 40 never reaches health, which stays at 50.
		Assert.Equal(50, shielders[0].Creature.HealthPoints.Current);

		// With DamagePastShield the 30 shield absorbs 30 of the 40 and the other 10 takes health
		// from 50 to 40.
		Assert.True(AttackManager.DoAttack(null, shielders[1], 40, DamageType.Melee, 1, new AttackOptions().Set(AttackOption.DamagePastShield, true)));
		Assert.Equal(0, shielders[1].Creature.HealthPoints.ShieldCurrent);
		Assert.Equal(40, shielders[1].Creature.HealthPoints.Current);

		// A critical hit doubles what the resist left: 10 of the pistol's range hits the zombie's
		// 30% resist, 7, doubled.
		var zombie = Spawn(CreatureTemplate.CreatureType.z_naked, UnitTeam.Right, 0f, 80f);
		AttackManager.DoAttack(null, zombie, 10, DamageType.Range, 1, new AttackOptions().Set(AttackOption.Critical, true));
		// 10 × 0.7 = 7, doubled to 14, leaves the zombie at 26.
		Assert.Equal(26, zombie.Creature.HealthPoints.Current);
	}

	[Fact]
	public void ResistsLowerDamageAndAntiResistsLowerResists()
	{
		Assert.Equal(7, DamageResist.ApplyResistToDamage(DamageType.Range, 10, 0.3f, 0f));
		// 0.5 resist lowered by 0.4 anti-resist is 0.3.
		Assert.Equal(7, DamageResist.ApplyResistToDamage(DamageType.Range, 10, 0.5f, 0.4f));
		// 1 × 0.9 = 0.9 comes out 0, so results are rounded down and a small hit can be resisted
		// entirely.
		Assert.Equal(0, DamageResist.ApplyResistToDamage(DamageType.Range, 1, 0.1f, 0f));
		Assert.Equal(10, DamageResist.ApplyResistToDamage(DamageType.Range, 10, 0f, 0f));
		Assert.Equal(0, DamageResist.ApplyResistToDamage(DamageType.Fire, 10, 1f, 0f));
		// A resist above 1 or an anti-resist below 0 throws rather than being clamped.
		Assert.Throws<ArgumentOutOfRangeException>(() => DamageResist.ApplyResistToDamage(DamageType.Melee, 10, 1.5f, 0f));
		Assert.Throws<ArgumentOutOfRangeException>(() => DamageResist.ApplyResistToDamage(DamageType.Melee, 10, 0.5f, -0.1f));
	}

	[Fact]
	public void UnitCostIsWaterOrRage()
	{
		// A cost must be in water or in rage; neither and both throw.
		Assert.Throws<InvalidOperationException>(() => new CreatureTemplate.CostInfo(0, 0));
		Assert.Throws<InvalidOperationException>(() => new CreatureTemplate.CostInfo(5, 5));
		var rage = new CreatureTemplate.CostInfo(0, 10);
		Assert.Equal(WaterManager.Resource.Rage, rage.Resource);
		Assert.Equal(10, rage.Amount);
		// A cost built from Resource.None comes out as Rage with amount 0.
		var other = new CreatureTemplate.CostInfo(WaterManager.Resource.None, 10);
		Assert.Equal(0, other.Amount);
		Assert.Equal(WaterManager.Resource.Rage, other.Resource);
	}

	[Fact]
	public void UnitTemplatesComeFromTheConfig()
	{
		// Only the config is needed here, so the save load is not waited for.
		NewStart.Run();
		NewStart.StartGame();
		var policeman = UnitsManager.Instance.GetCreature(CreatureTemplate.CreatureType.h_policeman);
		Assert.Equal(20, policeman.Cost.Water);
		Assert.Equal(Weapon.WeaponType.Pistol, policeman.Weapon.Type);
		Assert.Equal(DamageType.Range, policeman.Weapon.Damage.Type);
		Assert.Equal(4, policeman.Weapon.Cage.Size);
		Assert.Equal(0.1f, policeman.DamageResist.GetResist(DamageType.Melee));
		Assert.Equal(WaterManager.Resource.Rage, UnitsManager.Instance.GetUnitCost(CreatureTemplate.CreatureType.h_bill).Resource);
		// Zombie templates carry no cost object at all.
		Assert.Null(UnitsManager.Instance.GetCreature(CreatureTemplate.CreatureType.z_naked).Cost);
		Assert.Equal(CreatureTemplate.CreatureGender.Female, UnitsManager.GetGender(CreatureTemplate.CreatureType.h_charlotte));
		Assert.True(UnitsManager.Instance.GetCreature(CreatureTemplate.CreatureType.h_farmer).IsMeleeUnit);
	}

	[Fact]
	public void CreatureTypesMapToCommonBehaviours()
	{
		NewStart.Run();
		NewStart.StartGame();
		var expected = new Dictionary<CreatureTemplate.CreatureType, Type>
		{
			{ CreatureTemplate.CreatureType.h_farmer, typeof(HumanBehaviour) },
			{ CreatureTemplate.CreatureType.h_policeman, typeof(HumanRangeBehaviour) },
			{ CreatureTemplate.CreatureType.h_charlotte, typeof(Charlotte) },
			{ CreatureTemplate.CreatureType.h_judi, typeof(DodgeableBehaviour) },
			{ CreatureTemplate.CreatureType.b_naked, typeof(HumanBehaviour) },
			{ CreatureTemplate.CreatureType.z_nakedRun, typeof(ZombieBehaviour) },
			{ CreatureTemplate.CreatureType.z_naked, typeof(PukeBehaviour) },
			{ CreatureTemplate.CreatureType.z_witch, typeof(WitchBehaviour) },
		};
		foreach (var pair in expected)
		{
			Type type;
			Assert.True(CreatureTemplate.TryGetBehaviourType(out type, pair.Key));
			Assert.Equal(pair.Value, type);
		}
		// A human the config has no template of, and an item, have no behaviour.
		Type none;
		Assert.False(CreatureTemplate.TryGetBehaviourType(out none, CreatureTemplate.CreatureType.h_sheriff));
		Assert.False(CreatureTemplate.TryGetBehaviourType(out none, CreatureTemplate.CreatureType.item_barrel));
		// Every id that maps to a behaviour must map to a CommonBehaviour type; the message names
		// the id and the type it got.
		foreach (var id in CreatureTemplate.AllUnitIds)
		{
			if (CreatureTemplate.TryGetBehaviourType(out none, id))
			{
				Assert.True(typeof(CommonBehaviour).IsAssignableFrom(none), id + " " + none);
			}
		}
	}
}
