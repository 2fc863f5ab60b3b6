/*
 * Holds one creature's configured stats and the static tables around them: the CreatureType id
 * space split into numbered blocks, the mapping from id to behaviour class, and parsing of ids,
 * buy conditions and costs. Per-battle units copy from a template rather than changing it.
 * TryGetBehaviourType consults the explicit table first, then falls back by creature category,
 * looking up the template through UnitsManager for humans and bandits. GetUpgradeableValue exposes
 * the template's base numbers that upgrades build on.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Object = System.Object;

public class CreatureTemplate
{
    /// <summary>
    /// Explicit behaviour classes per id; several ids share one class, and ids missing here fall
    /// through to the category defaults in TryGetBehaviourType.
    /// </summary>
    private static readonly Dictionary<CreatureType, Type> Behaviours = new Dictionary<CreatureType, Type>()
    {
        { CreatureType.h_charlotte, typeof (Charlotte) },
        { CreatureType.h_flamethrower, typeof (FlamethrowerBehaviour) },
        { CreatureType.h_soldierCap, typeof (SoldierCapBehaviour) },
        { CreatureType.h_medic, typeof (MedicBehaviour) },
        { CreatureType.h_grenader, typeof (GrenaderBehaviour) },
        { CreatureType.h_saw, typeof (SawBehaviour) },
        { CreatureType.h_mechanic, typeof (MechanicBehaviour) },
        { CreatureType.h_judi, typeof (DodgeableBehaviour) },
        { CreatureType.h_hero, typeof (DodgeableBehaviour) },
        { CreatureType.z_witch, typeof (WitchBehaviour) },
        { CreatureType.z_boomer, typeof (BoomerBehaviour) },
        { CreatureType.z_boss, typeof (BossBehaviour) },
        { CreatureType.z_megavolt, typeof (MegavoltBehaviour) },
        { CreatureType.z_smoker, typeof (SmokerBehaviour) },
        { CreatureType.z_kamikaze, typeof (KamikazeBehaviour) },
        { CreatureType.z_yellowFat, typeof (YellowFatBehaviour) },
        { CreatureType.z_shielder, typeof (ShielderBehaviour) },
        { CreatureType.z_demon, typeof (DemonBehaviour) },
        { CreatureType.z_cop, typeof (CopBehaviour) },
        { CreatureType.z_undead, typeof (UndeadBehaviour) },
        { CreatureType.z_necromancer, typeof (NecromancerBehaviour) },
        { CreatureType.z_naked, typeof (PukeBehaviour) },
        { CreatureType.z_puke, typeof (PukeBehaviour) },
        { CreatureType.z_freehugs, typeof (TutorialZombieBehaviour) },
        { CreatureType.z_dog, typeof (DogBehaviour) },
        { CreatureType.z_psy, typeof (PsyBehaviour) },
        { CreatureType.z_preAlien, typeof (PreAlienBehaviour) },
        { CreatureType.z_putrid, typeof (PutridBehaviour) },
        { CreatureType.z_sphere, typeof (SphereBehaviour) },
        { CreatureType.z_alienCop, typeof (AlienCopBehaviour) },
        { CreatureType.z_insect, typeof (InsectBehaviour) },
        { CreatureType.z_egg, typeof (EggBehaviour) },
        { CreatureType.z_preEgg, typeof (PreEggBehaviour) },
        { CreatureType.z_chopper, typeof (ChopperBehaviour) },
        { CreatureType.z_builderRun, typeof (BuilderRunBehaviour) },
        { CreatureType.z_soldier, typeof (UndeadBehaviour) },
        { CreatureType.b_crazy, typeof (ZombieBehaviour) }
    };
    
    /// <summary>
    /// Only resist, melee damage, morale params and poison damage get defaults. Weapon stays null,
    /// which is what marks a melee unit through IsMeleeUnit, and Cost, BuyCondition, PushInfo and
    /// Freeze stay null until set.
    /// </summary>
    public CreatureTemplate()
    {
        DamageResist = new DamageResist();
        MeleeDamage = new Damage(DamageType.Melee, 0, 0f);
        MoraleV2 = new MoraleV2Params();
        PoisonDamage = new Damage(DamageType.Poison, 0, 0f);
    }

    /// <summary>
    /// Walks every enum block from its first real member up to, but not including, its End marker,
    /// so None and the Begin markers are skipped; for example, the items block yields 101 through
    /// 109. A member added just before an End marker is picked up without other changes.
    /// </summary>
    public static IEnumerable<CreatureType> AllUnitIds
    {
        get
        {
            // HumanPeopleBegin/End
            for (var id = CreatureType.h_naked; id < CreatureType.HumanPeopleEnd; ++id)
            {
                yield return id;
            }
            // HumanItemsBegin/End
            for (var id = CreatureType.item_barrel; id < CreatureType.HumanItemsEnd; ++id)
            {
                yield return id;
            }
            // ZombiesBegin/End
            for (var id = CreatureType.z_naked; id < CreatureType.ZombiesEnd; ++id)
            {
                yield return id;
            }
            // BanditsBegin/End
            for (var id = CreatureType.b_naked; id < CreatureType.BanditsEnd; ++id)
            {
                yield return id;
            }
            // SpecialHumansBegin/End
            for (var id = CreatureType.h_bill; id < CreatureType.SpecialHumansEnd; ++id)
            {
                yield return id;
            }
            // UncollectibleHumansBegin/End
            for (var id = CreatureType.h_glenn2; id < CreatureType.UnCollectibleHumansEnd; ++id)
            {
                yield return id;
            }
        }
    }

    public CreatureType UnitId { get; set; }
    public CostInfo Cost { get; set; }
    public TimeSpan Cooldown { get; set; }
    public int PresentationOrderId { get; set; }
    public UnitBuyCondition BuyCondition { get; set; }
    public int PlayerRank { get; set; }
    public int MaxHP { get; set; }
    public int MaxShield { get; set; }
    public DamageResist DamageResist { get; set; }
    public float PushResist { get; set; }
    public Damage MeleeDamage { get; set; }
    public Damage PoisonDamage { get; set; }

    public Weapon Weapon { get; set; }
    public float SpawnShift { get; set; }
    public int SpecialActionProbability { get; set; }

    private int moveSpeedVisual;
    public int MoveSpeedVisual
    {
        get { return moveSpeedVisual; }
        // Rejects negative speeds with an exception naming the value and the unit id as set so
        // far.
        set
        {
            if (value < 0)
            {
                throw new UnityException(string.Format("Speed is negative {0} {1}", value, UnitId));
            }
            moveSpeedVisual = value;
        }
    }

    public float AoeRadius { get; set; }
    public float AoeHalfRadiusZ { get; set; }
    public int Agility { get; set; }
    public int Aggression { get; set; }
    public int IdleCount { get; set; }
    public MoraleV2Params MoraleV2 { get; set; }
    public int Noise { get; set; }
    /// <summary>
    /// Adds ten times the crit chance to agility, halves the sum, and rounds half up by adding 0.5
    /// before truncating: crit 0.3 with agility 4 gives 3.5 + 0.5 = 4.0, so 4; agility 5 gives 4.0
    /// + 0.5 = 4.5, truncated to 4 as well.
    /// </summary>
    public int Fortune => (int) ((MeleeDamage.CritChance * 10 + Agility) * 0.5f + 0.5f);
    public PushInfo PushInfo { get; set; }
    public Dictionary<DamageType, int> Freeze { get; set; }
    public bool IsMeleeUnit => Weapon == null;

    /// <summary>
    /// Morale settings; of these, CreatureInstance reads only InitialMoral, as the unit's starting
    /// morale.
    /// </summary>
    public class MoraleV2Params
    {
        public MoraleV2Params()
        {
        }

        public int InitialMoral { get; set; }
        public int BDMoral { get; set; }
        public int MoralDistanceForward { get; set; }
        public int MoralDistanceBack { get; set; }
        public float AggressionPenalty { get; set; }
        public float AgilityPenalty { get; set; }
    }

    /// <summary>
    /// Pairs a currency with the amount of it tied to unlocking the unit.
    /// </summary>
    public class UnitBuyCondition
    {
        public UnitBuyCondition(InGameCurrencies currency, int amount)
        {
            this.currency = currency;
            this.amount = amount;
        }

        public int Amount { get { return amount; } }
        public InGameCurrencies Currency { get { return currency; } }

        /// <summary>
        /// Checks currencies in MoneyManager.AllCurrencies order for a key made of "unlock" plus
        /// the currency name and returns the first match, converting its value with
        /// Convert.ToInt32; returns null when no such key exists.
        /// </summary>
        public static UnitBuyCondition Parse(IDictionary<string, object> dict)
        {
            foreach (InGameCurrencies currency in MoneyManager.AllCurrencies)
            {
                object value;
                if (dict.TryGetValue("unlock" + currency, out value))
                {
                    return new UnitBuyCondition(currency, Convert.ToInt32(value));
                }
            }
            return null;
        }

        private InGameCurrencies currency;
        private int amount;
    }

    /// <summary>
    /// A price in exactly one resource, water or rage.
    /// </summary>
    public class CostInfo
    {
        public CostInfo(int waterCost, int rageCost)
        {
            // Requires exactly one non-zero cost: (5, 0) and (0, 3) pass, while (0, 0) and (5, 3)
            // throw.
            if ((waterCost != 0) == (rageCost != 0))
            {
                throw new InvalidOperationException();
            }
            Water = waterCost;
            Rage = rageCost;
        }

        /// <summary>
        /// Sets only the field matching the resource; the other stays zero.
        /// </summary>
        public CostInfo(WaterManager.Resource resource, int amount)
        {
            switch (resource)
            {
                case WaterManager.Resource.Water:
                    Water = amount;
                    break;
                case WaterManager.Resource.Rage:
                    Rage = amount;
                    break;
            }
        }

        public int Water { get; private set; }
        public int Rage { get; private set; }
        /// <summary>
        /// Both getters treat a non-zero Water as the chosen resource and fall back to Rage
        /// otherwise.
        /// </summary>
        public int Amount { get { return Water != 0 ? Water : Rage; } }
        public WaterManager.Resource Resource { get { return Water != 0 ? WaterManager.Resource.Water : WaterManager.Resource.Rage; } }
    }

    public enum CreatureGender
    {
        None = 0,
        Male,
        Female,
    }

    /// <summary>
    /// Ids are grouped in blocks based at 0, 100, 200, 300, 400 and 500. Each Begin marker fixes
    /// its block's base, so the block's first member is base plus one, and each End marker sits one
    /// past the last member and serves as the exclusive bound in AllUnitIds. HumanPeopleBegin
    /// shares 0 with None, so h_naked is 1.
    /// </summary>
    public enum CreatureType
    {
        None = 0,

        // HUMAN PEOPLE
        HumanPeopleBegin = 0,
        h_naked,
        h_farmer,
        h_charlotte,
        h_builder,
        h_carlos,
        h_omon,
        h_sheriff,
        h_chopper,
        h_policeman,
        h_base,
        h_cop,
        h_welder,
        h_puke,
        h_cheechmarin,
        h_glenn,
        h_firefighter,
        h_flamethrower,
        h_jailer,
        h_jailerrifle,
        h_ballisticShielder,
        h_soldierCap,
        h_medic,
        h_judi,
        h_grenader,
        h_saw,
        h_guard,
        h_sonya,
        h_berserker,
        h_mechanic,
        h_sniper,
        h_lester,
        h_hero,
        h_heavyGuard,
        HumanPeopleEnd,
        // HUMAN PEOPLE END

        // HUMAN ITEMS
        HumanItemsBegin = 100,
        item_barrel,
        item_medkit,
        item_generator,
        item_red_barrel,
        item_bomb,
        item_molotov,
        item_nitrogen,
        item_grenade,
        item_turret,
        HumanItemsEnd,
        // HUMAN ITEMS END

        // ZOMBIES
        ZombiesBegin = 200,
        z_naked,
        z_nakedRun,
        z_puke,
        z_cop,
        z_boomer,
        z_hunter,
        z_builder,
        z_witch,
        z_skeleton,
        z_smoker,
        z_base,
        z_yellow,
        z_boss,
        z_soldierfat,
        z_bulletproof,
        z_cheechmarin,
        z_copsmall,
        z_megavolt,
        z_blackSkeleton,
        z_kamikaze,
        z_yellowFat,
        z_shielder,
        z_demon,
        z_firefighter,
        z_skeletonMillitary,
        z_undead,
        z_necromancer,
        z_paramedic,
        z_freehugs,
        z_dog,
        z_chinese,
        z_girl,
        z_chineseExpl,
        z_monk,
        z_rotten,
        z_psy,
        z_preAlien,
        z_skeletonSapper,
        z_putrid,
        z_sphere,
        z_offal,
        z_alienNaked,
        z_alienNakedRun,
        z_alienCop,
        z_insect,
        z_egg,
        z_preEgg,
        z_pumpkinNaked,
        z_pumpkinNakedRun,
        z_chopper,
        z_swat,
        z_builderRun,
        z_soldier,
        z_xmasCop,
        z_xmasNaked,
        z_xmasNakedRun,
        z_xmasGirl,
        z_heavyGuard,
        ZombiesEnd,
        // ZOMBIES END

        // BANDITS
        BanditsBegin = 300,
        b_naked,
        b_farmer,
        b_builder,
        b_cap,
        b_crazy,
        b_biker,
        BanditsEnd,
        // BANDITS END

        // SPECIAL HUMANS
        SpecialHumansBegin = 400,
        h_bill,
        b_bill,
        SpecialHumansEnd,

        // SPECIAL HUMANS END

        // UNCOLLECTIBLE HUMANS
        UncollectibleHumansBegin = 500,
        h_glenn2,
        h_heavyGuard2,
        UnCollectibleHumansEnd
        // UNCOLLECTIBLE HUMANS END
    }

    /// <summary>
    /// Parses a case-sensitive enum name. On an ArgumentException, which includes the
    /// ArgumentNullException thrown for a null string, it sets None, logs a warning with the
    /// exception text if asked, and returns false.
    /// </summary>
    public static bool ParseUnit(string s, out CreatureType unit, bool warnIfFailed = true)
    {
        try
        {
            unit = (CreatureType) Enum.Parse(typeof (CreatureType), s, false);
        }
        catch (ArgumentException e)
        {
            unit = CreatureType.None;
            if (warnIfFailed)
            {
                Debug.LogWarning(s + " " + e.Message + e.StackTrace);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Quiet variant that returns None when parsing fails.
    /// </summary>
    public static CreatureType ParseUnit(string s)
    {
        CreatureType res;
        ParseUnit(s, out res, false);
        return res;
    }

    /// <summary>
    /// Resolution order: the explicit Behaviours table, then ZombieBehaviour for any zombie id,
    /// then, for human people and bandits, HumanRangeBehaviour or HumanBehaviour depending on
    /// whether the loaded template has a weapon. A human or bandit with no template in
    /// UnitsManager, and any id outside these groups, returns false with a null type. For example,
    /// b_crazy is found in the table, while b_farmer goes to the template check.
    /// </summary>
    public static bool TryGetBehaviourType(out Type behaviour, CreatureType enumType)
    {
        if (Behaviours.TryGetValue(enumType, out behaviour))
        {
            return true;
        }
        
        if (UnitsManager.IsZombie(enumType))
        {
            behaviour = typeof(ZombieBehaviour);
            return true;
        }

        if (UnitsManager.IsHumanPerson(enumType) || UnitsManager.IsBandit(enumType))
        {
            var creature = UnitsManager.Instance.GetCreature(enumType);
            if (creature == null)
            {
                behaviour = null;
                return false;
            }
            var hasGun = creature.Weapon != null;
            behaviour = hasGun ? typeof(HumanRangeBehaviour) : typeof(HumanBehaviour);
            return true;
        }

        behaviour = null;
        return false;
    }

    /// <summary>
    /// Keeps the sprite's local x, sets its y to the negated foot offset and its z to the z offset,
    /// both from CreaturesOffsets.
    /// </summary>
    public static void ApplyAnimOffsetY(CreatureType creatureType, Transform spriteTransform)
    {
        var pos = spriteTransform.localPosition;
        float y, z;
        CreaturesOffsets.GetFootOffsetY(creatureType, out y, out z);
        pos.y = -y;
        pos.z = z;
        spriteTransform.localPosition = pos;
    }

    /// <summary>
    /// Returns the template's base number for an upgrade kind; Ranged is 0 for melee units, and an
    /// unhandled kind throws.
    /// </summary>
    public int GetUpgradeableValue(UnitUpgradeManager.UpgradeType upgradeType)
    {
        switch (upgradeType)
        {
            case UnitUpgradeManager.UpgradeType.Health: return MaxHP;
            case UnitUpgradeManager.UpgradeType.Melee: return MeleeDamage.Value;
            case UnitUpgradeManager.UpgradeType.Ranged: return Weapon == null ? 0 : Weapon.Damage.Value;
            case UnitUpgradeManager.UpgradeType.Speed: return MoveSpeedVisual;
            case UnitUpgradeManager.UpgradeType.Fortune: return Fortune;
        }
        throw new UnityException(upgradeType.ToString());
    }
}
