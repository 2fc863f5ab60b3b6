/*
 * Holds battle-tuning values read from the shared config dictionary as a single process-wide
 * instance. The config loader calls ClearLoadedItems and then LoadItems with the whole dictionary.
 * LoadItems assigns every property in turn through the base class's prefixed lookups, converting
 * each raw value to the property's type. It also hands the same dictionary to OnDeadConversion and
 * SandWaveStorage for their grouped settings. All properties have private setters, so LoadItems is
 * the only code here that changes them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public sealed class BattleParams : CommonReader
{
    /// <summary>
    /// Created once during type initialization; the private constructor below stops any other
    /// instance from being made, so every caller reads the same values.
    /// </summary>
    private static BattleParams instance = new BattleParams();

    public static BattleParams Instance => instance;

    /// <summary>
    /// Passes the key prefix to the base reader. The loader compares CommonReader.ItemPrefix with
    /// the text up to the first underscore of each config key, but only for readers whose LoadItems
    /// returned false.
    /// </summary>
    private BattleParams() : base("battleparam_") { }

    public string HumanStartGroup { get; private set; }

    public string ZombieStartGroup { get; private set; }

    public string ZombieSpawnDensity { get; private set; }

    public bool FriendlyFireOn { get; private set; }

    public bool MoraleOn { get; private set; }

    public bool RandomAgility { get; private set; }

    public bool RandomAggression { get; private set; }

    public bool RandomMoveSpeed { get; private set; }

    public bool RandomCritChance { get; private set; }

    public bool SpawnAfterDeathOn  { get; private set; }

    public int ZombieResurrectHPPercent { get; private set; }

    public string NoiseZombieDeck { get; private set; }

    public int NoiseReduceSpeed { get; private set; }

    public int NoiseCooldownSec { get; private set; }

    public int WaterGainSpeedPer10Seconds { get; private set; }

    public int BonusZombieRage { get; private set; }

    public int BonusZombieRageChance { get; private set; }

    public int StartingManaResource { get; private set; }

    public int StartingRageResource { get; private set; }

    public float StartingCooldownSkipSeconds { get; private set; }

    public int ShieldSize { get; private set; }

    public int ShieldRadius { get; private set; }

    public int DemonBonusDmg { get; private set; }

    public int WaterBuffDropAmount { get; private set; }
    
    public float EliteHumanChance { get; private set; }

    public int BanditTruckMissionId { get; private set; }

    public int BanditTruckAttackCooldown { get; private set; }

    public string RandomSpawnZombies { get; private set; }

    public float GrenaderGrenadeCooldownSeconds { get; private set; }

    public float UnitFreezeDebuffTime { get; private set; }

    public int GrenaderGrenadeDamage { get; private set; }

    public float PsyPushSpeed { get; private set; }

    public float PsyMaxPushDistance { get; private set; }

    public float PsyPushForce { get; private set; }

    public OnDeadConversion DeadConversion { get; private set; }

    public float TimeToAutoHideWater { get; private set; }

    public SandWaveStorage SandWaveData { get; private set; }

    public float ImmortalTimeAfterResurrectSeconds { get; private set; }

    public float RandomPushResist { get; private set; }

    public int AlienCopRestoreHP { get; private set; }

    public int BillManualShootTapRadius { get; private set; }

    public int InsectJumpDamage { get; private set; }

    public Vector3 InsectJumpColliderSize { get; private set; }

    public float EggChargeCooldown { get; private set; }

    public float TurretRechargeTime { get; private set; }

    public int TurretOnReloadDamage { get; private set; }

    public int GeneratorOnSpawnDamage { get; private set; }

    public int BuilderRunSelfDamage { get; private set; }

    public int BuilderRunSpecialSpeed { get; private set; }

    public int MedkitHealCount { get; private set; }

    public float MedkitHealDelaySec { get; private set; }

    public int PVPReplicsCooldown { get; private set; }

    /// <summary>
    /// Does nothing, so between applies the properties keep the values of the last load. LoadItems
    /// reassigns every property, so a load that completes replaces them all.
    /// </summary>
    public override void ClearLoadedItems()
    {
    }

    /// <summary>
    /// Returns true whenever it completes, so the loader never sends this reader to its per-key
    /// LoadItem fallback. Any conversion error surfaces as an exception instead, which the loader
    /// catches and treats as a failed apply. Assignments run in order, so properties set before a
    /// throwing line hold the new config while later ones keep their earlier values.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        // The direct cast needs the returned object to already be a string or null; any other type
        // throws InvalidCastException.
        HumanStartGroup = (string)GetPrefixedValue(dict, "humanStartGroup", string.Empty, required: true);
        ZombieStartGroup = (string)GetPrefixedValue(dict, "zombieStartGroup", string.Empty, required: false);
        ZombieSpawnDensity = (string)GetPrefixedValue(dict, "zombieSpawnDensity", string.Empty, required: true);
        // Unboxing with a bool cast needs the object to be exactly a boolean; a string such as
        // "true" or a number throws rather than converting.
        FriendlyFireOn = (bool)GetPrefixedValue(dict, "friendlyFireOn", true, required: true);
        MoraleOn = (bool)GetPrefixedValue(dict, "moraleOn", true, required: true);
        RandomAgility = (bool)GetPrefixedValue(dict, "randomAgility", true, required: true);
        RandomAggression = (bool)GetPrefixedValue(dict, "randomAggression", true, required: true);
        RandomMoveSpeed = (bool)GetPrefixedValue(dict, "randomMoveSpeed", true, required: true);
        RandomCritChance = (bool)GetPrefixedValue(dict, "randomCritChance", true, required: true);
        SpawnAfterDeathOn = (bool)GetPrefixedValue(dict, "spawnAfterDeathOn", true, required: true);
        ZombieResurrectHPPercent = GetPrefixedIntValue(dict, "zombieResurrectHPPercent", 100, required: true);
        NoiseZombieDeck = (string) GetPrefixedValue(dict, "noiseZombieDeck", string.Empty, required: false);
        NoiseReduceSpeed = GetPrefixedIntValue(dict, "noiseReduceSpeed", 100, required:true);
        NoiseCooldownSec = GetPrefixedIntValue(dict, "noiseCooldownSec", 0, required: true);
        WaterGainSpeedPer10Seconds = GetPrefixedIntValue(dict, "waterGainSpeedPer10Seconds", 0, required: true);
        BonusZombieRage = GetPrefixedIntValue(dict, "bonusZombieRage", 40, required: true);
        BonusZombieRageChance = GetPrefixedIntValue(dict, "bonusZombieRageChance", 10, required: true);
        StartingManaResource = GetPrefixedIntValue(dict, "startingManaResource", 0, required: true);
        StartingRageResource = GetPrefixedIntValue(dict, "startingRageResource", 0, required: true);
        // Convert.ToSingle accepts any IConvertible, so an integer, a double or a numeric string
        // all yield a float. Without a format provider, a string value is parsed with the current
        // culture.
        StartingCooldownSkipSeconds = Convert.ToSingle(GetPrefixedValue(dict, "startingCooldownSkipSeconds", 0f, required: true));
        ShieldSize = GetPrefixedIntValue(dict, "ShieldSize", 1, required: true);
        ShieldRadius = GetPrefixedIntValue(dict, "ShieldRadius", 1, required: true);
        DemonBonusDmg = GetPrefixedIntValue(dict, "demonBonusDmg", 1, required: true);
        WaterBuffDropAmount = GetPrefixedIntValue(dict, "waterBuffDropAmount", 1, required: true);
        EliteHumanChance = Convert.ToSingle(GetPrefixedValue(dict, "eliteHumanChance", 1f, required: true));
        BanditTruckMissionId = GetPrefixedIntValue(dict, "banditTruckMissionId", -1, required: true);
        BanditTruckAttackCooldown = GetPrefixedIntValue(dict, "banditTruckAttackCooldown", 3, required: true);
        RandomSpawnZombies = (string)GetPrefixedValue(dict, "randomSpawnZombies", string.Empty, required: true);
        // The boxed int default is fine here because Convert.ToSingle converts it, whereas a
        // direct float cast of a boxed int would throw.
        GrenaderGrenadeCooldownSeconds = Convert.ToSingle(GetPrefixedValue(dict, "grenaderGrenadeCooldownSeconds", 0, required: true));
        UnitFreezeDebuffTime = Convert.ToSingle(GetPrefixedValue(dict, "unitFreezeDebuffTime", 1, required: true));
        GrenaderGrenadeDamage = GetPrefixedIntValue(dict, "grenaderGrenadeDamage", 1, required: true);
        PsyPushSpeed = Convert.ToSingle(GetPrefixedValue(dict, "psyPushSpeed", 100, required: true));
        PsyMaxPushDistance = Convert.ToSingle(GetPrefixedValue(dict, "psyMaxPushDistance", 200, required: true));
        PsyPushForce = Convert.ToSingle(GetPrefixedValue(dict, "psyPushForce", 0.5f, required: true));
        // OnDeadConversion and SandWaveStorage read their own keys from the whole dictionary
        // rather than through this reader's prefixed lookups. Fresh objects are created on every
        // load and replace the previous ones.
        DeadConversion = new OnDeadConversion().Load(dict);
        // float.MaxValue passes through Convert.ToSingle unchanged.
        TimeToAutoHideWater = Convert.ToSingle(GetPrefixedValue(dict, "TimeToAutoHideWater", float.MaxValue, required: true));
        SandWaveData = new SandWaveStorage(dict);
        ImmortalTimeAfterResurrectSeconds = Convert.ToSingle(GetPrefixedValue(dict, "immortalTimeAfterResurrectSeconds", 0, required: true));
        RandomPushResist = Convert.ToSingle(GetPrefixedValue(dict, "randomPushResist", 0, required: true));
        AlienCopRestoreHP = GetPrefixedIntValue(dict, "alienCopRestoreHP", 0, required: true);
        BillManualShootTapRadius = GetPrefixedIntValue(dict, "billManualShootTapRadius", 1, required: true);
        InsectJumpDamage = GetPrefixedIntValue(dict, "insectJumpDamage", 0, required: true);
        // The raw value is turned into text with ToString before VectorExtensions.Parse, so a
        // non-string value is parsed from its string form.
        InsectJumpColliderSize = VectorExtensions.Parse(GetPrefixedValue(dict, "insectJumpColliderSize", string.Empty, required: true).ToString());
        // These three conversions pass CultureInfo.InvariantCulture, so a string such as "1.5"
        // parses with a dot separator whatever the device locale. The other float conversions
        // above do not.
        EggChargeCooldown = Convert.ToSingle(GetPrefixedValue(dict, "eggChargeCooldown", 0f, required: true), CultureInfo.InvariantCulture);
        TurretRechargeTime = Convert.ToSingle(GetPrefixedValue(dict, "turretRechargeTime", 0f, required: true), CultureInfo.InvariantCulture);
        TurretOnReloadDamage = GetPrefixedIntValue(dict, "turretOnReloadDamage", 0, required: true);
        GeneratorOnSpawnDamage = GetPrefixedIntValue(dict, "generatorOnSpawnDamage", 0, required: true);
        BuilderRunSelfDamage = GetPrefixedIntValue(dict, "builderRunSelfDamage", 0, required: true);
        BuilderRunSpecialSpeed = GetPrefixedIntValue(dict, "builderRunSpecialSpeed", 0, required: true);
        MedkitHealCount = GetPrefixedIntValue(dict, "medkitHealCount", 0, required: true);
        MedkitHealDelaySec = Convert.ToSingle(GetPrefixedValue(dict, "medkitHealDelaySec", 0f, required: true), CultureInfo.InvariantCulture);
        // Unlike the other integer settings, this goes through Convert.ToInt32, which rounds
        // fractional values to the nearest even integer: 15.5 becomes 16 and 14.5 becomes 14.
        PVPReplicsCooldown = Convert.ToInt32(GetPrefixedValue(dict, "PVPReplicsCooldown", 15, required: true));
        return true;
    }
}
