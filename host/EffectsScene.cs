// The battle scene's area effects and background, the engine's part only: the effects storage
// prefab with a visual prefab for every Visual_* effect the templates list, and the background
// with its sand storm, the battle's sounds and the common ones, the lightning's prefabs, a part on the bus and its bang. BattleScene calls Add while it builds the scene.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using static Host.SceneBuilding;

namespace Host
{
	public static class EffectsScene
	{
		public static void Add(GameController controller, GameObject controllerObject, GameObject prefabs)
		{
			var storage = new GameObject("AoeStorage_Effects");
			storage.transform.SetParent(prefabs.transform, false);
			var effects = storage.AddComponent<AoeStorage_Effects>();
			var entryType = typeof(AoeStorage_Effects).GetNestedType("VisualEffect", BindingFlags.NonPublic);
			var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(entryType));
			foreach (Aoe.Effect effect in Enum.GetValues(typeof(Aoe.Effect)))
			{
				if (!effect.ToString().StartsWith("Visual_"))
				{
					continue;
				}
				var prefab = new GameObject(effect.ToString());
				prefab.transform.SetParent(prefabs.transform, false);
				var entry = Activator.CreateInstance(entryType, true);
				Set(entry, "type", effect);
				Set(entry, "prefab", prefab);
				list.Add(entry);
			}
			Set(effects, "visualEffects", list);
			Set(controller.AoeTemplates, "effectsPrfab", effects);

			var background = new GameObject("Background");
			background.transform.SetParent(controllerObject.transform, false);
			var backgroundManager = background.AddComponent<BackgroundManager>();
			Set(backgroundManager, "sandEffect", background.AddComponent<SandEffect>());
			Set(controller, "backgroundManager", backgroundManager);

			// The battle's sounds and the common ones the map has too (SoundsCommon: menus, loot), each
			// clip a blank placeholder named after its field, each list two.
			var soundsObject = new GameObject("SoundsBattle");
			soundsObject.transform.SetParent(controllerObject.transform, false);
			var commonObject = new GameObject("Sounds");
			commonObject.transform.SetParent(controllerObject.transform, false);
			foreach (var sounds in new Component[] { soundsObject.AddComponent<SoundsBattle>(), commonObject.AddComponent<SoundsCommon>() })
			foreach (var field in sounds.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (field.FieldType == typeof(AudioClip))
					field.SetValue(sounds, Clip(field.Name));
				else if (field.FieldType == typeof(AudioSource))
					field.SetValue(sounds, sounds.gameObject.AddComponent<AudioSource>());
				else if (field.FieldType == typeof(System.Collections.Generic.List<AudioClip>))
					field.SetValue(sounds, new System.Collections.Generic.List<AudioClip> { Clip(field.Name + "1"), Clip(field.Name + "2") });
				else if (field.FieldType == typeof(System.Collections.Generic.List<AudioSource>))
					field.SetValue(sounds, new System.Collections.Generic.List<AudioSource> { soundsObject.AddComponent<AudioSource>(), soundsObject.AddComponent<AudioSource>() });
				else if (field.FieldType == typeof(SoundList))
				{
					var soundList = new SoundList();
					Set(soundList, "clips", new System.Collections.Generic.List<AudioClip> { Clip(field.Name + "1"), Clip(field.Name + "2") });
					Set(soundList, "sources", new System.Collections.Generic.List<AudioSource> { soundsObject.AddComponent<AudioSource>() });
					field.SetValue(sounds, soundList);
				}
			}
			// The sand storm's source holds its looped clip.
			var sandstorm = typeof(SoundsBattle).GetField("sourceSandstorm", BindingFlags.Instance | BindingFlags.NonPublic);
			((AudioSource)sandstorm.GetValue(soundsObject.GetComponent<SoundsBattle>())).clip = Clip("sourceSandstorm");

			// The lightning's prefabs: its flash, the dust and the damage explosion.
			Set(controller.BattleEffects, "fxLightning", Prefab("FxLightning", prefabs));
			Set(controller.BattleEffects, "fxDustExplosion", Prefab("FxDustExplosion", prefabs));
			var explosions = new GameObject("Explosions");
			explosions.transform.SetParent(controllerObject.transform, false);
			var explosionsComponent = explosions.AddComponent<Explosions>();
			Set(explosionsComponent, "damageExplosion", Prefab("DamageExplosion", prefabs).AddComponent<DamageExplosion>());
			Set(controller, "explosions", explosionsComponent);

			// A part on the bus's window and the bang it dies with.
			var bang = new GameObject("BangExplosion");
			bang.transform.SetParent(prefabs.transform, false);
			Set(controller.BattleEffects, "bangExplosion", bang);
			var presenter = controller.GetComponentInChildren<BusPresenter>(true);
			var window = new GameObject("WindowBars");
			window.transform.SetParent(presenter.transform, false);
			window.transform.localPosition = new Vector3(-101.5f, -13f, 0f);
			Set(window.AddComponent<CarPartSimple>(), "id", CarPartId.WindowBars);
		}

		static GameObject Prefab(string name, GameObject prefabs)
		{
			var go = new GameObject(name);
			go.transform.SetParent(prefabs.transform, false);
			return go;
		}

		static AudioClip Clip(string name)
		{
			return AudioClip.Create(name, 44100, 1, 44100, false);
		}
	}
}
