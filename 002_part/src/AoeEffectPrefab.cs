using UnityEngine;

/// <summary>
/// A visual effect: a copy of its prefab shows at the AoE while the AoE lives.
/// </summary>
public class AoeEffectPrefab : IAoeEffectInitializer
{
    private readonly GameObject prefab;

    public AoeEffectPrefab(GameObject prefab)
    {
        this.prefab = prefab;
    }

    public void AoeEffectInit(AoeOptions<Aoe.EffectOption> options)
    {
    }

    public void Subscribe(AoeObject aoe)
    {
        aoe.Inited += a =>
        {
            GameObject visual = Object.Instantiate(prefab, a.transform, false);
            visual.transform.position = a.XYZ;
        };
    }
}
