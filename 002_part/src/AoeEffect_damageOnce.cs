/*
 * Deals one hit of damage to each unit in an AoE the first time its targets are found. The damage
 * amount, the damage type and a list of unit types to skip all come from the effect options. Later
 * target updates only run the base handling.
 */
using System.Collections.Generic;
using System.Linq;

public class AoeEffect_damageOnce : AoeEffectEvents
{
    protected override void OnTargetsUpdated(AoeObject aoe, bool firstTime)
    {
        base.OnTargetsUpdated(aoe, firstTime);
        // Only the first update hits, so this damage lands once even in a long-lived zone.
        if (!firstTime)
        {
            return;
        }

        List<ICommonBehaviour> units = aoe.TargetsInArea;
        DamageType damageType;
        Options.TryGetOption(Aoe.EffectOption.DamageType, out damageType, DamageType.Melee);
        int damage;
        Options.TryGetOption(Aoe.EffectOption.Damage, out damage, 0);
        UnitType[] ignoringUnitTypes;
        Options.TryGetOption(Aoe.EffectOption.IgnoringTypes, out ignoringUnitTypes, new UnitType[] { });

        foreach (ICommonBehaviour target in units)
        {
            CommonBehaviour cb = target as CommonBehaviour;
            if (cb == null)
            {
                continue;
            }

            if (ignoringUnitTypes.Contains(cb.Type))
            {
                continue;
            }

            // The hit pushes right (+1) when the target's x is greater than the zone centre's x,
            // and left (-1) otherwise, including equal x.
            int direction = target.XYZ.x > aoe.XYZ.x ? 1 : -1;
            AttackManager.DoAttack(null, target, damage, damageType, direction);
        }
    }
}
