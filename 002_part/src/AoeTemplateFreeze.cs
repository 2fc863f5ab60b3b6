using System;
using System.Collections.Generic;
using CreatureType = CreatureTemplate.CreatureType;
using UnityEngine;

/// <summary>
/// Template loader for the nitrogen freeze zone. It adds snow visuals around the freeze effect and
/// sets how long the visuals show and fade. The area comes from the nitrogen item's creature data,
/// and the zone lives 9 s and tracks units.
/// </summary>
public class AoeTemplateFreeze : IHardcodedTemplateLoader
{
    public const float FreezeLifeSeconds = 6f;
    public const float FreezeFadeSeconds = 3f;

    public void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions)
    {
        // The 6 s visual time plus the 3 s fade adds up to the 9 s lifetime returned below.
        templateOptions[Aoe.TemplateOption.VisualLifeTime] = TimeSpan.FromSeconds(FreezeLifeSeconds);
        templateOptions[Aoe.TemplateOption.VisualFadeTime] = TimeSpan.FromSeconds(FreezeFadeSeconds);
        
        effects.Add(Aoe.Effect.Visual_SnowRoad);
        // Freeze_Nitrogen sits between the two visual effects in this list.
        effects.Add(Aoe.Effect.Freeze_Nitrogen);
        effects.Add(Aoe.Effect.Visual_Snow);
    }

    public Vector2 GetHalfSize()
    {
        CreatureTemplate creatureTemplate = UnitsManager.Instance.GetCreature(CreatureType.item_nitrogen);
        return new Vector2(creatureTemplate.AoeRadius, creatureTemplate.AoeHalfRadiusZ);
    }

    public TimeSpan GetLifeTime()
    {
        return TimeSpan.FromSeconds(9);
    }

    public Aoe.Template GetTemplate()
    {
        return Aoe.Template.Freeze;
    }

    public bool IsTrakingUnits()
    {
        return true;
    }
}
