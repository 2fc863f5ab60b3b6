/*
 * Builds and holds the table that maps each Aoe.Effect value to its effect object. Load first
 * clears the table, then registers the effects built in code: igniters, fire zones, one-off
 * damage, the necromancer spawner and the freezer. It then wraps each prefab listed in the
 * inspector as a visual effect. Damage values are read from the upgrade manager and BattleParams
 * at load time. Templates later look effects up through GetSubscriber, which needs Load to have
 * run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

public class AoeStorage_Effects : MonoBehaviour
{
    /// <summary>
    /// Inspector entry that pairs an effect type with the prefab that shows it.
    /// </summary>
    [Serializable]
    private class VisualEffect
    {
        [SerializeField]
        private Aoe.Effect type;

        public Aoe.Effect EffectType
        {
            get
            {
                return type;
            }
        }
        
        [SerializeField]
        private GameObject prefab;
        public GameObject Prefab
        {
            get
            { 
                return prefab;
            }
        }

        /// <summary>
        /// Every read returns a new, empty options set, so visual effects are always initialised
        /// without options.
        /// </summary>
        public AoeOptions<Aoe.EffectOption> Options
        {
            get
            {
                return new AoeOptions<Aoe.EffectOption>();
            }
        }
    }

    [SerializeField]
    private List<VisualEffect> visualEffects;

    /// <summary>
    /// Null until Clear or Load runs, and GetSubscriber fails before that. Each key can hold only
    /// one effect.
    /// </summary>
    private Dictionary<Aoe.Effect, IAoeEffectInitializer> effects;

    public void Clear()
    {
        effects = new Dictionary<Aoe.Effect, IAoeEffectInitializer>();
    }

    /// <summary>
    /// Hardcoded effects are added first, then the inspector list. Dictionary.Add throws on a
    /// repeated key, so a visual entry that repeats another entry's type, or a hardcoded one, stops
    /// the load.
    /// </summary>
    public void Load(IFireZonesTracker fireZonesTracker)
    {
        Clear();
        LoadHardcodeEffects(fireZonesTracker);
        foreach (VisualEffect e in visualEffects)
        {
            // The prefab wrapper is initialised like the hardcoded effects and stored under the
            // entry's type.
            AoeEffectPrefab effect = new AoeEffectPrefab(e.Prefab);
            effect.AoeEffectInit(e.Options);
            effects.Add(e.EffectType, effect);
        }
    }

    /// <summary>
    /// Upgrade values are read once here. Upgrades changed later do not reach these effects until
    /// Load is called again.
    /// </summary>
    private void LoadHardcodeEffects(IFireZonesTracker fireZonesTracker)
    {
        AoeOptions<Aoe.EffectOption> options;

        BattleItemUpgradeManager battleItemUpgradeManager = BattleItemUpgradeManager.Instance;
        CreatureType molotovType = CreatureType.item_molotov;
        CreatureType redBarrelType = CreatureType.item_red_barrel;
        TimeSpan defaultInterval = FireManager.DefaultInterval;
        BattleItemUpgradeManager.UpgradeType explosiveType = BattleItemUpgradeManager.UpgradeType.Explosive;
        BattleItemUpgradeManager.UpgradeType fireType = BattleItemUpgradeManager.UpgradeType.FireDamage;

        // The cast to int drops the fraction, so an upgrade value of 12.7 gives 12 damage.
        int molotovLvlDamage = (int)battleItemUpgradeManager.GetParameterValue(molotovType, fireType);
        int redBarrelLvlDamage = (int)battleItemUpgradeManager.GetParameterValue(redBarrelType, fireType);

        //----MOLOTOV----

        //Igniter_Molotov
        options = new AoeOptions<Aoe.EffectOption>();
        // A fresh options object is made for each effect, so no two effects share or overwrite
        // each other's settings.
        options[Aoe.EffectOption.Damage] = molotovLvlDamage;
        options[Aoe.EffectOption.Interval] = defaultInterval;
        AoeEffect_igniter igniter_molotov = new AoeEffect_igniter(CreatureType.item_molotov);
        igniter_molotov.AoeEffectInit(options);
        effects.Add(Aoe.Effect.Igniter_Molotov, igniter_molotov);

        //ZoneFireDamage_Molotov
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.Damage] = molotovLvlDamage;
        // The molotov type given here lets the zone count undead hits for the molotov achievement.
        // The red-barrel zones below do not post it.
        AoeEffect_zoneFireDamage zoneFireDamage_molotov = new AoeEffect_zoneFireDamage(fireZonesTracker, molotovType);
        zoneFireDamage_molotov.AoeEffectInit(options);
        effects.Add(Aoe.Effect.ZoneFireDamage_Molotov, zoneFireDamage_molotov);

        //----RED BARREL----
        //Igniter_RedBarrel
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.Damage] = redBarrelLvlDamage;
        options[Aoe.EffectOption.Interval] = defaultInterval;
        AoeEffect_igniter igniter_redBarrel = new AoeEffect_igniter(CreatureType.item_red_barrel);
        igniter_redBarrel.AoeEffectInit(options);
        effects.Add(Aoe.Effect.Igniter_RedBarrel, igniter_redBarrel);

        //ZoneFireDamage_RedBarrel
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.Damage] = redBarrelLvlDamage;
        AoeEffect_zoneFireDamage zoneFireDamage_redBarrel = new AoeEffect_zoneFireDamage(fireZonesTracker, redBarrelType);
        zoneFireDamage_redBarrel.AoeEffectInit(options);
        effects.Add(Aoe.Effect.ZoneFireDamage_RedBarrel, zoneFireDamage_redBarrel);

        //RedBarrelZeroLevel
        //ZoneFireDamage_RedBarrelZeroLvl
        int redBarrelZeroLvlDamage = (int)battleItemUpgradeManager.GetParameterValue(redBarrelType, fireType, 0);
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.Damage] = redBarrelZeroLvlDamage;
        AoeEffect_zoneFireDamage zoneFireDamage_redBarrelZeroLevel =
            new AoeEffect_zoneFireDamage(fireZonesTracker, redBarrelType);
        zoneFireDamage_redBarrelZeroLevel.AoeEffectInit(options);
        effects.Add(Aoe.Effect.ZoneFireDamage_RedBarrelZeroLvl, zoneFireDamage_redBarrelZeroLevel);

        //----SMALL EXPLOSION----
        //Igniter_SmallExplosion
        options = new AoeOptions<Aoe.EffectOption>();
        // Small-explosion fire uses a fixed 5 damage and CreatureType.None instead of an upgrade
        // value.
        options[Aoe.EffectOption.Damage] = 5;
        options[Aoe.EffectOption.Interval] = defaultInterval;
        AoeEffect_igniter igniter_smallExplosion = new AoeEffect_igniter(CreatureType.None);
        igniter_smallExplosion.AoeEffectInit(options);
        effects.Add(Aoe.Effect.Igniter_SmallExplosion, igniter_smallExplosion);

        //ZoneFireDamage_SmallExplosion
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.Damage] = 5;
        AoeEffect_zoneFireDamage zoneFireDamage_smallExplosion =
            new AoeEffect_zoneFireDamage(fireZonesTracker, CreatureType.None);
        zoneFireDamage_smallExplosion.AoeEffectInit(options);
        effects.Add(Aoe.Effect.ZoneFireDamage_SmallExplosion, zoneFireDamage_smallExplosion);

        //----DAMAGE ONCE----
        //DamageOnce_RedBarrel
        options = new AoeOptions<Aoe.EffectOption>();
        int redBarrelExplosiveLvlDamage = (int)battleItemUpgradeManager.GetParameterValue(redBarrelType, explosiveType);
        options[Aoe.EffectOption.DamageType] = DamageType.Explosion;
        options[Aoe.EffectOption.Damage] = redBarrelExplosiveLvlDamage;
        // Base units are excluded from this blast, as they are from each DamageOnce effect here.
        options[Aoe.EffectOption.IgnoringTypes] = new UnitType[] { UnitType.Base };
        AoeEffect_damageOnce damageOnce_redBarrel = new AoeEffect_damageOnce();
        damageOnce_redBarrel.AoeEffectInit(options);
        effects.Add(Aoe.Effect.DamageOnce_RedBarrel, damageOnce_redBarrel);

        //DamageOnce_SmallExplosion
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.DamageType] = DamageType.Explosion;
        // Small explosions deal a fixed 75 damage, and firefighter explosions below deal 35.
        options[Aoe.EffectOption.Damage] = 75;
        options[Aoe.EffectOption.IgnoringTypes] = new UnitType[] { UnitType.Base };
        AoeEffect_damageOnce damageOnce_smallExplosion = new AoeEffect_damageOnce();
        damageOnce_smallExplosion.AoeEffectInit(options);
        effects.Add(Aoe.Effect.DamageOnce_SmallExplosion, damageOnce_smallExplosion);

        //DamageOnce_FirefighterExplosion
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.DamageType] = DamageType.Explosion;
        options[Aoe.EffectOption.Damage] = 35;
        options[Aoe.EffectOption.IgnoringTypes] = new UnitType[] { UnitType.Base };
        AoeEffect_damageOnce damageOnce_firefighterExplosion = new AoeEffect_damageOnce();
        damageOnce_firefighterExplosion.AoeEffectInit(options);
        effects.Add(Aoe.Effect.DamageOnce_FirefighterExplosion, damageOnce_firefighterExplosion);

        //----SPAWNER----
        //Spawner_Necromancer
        options = new AoeOptions<Aoe.EffectOption>();
        // One black skeleton spawns for each Spawn event raised on a necromancer zone.
        options[Aoe.EffectOption.Creature] = CreatureType.z_blackSkeleton;
        options[Aoe.EffectOption.Count] = 1;
        AoeEffect_spawner spawner_Necromancer = new AoeEffect_spawner();
        spawner_Necromancer.AoeEffectInit(options);
        effects.Add(Aoe.Effect.Spawner_Necromancer, spawner_Necromancer);

        //----FREEZER----
        //Freeze_Nitrogen
        options = new AoeOptions<Aoe.EffectOption>();
        // The options are left empty because AoeEffect_freeze reads its strength from the upgrade
        // manager each time it triggers.
        AoeEffect_freeze freeze_nitrogen = new AoeEffect_freeze(CreatureType.item_nitrogen);
        freeze_nitrogen.AoeEffectInit(options);
        effects.Add(Aoe.Effect.Freeze_Nitrogen, freeze_nitrogen);

        //----GRENADERGRENADE----
        //DamageOnce_GrenaderGrenade
        options = new AoeOptions<Aoe.EffectOption>();
        options[Aoe.EffectOption.DamageType] = DamageType.Explosion;
        // The grenade damage comes from BattleParams when Load runs, not from the upgrade manager.
        options[Aoe.EffectOption.Damage] = BattleParams.Instance.GrenaderGrenadeDamage;
        options[Aoe.EffectOption.IgnoringTypes] = new UnitType[] { UnitType.Base };
        AoeEffect_damageOnce damageOnce_grenaderGrenadeExplosion = new AoeEffect_damageOnce();
        damageOnce_grenaderGrenadeExplosion.AoeEffectInit(options);
        effects.Add(Aoe.Effect.DamageOnce_GrenaderGrenade, damageOnce_grenaderGrenadeExplosion);

        //RedBarrelZeroLevel
        //DamageOnce_RedBarrelZeroLvl
        options = new AoeOptions<Aoe.EffectOption>();
        int redBarrelExplosiveZeroLvlDamage =
            (int)battleItemUpgradeManager.GetParameterValue(redBarrelType, explosiveType, 0);
        options[Aoe.EffectOption.DamageType] = DamageType.Explosion;
        options[Aoe.EffectOption.Damage] = redBarrelExplosiveZeroLvlDamage;
        options[Aoe.EffectOption.IgnoringTypes] = new UnitType[] { UnitType.Base };
        AoeEffect_damageOnce damageOnce_redBarrelZeroLvl = new AoeEffect_damageOnce();
        damageOnce_redBarrelZeroLvl.AoeEffectInit(options);
        effects.Add(Aoe.Effect.DamageOnce_RedBarrelZeroLvl, damageOnce_redBarrelZeroLvl);

        //Igniter_RedBarrelZeroLvl
        options = new AoeOptions<Aoe.EffectOption>();
        int redBarrelFireDamageZeroLvlDamage =
            (int)battleItemUpgradeManager.GetParameterValue(redBarrelType, fireType, 0);
        options[Aoe.EffectOption.Damage] = redBarrelFireDamageZeroLvlDamage;
        options[Aoe.EffectOption.Interval] = defaultInterval;
        AoeEffect_igniter igniter_redBarrelZeroLvl = new AoeEffect_igniter(CreatureType.item_red_barrel);
        igniter_redBarrelZeroLvl.AoeEffectInit(options);
        effects.Add(Aoe.Effect.Igniter_RedBarrelZeroLvl, igniter_redBarrelZeroLvl);
    }

    /// <summary>
    /// Throws for any type with no registered effect, such as None or a visual type missing from
    /// the inspector list.
    /// </summary>
    public IAoeEffectSubscriber GetSubscriber(Aoe.Effect type)
    {
        if (!effects.ContainsKey(type))
        {
            throw new Exception("AoeEffect not found: " + type);
        }

        return effects[type];
    }
}
