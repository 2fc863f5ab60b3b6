/*
 * Builds an FxHealthBar by hand inside a loaded battle scene and drives it with a HealthPoints of
 * 100. At full health the health group's alpha stays 0. After losing 50 the alpha is 1 and the
 * first part is 9 wide. After losing the other 50 the bar's object is inactive.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A unit's health bar follows its HealthPoints: it shows when hurt, its width is the health left,
/// and it goes when the health is gone.
/// </summary>
public class HealthBarTests
{
	/// <summary>
	/// Writes a private instance field by reflection. It looks only on the exact runtime type.
	/// </summary>
	static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Makes a named child holding a CanvasGroup with a RawImage child under it, the pair the bar's
	/// fields are set to.
	/// </summary>
	static (CanvasGroup, RawImage) Group(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		var image = new GameObject(name + "Bar");
		image.transform.SetParent(go.transform, false);
		return (go.AddComponent<CanvasGroup>(), image.AddComponent<RawImage>());
	}

	[Fact]
	public void J5_TheHealthBarShowsTheHealthLeftAndGoesWithIt()
	{
		NewStart.Run();
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		Host.BattleScene.Register();
		GameController.Settings = new GameController.BattleSettings { Mission = MissionsStorage.Instance.GetMission(1), Mode = GameController.Mode.Campaign };
		// A battle scene with mission 1 in campaign mode is loaded before the bar is built.
		SceneManager.LoadScene(Host.BattleScene.Name);
		PlayerLoop.RunFrames(1);

		var go = new GameObject("FxHealthBar");
		go.AddComponent<RectTransform>();
		var bar = go.AddComponent<FxHealthBar>();
		var (health, healthBar) = Group("Health", go);
		var (shield, shieldBar) = Group("Shield", go);
		Set(bar, "health", health);
		Set(bar, "healthBar", healthBar);
		Set(bar, "shield", shield);
		Set(bar, "shieldBar", shieldBar);
		var hp = new HealthPoints(100, 0);
		bar.Init(hp);
		// Fifteen frames run after each change before the alpha is read.
		PlayerLoop.RunFrames(15);
		Assert.Equal(0f, health.alpha);

		hp.Subtract(50);
		PlayerLoop.RunFrames(15);
		Assert.Equal(1f, health.alpha);
		// HP_Part_0 is a child found under the health group once half the health is gone. Its
		// width is 9.
		var part = (RectTransform)health.transform.Find("HP_Part_0");
		Assert.Equal(9f, part.sizeDelta.x);

		hp.Subtract(50);
		Assert.False(go.activeSelf);
	}
}
