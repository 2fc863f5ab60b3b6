using System.Collections;
using UnityEngine;

/// <summary>
/// The sand storm over the road; its wind is strong while the storm is active. In a mission with a
/// sand cooldown the storm comes after a random wait between its min and max cooldown, rises, is
/// active (the enemy sends one of the mission's sand waves), disappears, and waits again.
/// </summary>
public class SandEffect : MonoBehaviour
{
    public const float RisingSeconds = 3f;
    public const float ActiveSeconds = 10f;
    public const float DisappearingSeconds = 3f;

    public enum SandStormState
    {
        None,
        Raising,
        Active,
        Disappear,
    }

    public SandStormState State { get; set; }

    public bool IsStrongWind
    {
        get { return State == SandStormState.Active; }
    }

    private void Start()
    {
        MissionInfo mission = GameController.Settings.Mission;
        if (mission.SandEffecMaxCooldown > 0)
        {
            StartCoroutine(CoStorm(mission));
        }
    }

    private IEnumerator CoStorm(MissionInfo mission)
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range((float)mission.SandEffecMinCooldown, mission.SandEffecMaxCooldown));
            if (GameController.Instance.BattleState != GameController.BattleStateEnum.Battle)
            {
                yield break;
            }
            SetState(SandStormState.Raising, RisingSeconds);
            yield return new WaitForSeconds(RisingSeconds);
            SetState(SandStormState.Active, ActiveSeconds);
            if (mission.SandWavesVariants.Count > 0)
            {
                int variant = mission.SandWavesVariants[Random.Range(0, mission.SandWavesVariants.Count)];
                StartCoroutine(GameController.Instance.ZombieSpawner.CoSandWave(BattleParams.Instance.SandWaveData.GetWave(variant)));
            }
            yield return new WaitForSeconds(ActiveSeconds);
            SetState(SandStormState.Disappear, DisappearingSeconds);
            yield return new WaitForSeconds(DisappearingSeconds);
            SetState(SandStormState.None, 0f);
        }
    }

    private void SetState(SandStormState state, float duration)
    {
        State = state;
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.SetSandStormState(state, duration));
    }
}
