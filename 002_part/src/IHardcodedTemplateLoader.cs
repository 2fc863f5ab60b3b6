using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One AoE template written in code: its key, size, lifetime and effects.
/// </summary>
public interface IHardcodedTemplateLoader
{
    void AddEffects(List<Aoe.Effect> effects, AoeOptions<Aoe.TemplateOption> templateOptions);
    Vector2 GetHalfSize();
    TimeSpan GetLifeTime();
    Aoe.Template GetTemplate();
    bool IsTrakingUnits();
}
