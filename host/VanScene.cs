// The battle scene's van, the engine's part only: the parked van (its animator, whose "Open" clip
// ends with the event that lets the extras out, its button and sprite, its own spawner for the
// extra zombies), the loot item prefab, and the lights behind loot. GameController places and
// shows the van when the mission has one.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilding;

namespace Host
{
	public static class VanScene
	{
		public static void Add(GameController controller, GameObject controllerObject, GameObject prefabs, BattleEffects battleEffects, BattleUnit unitPrefab)
		{
			var vanObject = Child("Van", controllerObject);
			vanObject.SetActive(false);
			var van = vanObject.AddComponent<Van>();
			Set(van, "animator", vanObject.AddComponent<Animator>());
			var handler = vanObject.AddComponent<AnimationEventHandler>();
			Set(handler, "eventState", "Open");
			Set(van, "handler", handler);
			Set(van, "carcassRend", vanObject.AddComponent<SpriteRenderer>());
			Set(van, "openedDoorsSprite", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
			Set(van, "vanButton", vanObject.AddComponent<Button>());
			var spawner = Child("ExtraZombiesSpawner", vanObject).AddComponent<ZombieSpawner>();
			Set(spawner, "battleUnitPrefab", unitPrefab);
			Set(van, "extraZombiesSpawner", spawner);
			Set(controller, "van", van);

			var loot = Child("FxLootItem", prefabs);
			var lootItem = loot.AddComponent<FxLootItem>();
			Set(lootItem, "button", loot.AddComponent<Button>());
			Set(lootItem, "icon", loot.AddComponent<SpriteRenderer>());
			Set(lootItem, "animator", loot.AddComponent<Animator>());
			Set(lootItem, "animationHandler", loot.AddComponent<AnimationEventHandler>());
			Set(lootItem, "lighting", Child("Light", loot).AddComponent<SpriteRenderer>());
			Set(battleEffects, "fxLootItem", lootItem);

			if (Game.Instance.LightsStorage == null)
			{
				var lights = ScriptableObject.CreateInstance<LightsStorage>();
				Set(lights, "lights", new List<Sprite> { null });
				Set(Game.Instance, "lightsStorage", lights);
			}
		}
	}
}
