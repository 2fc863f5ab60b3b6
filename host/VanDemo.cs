// -- van: the missions get a van (input made here, as a mission's extraWave/extraReward would give
// it); once the map's battle has started, the van is kicked twice, opens, and its extra zombies and
// loot come out (VanDemo).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class VanDemo
	{
		/// <summary>
		/// The map's first battle is the config's mission 2, which has a van: the game's own debug
		/// mission choice (outside production).
		/// </summary>
		public static void Prepare()
		{
			Settings.Instance.LocalSave.LastDebugMissionToStartId = 2;
		}

		public static void Run()
		{
			Console.WriteLine("== van ==");
			var van = UnityEngine.Object.FindObjectOfType<Van>();
			Console.WriteLine("van at x " + van.transform.position.x.ToString("0") + ", reward flagged: " + ExtraCarsManager.Instance.NeedExtraCarReward);
			var button = Field<Button>(van, "vanButton");
			var animator = Field<Animator>(van, "animator");
			for (var kick = 1; kick <= 2; kick++)
			{
				PlayerLoop.RunFrames(31, 1f / 30f);
				button.onClick.Invoke();
				Console.WriteLine("kick " + kick + ": reward flagged: " + ExtraCarsManager.Instance.NeedExtraCarReward);
			}
			// The controller's transition to the open clip (the stand-in animator makes none).
			animator.Play("Open", 0, 0f);
			PlayerLoop.RunFrames(40, 1f / 30f);
			var extras = GameController.Instance.UnitRegister.Units.OfType<CommonUnitBehaviour>()
				.Where(u => u.Team == UnitTeam.Right && !u.IsDead && Math.Abs(u.XYZ.x - van.transform.position.x) <= 25f);
			Console.WriteLine("extra zombies: " + string.Join(", ", extras.Select(u => u.name)));
			Console.WriteLine("loot shown: " + UnityEngine.Object.FindObjectsOfType<FxLootItem>().Length);
		}

		static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}
	}
}
