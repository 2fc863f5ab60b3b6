// The battle scene's van, the engine's part only: the parked van (its animator, whose "Open" clip
// ends with the event that lets the extras out, its button and sprite, its own spawner for the
// extra zombies), the loot item prefab, and the lights behind loot. GameController places and
// shows the van when the mission has one.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class VanScene
	{
		public static void Add(GameController controller, GameObject controllerObject, GameObject prefabs, BattleEffects battleEffects, BattleUnit unitPrefab)
		{
			var vanObject = BattleScene.Child("Van", controllerObject);
			vanObject.SetActive(false);
			var van = vanObject.AddComponent<Van>();
			BattleScene.Set(van, "animator", vanObject.AddComponent<Animator>());
			var handler = vanObject.AddComponent<AnimationEventHandler>();
			BattleScene.Set(handler, "eventState", "Open");
			BattleScene.Set(van, "handler", handler);
			BattleScene.Set(van, "carcassRend", vanObject.AddComponent<SpriteRenderer>());
			BattleScene.Set(van, "openedDoorsSprite", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
			BattleScene.Set(van, "vanButton", vanObject.AddComponent<Button>());
			var spawner = BattleScene.Child("ExtraZombiesSpawner", vanObject).AddComponent<ZombieSpawner>();
			BattleScene.Set(spawner, "battleUnitPrefab", unitPrefab);
			BattleScene.Set(van, "extraZombiesSpawner", spawner);
			BattleScene.Set(controller, "van", van);

			var loot = BattleScene.Child("FxLootItem", prefabs);
			var lootItem = loot.AddComponent<FxLootItem>();
			BattleScene.Set(lootItem, "button", loot.AddComponent<Button>());
			BattleScene.Set(lootItem, "icon", loot.AddComponent<SpriteRenderer>());
			BattleScene.Set(lootItem, "animator", loot.AddComponent<Animator>());
			BattleScene.Set(lootItem, "animationHandler", loot.AddComponent<AnimationEventHandler>());
			BattleScene.Set(lootItem, "lighting", BattleScene.Child("Light", loot).AddComponent<SpriteRenderer>());
			BattleScene.Set(battleEffects, "fxLootItem", lootItem);

			if (Game.Instance.LightsStorage == null)
			{
				var lights = ScriptableObject.CreateInstance<LightsStorage>();
				BattleScene.Set(lights, "lights", new List<Sprite> { null });
				BattleScene.Set(Game.Instance, "lightsStorage", lights);
			}
		}
	}
}
