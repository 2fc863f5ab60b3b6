// The map scene's cloud and social menus (conflicting saves, fuel requests, cross promo), as their
// prefabs would be: every serialized reference is a child with that component (a button with its
// label, a placeholder sprite), and the prefab instances name their prefabs.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class CloudMenus
	{
		public static ConflictSaveMenu ConflictSave(GameObject holder)
		{
			var menu = Build<ConflictSaveMenu>(holder);
			var saveView = Build<SaveView>(holder);
			SetPrefab(menu, "saveLocalInstance", saveView.gameObject);
			SetPrefab(menu, "saveRemoteInstance", saveView.gameObject);
			return menu;
		}

		/// <summary>
		/// The fuel requests' window: a friend's panel (with its picture and a checked and an empty
		/// box) as its prefab, the select-all toggle, and the invite panel below the friends.
		/// </summary>
		public static AskFuelMenu AskFuel(GameObject holder)
		{
			var menu = Build<AskFuelMenu>(holder);
			var panel = (AskFuelMenuPanel)Get(menu, "panelPrefab");
			var selector = (SectionSelector)Get(panel, "checkboxSelector");
			Child<RectTransform>("Checked", selector.gameObject);
			Child<RectTransform>("Empty", selector.gameObject);
			panel.gameObject.SetActive(false);
			var toggle = Child<Toggle>("ToggleSelectAll", holder);
			Child<TextV2>("Label", toggle.gameObject);
			SetPrefab(menu, "toggleSelectAllInstance", toggle.gameObject);
			Build<FbInvitePanel>(menu.gameObject);
			return menu;
		}

		public static CrossPromoMenu CrossPromo(GameObject holder)
		{
			return Build<CrossPromoMenu>(holder);
		}

		/// <summary>
		/// An object with T under the (inactive) holder, its serialized references filled; a menu
		/// starts hidden.
		/// </summary>
		static T Build<T>(GameObject holder) where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			go.SetActive(!typeof(CommonMenu).IsAssignableFrom(typeof(T)));
			go.transform.SetParent(holder.transform, false);
			var component = go.AddComponent<T>();
			Fill(component);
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
					if (field.FieldType == typeof(Sprite))
					{
						field.SetValue(component, Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
					}
					else if (typeof(Component).IsAssignableFrom(field.FieldType))
					{
						var child = new GameObject(field.Name);
						child.transform.SetParent(component.transform, false);
						var value = child.AddComponent(field.FieldType);
						field.SetValue(component, value);
						if (value is Button)
						{
							Child<TextV2>("Label", child);
						}
						Fill(value);
					}
				}
			}
		}

		static T Child<T>(string name, GameObject parent) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		static object Get(object target, string field)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		static void SetPrefab(Component menu, string field, GameObject prefab)
		{
			var instance = (PrefabInstance)Get(menu, field);
			typeof(PrefabInstance).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(instance, prefab);
		}
	}
}
