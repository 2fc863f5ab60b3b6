using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The necromancer's zone: each Spawn event raised on it brings a black skeleton up inside it.
/// </summary>
public class AoeTemplateNecromancerZone : IHardcodedTemplateLoader
{
    public void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions)
    {
        effects.Add(Aoe.Effect.Spawner_Necromancer);
        effects.Add(Aoe.Effect.Visual_RoadCrack);
    }

    public Vector2 GetHalfSize()
    {
        return new Vector2(18, 12);
    }

    public TimeSpan GetLifeTime()
    {
        return TimeSpan.FromSeconds(8);
    }

    public Aoe.Template GetTemplate()
    {
        return Aoe.Template.NecromancerZone;
    }

    public bool IsTrakingUnits()
    {
        return false;
    }
}
