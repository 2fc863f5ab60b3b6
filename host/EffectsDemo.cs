// -- effects: once the map's battle has started, the battle's effects act on the road (EffectsDemo):
// an area effect of each kind where the enemies stand, the battle sounds through the sound
// manager, a lightning strike, the bus's part hit until it explodes; then a paint the starter bundle unlocks is set
// and saved, and a locked one is refused.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class EffectsDemo
	{
		public static void Run()
		{
			Console.WriteLine("== effects ==");
			var controller = GameController.Instance;
			PlayerLoop.RunFrames(2, 1f / 30f);
			foreach (var template in new[] { Aoe.Template.FirefighterExplosion, Aoe.Template.Freeze, Aoe.Template.MolotovExplosion })
			{
				var target = Enemies(controller).FirstOrDefault();
				if (target == null)
				{
					break;
				}
				var before = Enemies(controller).ToDictionary(u => u, u => u.Creature.HealthPoints.Current);
				controller.AoeTemplates.Spawn(template, target.XYZ);
				PlayerLoop.RunFrames(30, 1f / 30f);
				Console.WriteLine(template + " at x " + target.XYZ.x.ToString("0") + ": " + string.Join(", ", before.Select(p => p.Key.name + " " + p.Value + " -> " + p.Key.Creature.HealthPoints.Current + " hp"
					+ (controller.FireManager.IsBurning(p.Key) ? ", burning" : "") + (controller.FreezeManager.IsFrozen(p.Key) ? ", frozen" : ""))));
			}
			Console.WriteLine("fire zones: " + controller.FireZonesTracker.Zones.Count + "; strong wind");
			controller.BackgroundManager.SandEffect.State = SandEffect.SandStormState.Active;
			PlayerLoop.RunFrames(30, 1f / 30f);
			Console.WriteLine("fire zones: " + controller.FireZonesTracker.Zones.Count);
			controller.BackgroundManager.SandEffect.State = SandEffect.SandStormState.None;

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

			SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayVanKick());
			SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.MeleeHit(true, UnityEngine.Object.FindObjectOfType<BillBehaviour>()));
			Console.WriteLine("battle sounds played: " + string.Join(", ", UnityEngine.Object.FindObjectOfType<SoundsBattle>().GetComponents<AudioSource>().SelectMany(a => a.PlayedClips).Select(c => c.name)));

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
			try
			{
				paints.Current = PaintManager.Paint.black;
			}
			catch (InvalidOperationException e)
			{
				Console.WriteLine("refused: " + e.Message);
			}
			Shop.Instance.BuyShopBundle(Shop.ShopBundleType.Starter, ProductId.SupplyPack, "starter");
			paints.Current = PaintManager.Paint.black;
			SaveGame.SaveGameService.Instance.SaveUserData("effects");
			Console.WriteLine("starter bundle given; paint: " + paints.Current + " (saved); unlocked: " + string.Join(", ", paints.UnlockedPaints));
		}

		static System.Collections.Generic.IEnumerable<CommonUnitBehaviour> Enemies(GameController controller)
		{
			return controller.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => u.Team == UnitTeam.Right && !u.IsDead);
		}
	}
}
