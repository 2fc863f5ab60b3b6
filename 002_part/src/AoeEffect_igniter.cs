/*
 * Sets each unit on fire through FireManager's repeat damage when it first appears in the AoE. It
 * uses the Interval option (default 1 s) and the Damage option (default 1).
 */
using System;
using CreatureType = CreatureTemplate.CreatureType;

public class AoeEffect_igniter : AoeEffectEvents
{
    private CreatureType creature;

    public AoeEffect_igniter(CreatureType creature) : base()
    {
        this.creature = creature;
    }

    protected override void OnTargetAppeared(AoeObject aoe, ICommonBehaviour unit, bool firstTime)
    {
        base.OnTargetAppeared(aoe, unit, firstTime);
        if (!firstTime)
        {
            return;
        }

        TimeSpan interval;
        Options.TryGetOption(Aoe.EffectOption.Interval, out interval, TimeSpan.FromSeconds(1));
        int damage;
        Options.TryGetOption(Aoe.EffectOption.Damage, out damage, 1);
        // The creature type set at construction is passed to FireManager with each ignition.
        GameController.Instance.FireManager.MakeRepeatDamage(unit, interval, damage, null, creature);
    }
}
