/*
 * Hardcoded loader for the molotov fire template: an igniter, zone fire damage and a medium fire
 * visual, alive 8 s with unit tracking on. Its half-size is not fixed but read on each call from
 * the molotov item's creature template, with AoeRadius along x and AoeHalfRadiusZ along z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// Molotov fire: sets the units in it alight and burns them while it lasts, 8 s.
/// </summary>
public class AoeTemplateMolotovExplosion : IHardcodedTemplateLoader
{
    public void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions)
    {
        effects.Add(Aoe.Effect.Igniter_Molotov);
        effects.Add(Aoe.Effect.ZoneFireDamage_Molotov);
        effects.Add(Aoe.Effect.Visual_FireZoneMedium);
    }

    public Vector2 GetHalfSize()
    {
        CreatureTemplate creatureTemplate = UnitsManager.Instance.GetCreature(CreatureType.item_molotov);
        return new Vector2(creatureTemplate.AoeRadius, creatureTemplate.AoeHalfRadiusZ);
    }

    public TimeSpan GetLifeTime()
    {
        return TimeSpan.FromSeconds(8);
    }

    public Aoe.Template GetTemplate()
    {
        return Aoe.Template.MolotovExplosion;
    }

    public bool IsTrakingUnits()
    {
        return true;
    }
}
