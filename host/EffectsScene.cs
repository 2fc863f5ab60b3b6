// The battle scene's area effects and background, the engine's part only: the effects storage
// prefab with a visual prefab for every Visual_* effect the templates list, and the background
// with its sand storm, a part on the bus and its bang. BattleScene calls Add while it builds the scene.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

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

		static void Set(object target, string field, object value)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
