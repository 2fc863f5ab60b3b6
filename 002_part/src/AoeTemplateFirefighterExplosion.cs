using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Template loader for the firefighter explosion. It combines the firefighter's one-off blast with
/// the small-explosion fire effects and four visuals. The zone is a fixed 18 by 12 half-size area
/// that lasts 8 s and tracks units.
/// </summary>
public class AoeTemplateFirefighterExplosion : IHardcodedTemplateLoader
{
    public void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions)
    {
        effects.Add(Aoe.Effect.DamageOnce_FirefighterExplosion);
        effects.Add(Aoe.Effect.Igniter_SmallExplosion);
        effects.Add(Aoe.Effect.ZoneFireDamage_SmallExplosion);
        effects.Add(Aoe.Effect.Visual_SmallExplosionAnimation);
        effects.Add(Aoe.Effect.Visual_FireZoneSmall);
        effects.Add(Aoe.Effect.Visual_DustExplosion);
        effects.Add(Aoe.Effect.Visual_RoadCrack);
    }

    public Vector2 GetHalfSize()
    {
        // Half-sizes, so the area spans 36 by 24.
        return new Vector2(18, 12);
    }

    public TimeSpan GetLifeTime()
    {
        return TimeSpan.FromSeconds(8);
    }

    public Aoe.Template GetTemplate()
    {
        return Aoe.Template.FirefighterExplosion;
    }

    public bool IsTrakingUnits()
    {
        return true;
    }
}
