/*
 * Tests for small view components: sound routing, the discount and bundle timers, the mission
 * complexity label, the money formatter and the FPS counter. Components are added to inactive
 * objects, and their private fields are set by reflection before the object is switched on, so
 * they wake with their data already in place. Each sound clip is named after the field that holds
 * it, so the names a source has played show which field each call used. The timer tests start the
 * game a fixed interval before the bundled Starter discount ends and move time forward one frame
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewsTests
{
	/// <summary>
	/// A day, an hour, a minute and a second before the bundled config's Starter discount ends.
	/// </summary>
	static readonly DateTime BeforeDiscountEnds = new DateTime(2025, 6, 1, 22, 58, 59);

	/// <summary>
	/// What a scene's data does: sets a serialized field before the object wakes.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		// Writes a private instance field by name. A wrong name makes GetField return null, and
		// the call throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static T AddInactive<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		// The object is made inactive before the component is added, so Awake waits until the test
		// has set its fields and activates the object.
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static AudioClip Clip(string name)
	{
		// A one-second, single-channel clip at 44100 Hz.
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	/// <summary>
	/// The sounds as the scenes hold them: the manager and SoundsCommon with its sources on one
	/// object, the map's and the bus upgrade's sound components on theirs. Each clip is named after
	/// its field.
	/// </summary>
	static Dictionary<string, AudioSource> BuildSounds(bool withMap = true)
	{
		NewStart.Run();
		var common = AddInactive<SoundsCommon>("Sounds");
		var sources = new Dictionary<string, AudioSource>();
		// The five audio sources are added to the SoundsCommon object and assigned to its fields
		// under the same names, so tests can look them up by field name.
		foreach (var name in new[] { "sourceLoot", "sourceShowMenu", "sourceGuiAddit", "sourceRewardCounting", "sourceTest" })
		{
			sources[name] = common.gameObject.AddComponent<AudioSource>();
			Set(common, name, sources[name]);
		}
		var components = new List<Component> { common, AddInactive<SoundsBusUpgrade>("BusUpgrade") };
		if (withMap)
		{
			components.Add(AddInactive<SoundsMap>("Map"));
		}
		foreach (var component in components)
		{
			foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				// Every AudioClip field on each sound component gets a clip named after that
				// field.
				if (field.FieldType == typeof(AudioClip))
				{
					field.SetValue(component, Clip(field.Name));
				}
			}
			// Objects are activated only after their fields are filled.
			component.gameObject.SetActive(true);
		}
		return sources;
	}

	static string[] Played(AudioSource source)
	{
		return source.PlayedClips.ConvertAll(c => c.name).ToArray();
	}

	[Fact]
	public void J21_SoundComponentsPlayTheirClipsOnSoundsCommonsSources()
	{
		var sources = BuildSounds();

		// The first two as the pause menu and the assistant pack menu call them.
		SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.MenuShow());
		SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.PlayChestFall());
		SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.GainRankOrUnit());
		SoundManager.Instance.TryPlayOn<SoundsBusUpgrade>(m => m.PlayBusPartMount(false));
		SoundManager.Instance.TryPlayOn<SoundsBusUpgrade>(m => m.PlayBusSpray());
		SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.ButtonTap());

		// Each call plays on a set source. MenuShow plays on the show-menu source; chest fall, bus
		// part and spray play on the GUI source; rank and button tap play on the loot source.
		// PlayBusPartMount(false) plays the unmount clip.
		Assert.Equal(new[] { "soundMenuShow" }, Played(sources["sourceShowMenu"]));
		Assert.Equal(new[] { "soundChestFall", "soundBusPartUnMount", "soundBusSpray" }, Played(sources["sourceGuiAddit"]));
		Assert.Equal(new[] { "soundRankMenuOpen", "soundButtonTap" }, Played(sources["sourceLoot"]));
		Assert.True(sources["sourceGuiAddit"].isPlaying);
	}

	[Fact]
	public void XmasBellsLoopUnderOtherSoundsUntilStopped()
	{
		var sources = BuildSounds();
		var gui = sources["sourceGuiAddit"];

		SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.XmasBells());
		// After five seconds of frames the bells are still playing, and the warning is added to
		// the same source without stopping them.
		PlayerLoop.RunFrames(50, 0.1f);
		SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.PlayWarning());
		PlayerLoop.RunFrames(50, 0.1f);
		Assert.True(gui.isPlaying);
		Assert.Equal(new[] { "soundBells", "soundWarningMessage" }, Played(gui));

		SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.StopXmasBells());
		// Stopping the bells stops the GUI source.
		Assert.False(gui.isPlaying);
	}

	[Fact]
	public void ASoundComponentNotInTheSceneIsSkipped()
	{
		var sources = BuildSounds(withMap: false);
		var called = false;

		// With no SoundsMap in the scene, the action is never called.
		SoundManager.Instance.TryPlayOn<SoundsMap>(m => called = true);

		Assert.False(called);
		Assert.Empty(sources["sourceGuiAddit"].PlayedClips);
	}

	static TextV2 Text(Component owner, string field)
	{
		// A new text object assigned to the owner's private field.
		var text = new GameObject(field).AddComponent<TextV2>();
		Set(owner, field, text);
		return text;
	}

	[Fact]
	public void J21_OfferTimerCountsTheDiscountDownToLastChance()
	{
		NewStart.Run();
		NewStart.StartGame(BeforeDiscountEnds);
		DiscountsManager.Instance.ProcessDiscounts();
		var offer = AddInactive<OfferTimer>("Offer");
		var timer = Text(offer, "timer");
		var discount = Text(offer, "discount");

		offer.gameObject.SetActive(true);
		offer.Refresh();
		// 25:01:01 is 90061 seconds, so the hours count past 24 rather than rolling into days. One
		// second later it shows 25:01:00, and 90060 more seconds bring it to zero, which shows the
		// last-chance text.
		Assert.Equal("25:01:01", timer.text);
		Assert.Equal("-50%", discount.text);
		PlayerLoop.RunFrame(1f);
		Assert.Equal("25:01:00", timer.text);
		PlayerLoop.RunFrame(90060f);
		Assert.Equal("Last chance!", timer.text);

		// A timer enabled with no time left shows the last chance at once.
		var late = AddInactive<OfferTimer>("LateOffer");
		var lateTimer = Text(late, "timer");
		late.gameObject.SetActive(true);
		// This timer is switched on after the discount has ended and shows the last-chance text on
		// its first frame.
		PlayerLoop.RunFrame(1f);
		Assert.Equal("Last chance!", lateTimer.text);
	}

	[Fact]
	public void OfferTimerStaysOffWithoutARunningDiscount()
	{
		NewStart.Run();
		// On this date no discount is running, so the timer leaves its text empty.
		NewStart.StartGame(new DateTime(2025, 6, 3));
		DiscountsManager.Instance.ProcessDiscounts();
		var offer = AddInactive<OfferTimer>("Offer");
		var timer = Text(offer, "timer");

		offer.gameObject.SetActive(true);
		PlayerLoop.RunFrames(3, 1f);

		Assert.Null(DiscountsManager.Instance.CurrentDiscount);
		Assert.Equal("", timer.text);
	}

	static ShopBundleTimer StartBundleTimer(out TextV2 timer, out List<string> ended)
	{
		NewStart.Run();
		NewStart.StartGame(BeforeDiscountEnds);
		DiscountsManager.Instance.ProcessDiscounts();
		var bundleTimer = AddInactive<ShopBundleTimer>("BundleTimer");
		timer = Text(bundleTimer, "timer");
		// Out parameters cannot be used inside a lambda, so the text and the list are copied into
		// locals that the handler captures.
		var text = timer;
		var endings = ended = new List<string>();
		bundleTimer.SetAsBundleEnded += () => endings.Add(text.text);
		bundleTimer.gameObject.SetActive(true);
		return bundleTimer;
	}

	[Fact]
	public void J21_ShopBundleTimerCountsTheBundleDownAndEndsOnce()
	{
		TextV2 timer;
		List<string> ended;
		StartBundleTimer(out timer, out ended);

		Assert.Equal(Shop.ShopBundleType.Starter, Shop.Instance.ActiveShopBundle);
		// 90061 seconds show as 1d 1h. After 90000 seconds, 61 remain and show as 1m 1s. Three
		// more frames of 61 seconds pass the end.
		Assert.Equal("Ends in 1d 1h", timer.text);
		PlayerLoop.RunFrame(90000f);
		Assert.Equal("Ends in 1m 1s", timer.text);
		PlayerLoop.RunFrames(3, 61f);
		Assert.Equal("Last chance!", timer.text);
		// The end event fires once, and by then the text is already the last-chance text.
		Assert.Equal(new[] { "Last chance!" }, ended);
	}

	[Fact]
	public void ShopBundleTimerFreezesAfterThePurchase()
	{
		TextV2 timer;
		List<string> ended;
		var bundleTimer = StartBundleTimer(out timer, out ended);
		// EmptyText drops the "Ends in" prefix.
		bundleTimer.EmptyText = true;
		PlayerLoop.RunFrame(1f);
		Assert.Equal("1d 1h", timer.text);

		// Buying the Starter bundle clears the discount. The timer keeps its last text and never
		// raises the end event, even long after the end time.
		Shop.Instance.BuyShopBundle(Shop.ShopBundleType.Starter, ProductId.SupplyPack, "starter");
		PlayerLoop.RunFrames(3, 90000f);

		Assert.Null(DiscountsManager.Instance.CurrentDiscount);
		Assert.Equal("1d 1h", timer.text);
		Assert.Empty(ended);
	}

	[Fact]
	public void J21_MissionComplexityTextShowsTheMissionsComplexity()
	{
		NewStart.Run();
		NewStart.StartGame();
		var go = new GameObject("Complexity");
		var label = go.AddComponent<TextV2>();
		var outline = go.AddComponent<OutlineV2>();
		var complexity = go.AddComponent<MissionComplexityText>();
		// InitForMission switches the label back on, and mission 3 reads Hard in the color at
		// index 3.
		complexity.SetActive(false);

		complexity.InitForMission(MissionsStorage.Instance.GetMission(3), MissionComplexityText.Format.BattleMenus);

		Assert.True(go.activeSelf);
		Assert.Equal("Hard", label.text);
		Assert.Equal(Colors.MissionComplexitiesColors[3], label.color);
		Assert.Equal(TextAnchor.UpperCenter, label.alignment);
		Assert.Equal(Colors.DarkOutlineText, outline.EffectColor);
	}

	[Fact]
	public void MissionComplexityTextTakesItsLookFromTheFormat()
	{
		NewStart.Run();
		NewStart.StartGame();
		var go = new GameObject("Complexity");
		var label = go.AddComponent<TextV2>();
		var outline = go.AddComponent<OutlineV2>();
		var complexity = go.AddComponent<MissionComplexityText>();
		var mission = MissionsStorage.Instance.GetMission(1);

		// The EnterTheBattle format aligns to the upper left and uses the gray outline.
		complexity.InitForMission(mission, MissionComplexityText.Format.EnterTheBattle);
		Assert.Equal("Easy", label.text);
		Assert.Equal(TextAnchor.UpperLeft, label.alignment);
		Assert.Equal(Colors.GrayOutlineText, outline.EffectColor);

		// Format.None has no look and throws.
		Assert.Throws<Exception>(() => complexity.InitForMission(mission, MissionComplexityText.Format.None));
	}

	[Fact]
	public void J21_FxMoneyFormatterGroupsThousandsWithSpaces()
	{
		Assert.Equal("1 234 567", FxMoneyFormatter.FormatMoney(1234567));
		Assert.Equal("+1 234 567", FxMoneyFormatter.FormatMoney(1234567, true));
	}

	[Fact]
	public void FxMoneyFormatterSignsOnlyPositives()
	{
		// Only positive values get a plus sign, and zero shows as 0.
		Assert.Equal("-1 500", FxMoneyFormatter.FormatMoney(-1500, true));
		Assert.Equal("0", FxMoneyFormatter.FormatMoney(0, true));
	}

	static FPS AddFps(out TextV2 fps, out TextV2 frameTime)
	{
		var counter = AddInactive<FPS>("FPS");
		fps = Text(counter, "textFps");
		// Both texts are set before activation so the counter wakes with them.
		frameTime = Text(counter, "textFrameTime");
		counter.gameObject.SetActive(true);
		return counter;
	}

	[Fact]
	public void J21_FPSIsRemovedInProduction()
	{
		NewStart.Run();
		var development = StandInSettings.DevelopmentBuild;
		// The flag is restored in finally so a failing assert doesn't leave other tests in
		// production mode.
		StandInSettings.DevelopmentBuild = false;
		try
		{
			TextV2 fps, frameTime;
			var counter = AddFps(out fps, out frameTime);
			PlayerLoop.RunFrame(0.1f);
			// Unity's == reports a destroyed component as null, so this checks that the counter
			// removed itself outside a development build.
			Assert.True(counter == null);
		}
		finally
		{
			StandInSettings.DevelopmentBuild = development;
		}
	}

	[Fact]
	public void FPSShowsTheLastTenFramesOnceItHasThem()
	{
		NewStart.Run();
		TextV2 fps, frameTime;
		AddFps(out fps, out frameTime);

		// The first ten frames leave the text blank. After nine more frames of 0.02 s and one of
		// 0.0335 s, the last ten take 0.2135 s, or 46.8 frames a second, shown as 46. The last
		// frame's 33.5 ms shows as 33.
		PlayerLoop.RunFrames(10, 0.02f);
		Assert.Equal("", fps.text);
		PlayerLoop.RunFrames(9, 0.02f);
		PlayerLoop.RunFrame(0.0335f);
		Assert.Equal("46", fps.text);
		Assert.Equal("33", frameTime.text);
	}
}
