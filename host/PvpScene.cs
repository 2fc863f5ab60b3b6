// The map scene's PVP menus (PVPMenu with its room, deck editor and reward views, the league ended
// and promoted players menus) and the battle's EndPVPBattleMenu, as their prefabs would be: every
// serialized reference is a child with that component, the deck's cells are the 4x4 grid, the pools
// hold their prototypes and the prefab instances name a reward panel.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilding;

namespace Host
{
	public static class PvpScene
	{
		public static PVPMenu Menu(GameObject holder)
		{
			var menu = WithRewardPanels(Build<PVPMenu>(holder, "PVPMenu"), holder);
			Set(Get(menu, "roomView"), "fakeCells", Cells(Get(menu, "roomView")));
			Set(Get(menu, "editDeckView"), "cells", Cells(Get(menu, "editDeckView")));
			return menu;
		}

		public static PVPLeagueEndedMenu LeagueEndedMenu(GameObject holder)
		{
			return WithRewardPanels(Build<PVPLeagueEndedMenu>(holder, "PVPLeagueEndedMenu"), holder);
		}

		public static PVPInstaPromotedPlayers PromotedPlayersMenu(GameObject holder)
		{
			return Build<PVPInstaPromotedPlayers>(holder, "PVPInstaPromotedPlayers");
		}

		/// <summary>
		/// The battle's end of a PVP fight, shown over the battle.
		/// </summary>
		public static EndPVPBattleMenu EndBattleMenu(GameObject holder)
		{
			return WithRewardPanels(Build<EndPVPBattleMenu>(holder, "EndPVPBattleMenu"), holder);
		}

		/// <summary>
		/// The prefab instances of the component name the holder's reward panel prefab.
		/// </summary>
		static T WithRewardPanels<T>(T component, GameObject holder) where T : Component
		{
			var prefab = holder.GetComponentsInChildren<RewardPanel>(true).FirstOrDefault(p => p.name == "RewardPanel") ?? Build<RewardPanel>(holder, "RewardPanel");
			foreach (var instance in component.GetComponentsInChildren<PrefabInstance>(true))
			{
				Set(instance, "prefab", prefab.gameObject);
			}
			return component;
		}

		static PVPMenuPlaceHolder[] Cells(object view)
		{
			var parent = ((Component)view).gameObject;
			return Enumerable.Range(0, 16).Select(i =>
			{
				var cell = Build<PVPMenuPlaceHolder>(parent, "Cell" + i);
				cell.gameObject.AddComponent<Button>();
				Set(cell, "unitsImages", ScriptableObject.CreateInstance<SpriteHolder>());
				return cell;
			}).ToArray();
		}

		/// <summary>
		/// An object with T under the holder, its serialized references filled; a menu starts hidden.
		/// </summary>
		static T Build<T>(GameObject holder, string name) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(holder.transform, false);
			var component = go.AddComponent<T>();
			Fill(component);
			go.SetActive(!typeof(CommonMenu).IsAssignableFrom(typeof(T)));
			return component;
		}

		static void Fill(Component component)
		{
			for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.GetCustomAttribute<SerializeField>() == null || field.GetValue(component) != null)
					{
						continue;
					}
					if (field.FieldType == typeof(Transform))
					{
						var child = new GameObject(field.Name);
						child.transform.SetParent(component.transform, false);
						field.SetValue(component, child.transform);
					}
					else if (typeof(Component).IsAssignableFrom(field.FieldType))
					{
						var child = new GameObject(field.Name);
						child.transform.SetParent(component.transform, false);
						var value = child.AddComponent(field.FieldType);
						field.SetValue(component, value);
						if (value is Button)
						{
							new GameObject("Label").transform.SetParent(child.transform, false);
							child.transform.GetChild(0).gameObject.AddComponent<TextV2>();
						}
						Fill(value);
					}
				}
			}
		}

		static object Get(object target, string field)
		{
			return Field(target, field).GetValue(target);
		}

		static FieldInfo Field(object target, string field)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
