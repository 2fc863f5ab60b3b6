// The debug menu (issue 14), opened by the developer (the host, `-- debug`) once the map shows: it
// is built under the map's debug canvas (MapController.CanvasDebug) with its serialized buttons,
// toggles, fields, groups and prefabs, and some of its commands are tapped.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds the debug menu by reflection and drives it by invoking its fields' listeners
	/// directly.
	/// </summary>
	public static class DebugDemo
	{
		/// <summary>
		/// The engine's part: the menu's object under the debug canvas and every serialized reference
		/// it holds (a child with that component; buttons and toggles get a label; prefabs sit under an
		/// inactive object). The menu is left inactive; showing it runs its Awake.
		/// </summary>
		public static DebugMenu Build(Canvas canvasDebug)
		{
			// Prefab children go under this separate inactive object, not under the canvas, so
			// they never wake or show.
			var prefabs = new GameObject("DebugMenuPrefabs");
			prefabs.SetActive(false);
			var menuObject = new GameObject("DebugMenu");
			menuObject.SetActive(false);
			menuObject.transform.SetParent(canvasDebug.transform, false);
			var menu = menuObject.AddComponent<DebugMenu>();
			Fill(menu, menuObject, prefabs);
			return menu;
		}

		/// <summary>
		/// Walks the target's type and its bases up to, but not including, MonoBehaviour. For a
		/// plain list item, the walk ends after object, whose null BaseType stops the loop.
		/// </summary>
		static void Fill(object target, GameObject parent, GameObject prefabs)
		{
			for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					// Since && binds tighter than ||, a field is skipped when it is neither
					// [SerializeField] nor public, or when it already holds a value that is not a
					// list. A field that already holds a list is therefore not skipped here.
					if (field.GetCustomAttribute<SerializeField>() == null && !field.IsPublic || field.GetValue(target) != null && !(field.GetValue(target) is IList))
					{
						continue;
					}
					var fieldType = field.FieldType;
					// Abstract component types are passed over, since AddComponent cannot create
					// them.
					if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
					{
						// A name such as panelPrefab or prefabItem sends the child under the
						// prefabs' holder instead of the menu.
						bool prefab = field.Name.EndsWith("Prefab") || field.Name.StartsWith("prefab");
						var child = new GameObject(field.Name);
						child.transform.SetParent((prefab ? prefabs : parent).transform, false);
						var component = fieldType == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.AddComponent(fieldType);
						// Selectable covers buttons, toggles and input fields, and each of them
						// gets a Text child.
						if (component is Selectable)
						{
							new GameObject("Text").AddComponent<TextV2>().transform.SetParent(child.transform, false);
						}
						if (component is SectionSelector)
						{
							// Three sections, Section0 to Section2.
							for (int i = 0; i < 3; i++)
							{
								new GameObject("Section" + i).transform.SetParent(child.transform, false);
							}
						}
						field.SetValue(target, component);
					}
					else if (fieldType == typeof(Material))
					{
						field.SetValue(target, new Material((Shader)null));
					}
					else if (typeof(IList).IsAssignableFrom(fieldType) && fieldType.IsGenericType)
					{
						// The tabs: three, indexed 0 to 2.
						var list = (IList)(field.GetValue(target) ?? Activator.CreateInstance(fieldType));
						var itemType = fieldType.GetGenericArguments()[0];
						for (int i = 0; i < 3; i++)
						{
							var item = Activator.CreateInstance(itemType, true);
							// Types without a non-public index field are passed over by the ?.
							// call; the others get 0, 1 and 2 in creation order.
							itemType.GetField("index", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(item, i);
							// Each item's own references are built under the same menu object and
							// prefabs' holder.
							Fill(item, parent, prefabs);
							list.Add(item);
						}
						field.SetValue(target, list);
					}
				}
			}
		}

		public static void Run()
		{
			Console.WriteLine("== debug menu ==");
			var menu = Build(MapController.Instance.CanvasDebug);
			menu.gameObject.SetActive(true);
			PlayerLoop.RunFrames(2, 0.1f);
			Console.WriteLine("shown under: " + menu.transform.parent.name);
			Console.WriteLine(Text(menu, "cheatsInfoText"));
			foreach (var name in new[] { "getStaminaButton", "buttonAddStars", "getExpButton", "addItemsButton", "addCarPartsButton", "buttonAddBuff", "buttonAddPaint" })
			{
				Console.WriteLine("tap " + name);
				Tap(menu, name);
				PlayerLoop.RunFrames(1, 0.1f);
			}
			Console.WriteLine(Text(menu, "cheatsInfoText"));
			Field<InputField>(menu, "timeScaleInput").text = "50";
			Tap(menu, "setTimeScaleButton");
			Console.WriteLine("time scale: " + Time.timeScale);
			// Reset straight after reading, so the following frames run at normal speed.
			Time.timeScale = 1f;
			Field<Toggle>(menu, "simulationToggle").isOn = true;
			Console.WriteLine("debug simulation kept: " + Settings.Instance.LocalSave.DebugSimulation);
			Tap(menu, "debugRewardsButton");
			Console.WriteLine("rewards panels: " + MapController.Instance.CanvasHUD.GetComponentsInChildren<Assets.Scripts.UI.Common.Rewards.Debug.DebugMenuRewards>(true).Length);
			Field<Toggle>(menu, "simulationToggle").isOn = false;

			Console.WriteLine("units before open progress: " + UnitsManager.Instance.UnitsAvailableForPVP.Count());
			// The current map is kept so the wait below ends only when a different MapController
			// has replaced it.
			var map = MapController.Instance;
			Tap(menu, "openProgress");
			PlayerLoop.RunUntil(() => MapController.Instance != null && MapController.Instance != map);
			PlayerLoop.RunFrames(1, 0.1f);
			Console.WriteLine("map reloaded, units: " + UnitsManager.Instance.UnitsAvailableForPVP.Count());

			// Built again, because the first menu sits under the replaced map's debug canvas.
			menu = Build(MapController.Instance.CanvasDebug);
			menu.gameObject.SetActive(true);
			var mission = MissionsStorage.Instance.FirstMission;
			Field<InputField>(menu, "startMissionInput").text = mission.Id.ToString();
			Tap(menu, "startMissionButton");
			PlayerLoop.RunFrames(2, 0.1f);
			Console.WriteLine("mission " + mission.Id + " started: scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", last debug mission " + Settings.Instance.LocalSave.LastDebugMissionToStartId);
		}

		public static T Field<T>(DebugMenu menu, string name)
		{
			// Only a non-public instance field declared on DebugMenu itself is found; any other
			// name makes GetField return null.
			return (T)typeof(DebugMenu).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
		}

		public static void Tap(DebugMenu menu, string name)
		{
			// Calls the listeners directly, whatever the button's interactable state.
			Field<Button>(menu, name).onClick.Invoke();
		}

		static string Text(DebugMenu menu, string name)
		{
			return Field<TextV2>(menu, name).text;
		}
	}
}
