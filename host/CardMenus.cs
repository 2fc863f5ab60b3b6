// The map scene's team menu and unit card menu, as their prefabs would be: every serialized
// reference is a child with that component (a button with its label), the card's three contents
// each with their name, level icon (its selector's two sections), item slots and stat panels.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilding;

namespace Host
{
	/// <summary>
	/// Builds the team and card menus under a holder. Each menu object is inactive, and its
	/// references point at freshly made children.
	/// </summary>
	public static class CardMenus
	{
		public static TeamMenu Team(GameObject holder)
		{
			var menu = Menu<TeamMenu>(holder);
			Set(menu, "closeButton", Labelled("Button", menu.gameObject));
			// The unit button prefab goes under the holder, not inside the menu, so it is not one
			// of the menu's own children.
			Set(menu, "unitButtonPrefab", Labelled("UnitButton", holder));
			return menu;
		}

		public static CardMenu Card(GameObject holder)
		{
			var menu = Menu<CardMenu>(holder);
			Set(menu, "closeButton", Labelled("Button", menu.gameObject));
			// The left, current and right contents are built alike, each with a full set of name,
			// level icon, slots and panels.
			foreach (var field in new[] { "leftContent", "currentContent", "rightContent" })
			{
				Set(menu, field, Content(field, menu.gameObject));
			}
			var pool = Child<UnitUpgradePanelPool>("UnitUpgradePanelPool", menu.gameObject);
			Set(pool, "prefab", Child<TextV2>("UpgradePanel", holder));
			Set(menu, "unitUpgradePanelPool", pool);
			return menu;
		}

		static UnitUpgradeContent Content(string name, GameObject parent)
		{
			var content = Child<UnitUpgradeContent>(name, parent);
			Set(content, "nameText", Child<TextV2>("Name", content.gameObject));
			var icon = Child<UnitLevelIcon>("LevelIcon", content.gameObject);
			Set(content, "levelIcon", icon);
			Set(icon, "groupLevelIcon", Child<RectTransform>("Group", icon.gameObject));
			var selector = Child<SectionSelector>("Selector", icon.gameObject);
			// The selector's two sections, in this order, are its only children.
			Child<RectTransform>("NoUpgrade", selector.gameObject);
			Child<RectTransform>("Upgrade", selector.gameObject);
			Set(icon, "selectorLevelIcon", selector);
			var level = Child<TextV2>("Level", icon.gameObject);
			level.gameObject.AddComponent<OutlineV2>();
			Set(icon, "lvlText", level);
			Set(icon, "tweenMoveLevelGroup", Child<DOAnchorPos>("Tween", icon.gameObject));
			// Three slot texts, Slot0 to Slot2, in index order.
			Set(content, "slotTexts", new[] { Child<TextV2>("Slot0", content.gameObject), Child<TextV2>("Slot1", content.gameObject), Child<TextV2>("Slot2", content.gameObject) });
			Set(content, "panelsParent", Child<RectTransform>("Panels", content.gameObject));
			return content;
		}

		static T Menu<T>(GameObject holder) where T : CommonMenu
		{
			var go = new GameObject(typeof(T).Name);
			// The object is deactivated before the component is added, so the menu's Awake waits
			// until it is shown. SetParent with false keeps the new object's local position
			// instead of adjusting it to the holder.
			go.SetActive(false);
			go.transform.SetParent(holder.transform, false);
			return go.AddComponent<T>();
		}

		static Button Labelled(string name, GameObject parent)
		{
			var button = Child<Button>(name, parent);
			// The label is created but not returned; callers keep only the button.
			Child<TextV2>("Label", button.gameObject);
			return button;
		}

		static T Child<T>(string name, GameObject parent) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}
	}
}
