/*
 * Tests for the van parked in a campaign battle, each run in a fresh battle scene that StartBattle
 * builds. StartBattle fixes Unity's random seed and writes the van's name, position, extra wave
 * and extra reward into mission 1 before the scene loads, so the Van found after the first frame
 * uses them. Private fields such as the button, the animator and the touch count are read by
 * reflection. Kick waits out the previous clip before pressing the button. Zombies and loot are
 * counted in a band of 25 units around the van's x of 300.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The van parked in a mission's battle: two kicks open it, its extra zombies come and its loot is
/// shown. Then the rules: kicks during a clip, a van opened before, the shaking, a van without a
/// wave.
/// </summary>
public class VanTests
{
	static Van StartBattle(string extraWave, bool openedBefore = false)
	{
		NewStart.Run();
		NewStart.StartGame();
		// The save must finish loading before mission data is changed, or the load could replace
		// it.
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		// A fixed seed makes the timing of the van's shakes repeatable.
		UnityEngine.Random.InitState(7);
		var mission = MissionsStorage.Instance.GetMission(1);
		mission.ExtraCarInfo.Name = "Van";
		mission.ExtraCarInfo.Position = new Vector3(300f, 0f, 60f);
		mission.ExtraCarInfo.ExtraWave = extraWave;
		mission.ExtraCarInfo.ExtraReward = "item medkit 1,part WindowBars 1";
		if (openedBefore)
		{
			// Marks the van as already opened for mission 1, so the battle starts with it open.
			MissionsStorage.Instance.SetExtraCarOpen(1, "Van");
		}
		Host.BattleScene.Register();
		GameController.Settings = new GameController.BattleSettings { Mission = mission, Mode = GameController.Mode.Campaign };
		SceneManager.LoadScene(Host.BattleScene.Name);
		// One frame lets the scene build and the van wake.
		PlayerLoop.RunFrames(1);
		return UnityEngine.Object.FindObjectOfType<Van>();
	}

	static T Field<T>(object target, string name)
	{
		// Reads a private instance field by name. A misspelled name makes GetField return null,
		// and the call then throws.
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static int ZombiesNearVan()
	{
		// Counts living units on the right-hand team within 25 units of x 300.
		return GameController.Instance.UnitRegister.Units.OfType<CommonUnitBehaviour>()
			.Count(u => u.Team == UnitTeam.Right && !u.IsDead && Math.Abs(u.XYZ.x - 300f) <= 25f);
	}

	/// <summary>
	/// A kick counts once the clip before it has played (a second).
	/// </summary>
	static void Kick(Van van)
	{
		// 31 frames is about one second at 30 frames per second.
		PlayerLoop.RunFrames(31);
		Field<Button>(van, "vanButton").onClick.Invoke();
	}

	[Fact]
	public void J5_TwoKicksOpenTheVanFlagTheRewardAndLetItsZombiesAndLootOut()
	{
		// The extra wave names two zombies, and the extra reward has two entries, so two of each
		// are expected.
		var van = StartBattle("z_naked z_nakedRun");
		Assert.True(van.gameObject.activeInHierarchy);
		Assert.Equal(300f, van.transform.position.x);
		var medkits = ItemStorage.Instance.AvailableInventory.Count(i => i.Item.Id == "medkit");

		Kick(van);
		Kick(van);
		// Two kicks flag the extra car reward and set the animator's isReadyToOpen.
		Assert.True(ExtraCarsManager.Instance.NeedExtraCarReward);
		var animator = Field<Animator>(van, "animator");
		Assert.True(animator.GetBool("isReadyToOpen"));

		// The controller's transition to the open clip, which the stand-in animator doesn't make.
		animator.Play("Open", 0, 0f);
		// Nothing has come out until the Open clip plays. Forty frames later the wave's two
		// zombies and two loot effects are near the van.
		Assert.Equal(0, ZombiesNearVan());
		PlayerLoop.RunFrames(40);
		Assert.Equal(2, ZombiesNearVan());
		var loot = UnityEngine.Object.FindObjectsOfType<FxLootItem>();
		Assert.Equal(2, loot.Length);
		Assert.All(loot, l => Assert.True(Math.Abs(l.transform.position.x - 300f) <= 25f));
		// Only shown: VictoryMenu gives the reward.
		Assert.Equal(medkits, ItemStorage.Instance.AvailableInventory.Count(i => i.Item.Id == "medkit"));
	}

	[Fact]
	public void J6_TheVansCarPartIsGivenWithTheMissionsRewardAndLoadedBack()
	{
		var folder = NewStart.Run();
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		Assert.Equal(0, CarPartsManager.Instance.OwnedPartsCount);
		var mission = MissionsStorage.Instance.GetMission(2);
		(mission.GetReward(true) + QuestReward.Parse(mission.ExtraCarInfo.ExtraReward)).Give(false);
		Assert.Equal(1, CarPartsManager.Instance.OwnedPartsCount);
		SaveGame.SaveGameService.Instance.SaveUserData("test");
		NewStart.Run(folder);
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		Assert.Equal(1, CarPartsManager.Instance.OwnedPartsCount);
	}

	[Fact]
	public void AKickDuringAClipDoesNotCountAndTheThirdIsNotHeard()
	{
		var van = StartBattle("z_naked");
		var animator = Field<Animator>(van, "animator");
		var button = Field<Button>(van, "vanButton");
		Kick(van);
		// A press right after a kick, while its clip is still playing, is not counted.
		button.onClick.Invoke();
		Assert.False(animator.GetBool("isReadyToOpen"));
		Kick(van);
		Assert.True(animator.GetBool("isReadyToOpen"));
		Assert.Equal(2, Field<int>(van, "touches"));
		// After the second counted kick, further presses are not counted.
		Kick(van);
		Assert.Equal(2, Field<int>(van, "touches"));
	}

	[Fact]
	public void AVanOpenedBeforeStandsOpenAndIgnoresKicks()
	{
		var van = StartBattle("z_naked", openedBefore: true);
		// An opened van starts with its animator off and the open-doors sprite already set.
		Assert.False(Field<Animator>(van, "animator").enabled);
		Assert.Same(Field<Sprite>(van, "openedDoorsSprite"), Field<SpriteRenderer>(van, "carcassRend").sprite);
		Kick(van);
		Kick(van);
		Assert.Equal(0, Field<int>(van, "touches"));
	}

	[Fact]
	public void AClosedVanShakesAfterAPauseOfTenTo180Seconds()
	{
		var van = StartBattle("z_naked");
		var animator = Field<Animator>(van, "animator");
		// The bus holds out: a lost battle leaves for the map.
		var bus = GameController.Instance.HumanBase.HealthPoints;
		bus.Max = 1000000;
		bus.Restore(bus.Max);
		// Nine seconds pass with no shake. The shake must then start within the next 171 seconds,
		// so the wait falls between ten and 180 seconds.
		PlayerLoop.RunFrames(9 * 30);
		Assert.False(animator.GetCurrentAnimatorStateInfo(0).IsName("Touch_Cycle"));
		Assert.True(PlayerLoop.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("Touch_Cycle"), 171 * 30));
	}

	[Fact]
	public void AVanWithoutAWaveOnlyShowsItsLoot()
	{
		// An empty wave still shows the reward's two loot items but brings no zombies.
		var van = StartBattle("");
		Kick(van);
		Kick(van);
		Field<Animator>(van, "animator").Play("Open", 0, 0f);
		PlayerLoop.RunFrames(40);
		Assert.Equal(0, ZombiesNearVan());
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<FxLootItem>().Length);
	}
}
