/*
 * Hardcoded loader for the grenader's grenade template: one damage effect plus two visual effects,
 * a half-size of 18 by 12, a 2 s life, and unit tracking on, so its AoE scans for the units
 * inside. AddEffects leaves the template options untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grenader's grenade: the battle's grenade damage once, with the explosion's visuals.
/// </summary>
public class AoeTemplateGrenaderGrenadeExplosion : IHardcodedTemplateLoader
{
    public void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions)
    {
        effects.Add(Aoe.Effect.DamageOnce_GrenaderGrenade);
        effects.Add(Aoe.Effect.Visual_SmallExplosionAnimation);
        effects.Add(Aoe.Effect.Visual_DustExplosion);
    }

    public Vector2 GetHalfSize()
    {
        return new Vector2(18, 12);
    }

    public TimeSpan GetLifeTime()
    {
        return TimeSpan.FromSeconds(2);
    }

    public Aoe.Template GetTemplate()
    {
        return Aoe.Template.GrenaderGrenadeExplosion;
    }

    public bool IsTrakingUnits()
    {
        return true;
    }
}
