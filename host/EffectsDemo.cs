// -- effects: once the map's battle has started, the battle's effects act on the road (EffectsDemo):
// the host waits for the mission's own sand storm and prints its states, the sand wave's units and
// the fire zone (the player's molotov thrown as it rises) that its wind puts out; the player taps
// each item of the deck (the red barrel, the nitrogen, the molotov) and then the field where the
// enemies stand, and the item's area effect lands there; the sounds the battle played, a lightning
// strike, the bus's part hit until it explodes; then a locked paint is refused and the paint the
// save holds is set and saved.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class EffectsDemo
	{
		public static void Run()
		{
			Console.WriteLine("== effects ==");
			var controller = GameController.Instance;
			PlayerLoop.RunFrames(2, 1f / 30f);
			var spawner = HumanSpawner.Instance;
			var water = controller.LeftTeam.WaterManager;
			Console.WriteLine("item buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<UnitButton>().Where(b => UnitsManager.IsHumanItem(b.CreatureType)).Select(b => b.CreatureType + " " + UnitsManager.Instance.GetUnitCost(b.CreatureType).Amount)));
			Storm(controller);
			foreach (var item in new[] { CreatureTemplate.CreatureType.item_red_barrel, CreatureTemplate.CreatureType.item_nitrogen, CreatureTemplate.CreatureType.item_molotov })
			{
				var button = UnityEngine.Object.FindObjectsOfType<UnitButton>().FirstOrDefault(b => b.CreatureType == item);
				if (button == null)
				{
					Console.WriteLine(item + ": not in the deck");
					continue;
				}
				// The player waits for the item's courage and cooldown, then taps it and the field.
				PlayerLoop.RunUntil(() => spawner.CanSend(item), 30 * 60);
				var target = Enemies(controller).FirstOrDefault();
				if (target == null)
				{
					break;
				}
				var before = Enemies(controller).ToDictionary(u => u, u => u.Creature.HealthPoints.Current);
				var courage = water.Water.Resource;
				button.GetComponent<Button>().onClick.Invoke();
				spawner.PlaceAction(target.XYZ);
				Console.WriteLine(item + " tapped, then the field at x " + target.XYZ.x.ToString("0") + ": courage " + courage + " -> " + water.Water.Resource);
				PlayerLoop.RunFrames(30, 1f / 30f);
				Console.WriteLine("  " + string.Join(", ", before.Select(p => p.Key.name + " " + p.Value + " -> " + p.Key.Creature.HealthPoints.Current + " hp"
					+ (controller.FireManager.IsBurning(p.Key) ? ", burning" : "") + (controller.FreezeManager.IsFrozen(p.Key) ? ", frozen" : ""))));
			}
			var striker = Enemies(controller).FirstOrDefault();
			if (striker != null)
			{
				var cameraAt = controller.CameraController.transform.localPosition;
				new FxLightingSpawner().DoLightStikeByUnit(striker);
				PlayerLoop.RunFrames(8, 1f / 30f);
				Console.WriteLine("lightning by " + striker.name + ": " + string.Join(", ", striker.BattleUnit.AudioSource.PlayedClips.Select(c => c.name)) + "; camera shaking: " + (controller.CameraController.transform.localPosition != cameraAt));
			}

			var necromancerZone = controller.AoeTemplates.Spawn(Aoe.Template.NecromancerZone, new Vector3(300f, 0f, 50f));
			necromancerZone.RaiseEvent(Aoe.Event.Spawn);
			Console.WriteLine("necromancer zone's Spawn: " + controller.UnitRegister.Units.Count(u => u.CreatureType == CreatureTemplate.CreatureType.z_blackSkeleton) + " z_blackSkeleton");

			Console.WriteLine("battle sounds played: " + string.Join(", ", Program.Played(UnityEngine.Object.FindObjectOfType<SoundsBattle>()).Distinct()));

			var part = UnityEngine.Object.FindObjectOfType<CarPartSimple>();
			if (part != null)
			{
				Console.WriteLine("bus part " + part.OwnedPart.Id + " (" + part.Category + "): shield " + part.HP.Current);
				part.Died += p => Console.WriteLine("bus part " + p.Id + " exploded");
				while (!part.Attacked(20))
				{
					Console.WriteLine("bus part hit: shield " + part.HP.Current);
				}
			}

			var paints = PaintManager.Instance;
			Console.WriteLine("paint: " + paints.Current + "; unlocked: " + string.Join(", ", paints.UnlockedPaints));
			foreach (var paint in new[] { PaintManager.Paint.red, PaintManager.Paint.black })
			{
				try
				{
					paints.Current = paint;
				}
				catch (InvalidOperationException e)
				{
					Console.WriteLine("refused: " + e.Message);
				}
			}
			SaveGame.SaveGameService.Instance.SaveUserData("effects");
			Console.WriteLine("paint: " + paints.Current + " (saved)");
		}

		/// <summary>
		/// The mission's sand storm, waited for (45 s at most): each state with the seconds since
		/// the last and the storm's sound; as it rises the player throws the molotov at the first enemy
		/// when it can be paid; once it is active, the units of the sand wave and the fire zones in the wind.
		/// </summary>
		static void Storm(GameController controller)
		{
			var mission = GameController.Settings.Mission;
			var storm = controller.BackgroundManager.SandEffect;
			var sound = UnityEngine.Object.FindObjectOfType<SoundsBattle>().GetComponents<AudioSource>().Single(a => a.clip != null && a.clip.name == "sourceSandstorm");
			Console.WriteLine("mission " + mission.Id + "'s sand cooldown: " + mission.SandEffecMinCooldown + "-" + mission.SandEffecMaxCooldown + " s");
			var since = Time.time;
			var before = Enemies(controller).ToList();
			foreach (var state in new[] { SandEffect.SandStormState.Raising, SandEffect.SandStormState.Active, SandEffect.SandStormState.Disappear, SandEffect.SandStormState.None })
			{
				if (!PlayerLoop.RunUntil(() => { if (storm.State == state) return true; before = Enemies(controller).ToList(); return false; }, 30 * 45))
				{
					Console.WriteLine("storm: none in " + (Time.time - since).ToString("0") + " s");
					return;
				}
				Console.WriteLine("storm: " + state + " after " + (Time.time - since).ToString("0.0") + " s; its sound " + (sound.isPlaying ? "playing" : "stopped") + ", volume " + sound.volume.ToString("0.00") + "; strong wind " + storm.IsStrongWind);
				since = Time.time;
				var button = UnityEngine.Object.FindObjectsOfType<UnitButton>().FirstOrDefault(b => b.CreatureType == CreatureTemplate.CreatureType.item_molotov);
				if (state == SandEffect.SandStormState.Raising && button != null && PlayerLoop.RunUntil(() => HumanSpawner.Instance.CanSend(button.CreatureType) || storm.State != state) && storm.State == state)
				{
					button.GetComponent<Button>().onClick.Invoke();
					HumanSpawner.Instance.PlaceAction(Enemies(controller).First().XYZ);
					PlayerLoop.RunFrames(1);
					Console.WriteLine("item_molotov thrown as the storm rises: fire zones " + controller.FireZonesTracker.Zones.Count);
				}
				if (state == SandEffect.SandStormState.Active)
				{
					Console.WriteLine("sand wave (" + string.Join(" ", mission.SandWavesVariants.Select(v => BattleParams.Instance.SandWaveData.GetWave(v))) + "): " + string.Join(", ", Enemies(controller).Except(before).Select(u => u.name + " at x " + u.XYZ.x.ToString("0"))));
					var zones = controller.FireZonesTracker.Zones.Count;
					PlayerLoop.RunFrames(30);
					Console.WriteLine("fire zones in the wind: " + zones + " -> " + controller.FireZonesTracker.Zones.Count + " in 1 s");
				}
			}
		}

		static System.Collections.Generic.IEnumerable<CommonUnitBehaviour> Enemies(GameController controller)
		{
			return controller.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => u.Team == UnitTeam.Right && !u.IsDead);
		}
	}
}
