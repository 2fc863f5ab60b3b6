/*
 * Hardcoded loader for a purely visual dust template: one dust effect, a half-size of 18 by 12 and
 * a 2 s life. Unit tracking is off, so its AoE never scans for units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A puff of dust, only visual.
/// </summary>
public class AoeTemplateSimpleDust : IHardcodedTemplateLoader
{
    public void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions)
    {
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
        return Aoe.Template.SimpleDust;
    }

    public bool IsTrakingUnits()
    {
        return false;
    }
}
