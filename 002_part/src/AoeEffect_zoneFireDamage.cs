/*
 * Turns an AoE into a burning zone. The zone is registered with the fire-zone tracker on init and
 * removed on destroy. On every target update, each unit inside takes one fire hit of the Damage
 * option (default 1). Molotov zones count undead units that take a successful hit and post that
 * count to an achievement.
 */
using System;
using CreatureType = CreatureTemplate.CreatureType;
using System.Collections.Generic;

public class AoeEffect_zoneFireDamage : AoeEffectEvents  {

    private IFireZonesTracker fireZoneTracker;
    private CreatureType creatureType;

    public AoeEffect_zoneFireDamage(IFireZonesTracker fireZoneTracker, CreatureTemplate.CreatureType creatureType) : base()
    {
        this.fireZoneTracker = fireZoneTracker;
        this.creatureType = creatureType;
    }

    protected override void OnInit(AoeObject aoe)
    {
        base.OnInit(aoe);
        fireZoneTracker.Track(aoe);
    }

    protected override void OnDestroy(AoeObject aoe)
    {
        // Untracking happens before the base teardown, the reverse of OnInit's order.
        fireZoneTracker.Untrack(aoe);
        base.OnDestroy(aoe);
    }

    protected override void OnTargetsUpdated(AoeObject aoe, bool firstTime)
    {
        base.OnTargetsUpdated(aoe, firstTime);
        // Strong wind destroys the zone's GameObject. Unity's Destroy takes effect only after the
        // current frame, so the damage pass below still runs for this update.
        if (GameController.Instance.BackgroundManager.SandEffect.IsStrongWind)
        {
            UnityEngine.Object.Destroy(aoe.gameObject);
        }
        List<ICommonBehaviour> units = aoe.TargetsInArea;
        int damage;
        Options.TryGetOption(Aoe.EffectOption.Damage, out damage, 1);
        int undeadCounter = 0;
        foreach (ICommonBehaviour u in units)
        {
            bool result = GameController.Instance.FireManager.MakeDamageOnce(u, damage);
            if (result && creatureType == CreatureType.item_molotov && CorpseManager.IsUndead(u.CreatureType))
            {
                ++undeadCounter;
            }
        }

        if (undeadCounter > 0)
        {
            AchievementService.Instance.Post(Achievement.KillUndeadMolotov, undeadCounter);
        }
    }
}
