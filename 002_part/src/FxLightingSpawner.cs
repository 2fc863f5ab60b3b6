/*
 * Plays a lightning strike at a unit as a coroutine run on GameController. Sound, lightning and
 * dust appear at once. After ExplosionPause of fixed time a damage explosion spawns, and one fixed
 * step later the camera shakes. The unit's position is read once at the start, so every effect
 * lands where the unit stood when the strike began.
 */
using System;
using System.Collections;
using UnityEngine;

public class FxLightingSpawner
{
	const float ShakeLightningDuration = 2f;
	const float ExplosionPause = 0.1f;
	const float EffectsPause = 0.1f;

	CommonUnitBehaviour sourceUnit;

    public void DoLightStikeByUnit(CommonUnitBehaviour sourceUnit)
	{
		this.sourceUnit = sourceUnit;
		// The coroutine runs on GameController, not on this plain class, so it continues even
		// though nothing here is a MonoBehaviour.
		GameController.Instance.StartCoroutine(CoSpawnEffects());
	}

	IEnumerator CoSpawnEffects()
	{
		var sourcePosition = sourceUnit.XYZ;
		if (sourceUnit == null)
		{
			throw new Exception("FxLightingSpawner.CoSpawnEffects: CommonUnitBehaviour is null");
		}
		if (sourceUnit.BattleUnit == null)
		{
			throw new Exception("FxLightingSpawner.CoSpawnEffects: sourceUnit.BattleUnit is null. " + sourceUnit.CreatureType);
		}

		SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayLightning(sourceUnit.BattleUnit.AudioSource));

		UnityEngine.Object.Instantiate(
			GameController.Instance.BattleEffects.FxLightning,
			sourcePosition - new Vector3(0, 0, 1),
			Quaternion.identity
		);

		UnityEngine.Object.Instantiate(
			GameController.Instance.BattleEffects.FxDustExplosion,
			sourcePosition,
			Quaternion.identity
		);

		float endTime = Time.fixedTime + ExplosionPause;
		// Counts fixed time rather than frame time, so the pause follows the physics clock.
		while (Time.fixedTime < endTime)
		{
			yield return WaitFor.FixedUpdate;
		}

		var dmgExplosion = UnityEngine.Object.Instantiate(
								GameController.Instance.Explosions.DamageExplosion,
								sourcePosition,
								Quaternion.identity
							   );
			dmgExplosion.InitLightingExplosion(sourceUnit,ExplosionPause);

		yield return WaitFor.FixedUpdate;

		GameController.Instance.CameraController.ShakeOnGroundHit(ShakeLightningDuration);
	}
}
