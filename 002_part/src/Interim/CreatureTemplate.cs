using System;
using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit CreatureTemplate.cs, which stays out of the build until the
/// battle units it names are written. Only the unit ids and ParseUnit, as that file has them. Delete
/// this file when CreatureTemplate.cs builds.
/// </summary>
public class CreatureTemplate
{
    /// <summary>
    /// Each group starts at a fixed base (0, 100, 200 and so on), and its first member is base + 1.
    /// A group holds at most 98 members before its End marker reaches the next group's base.
    /// HumanPeopleBegin shares the value 0 with None.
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
    /// Matching is case-sensitive. A numeric string parses even if it names no member. On failure
    /// the result is None and false is returned.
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
}
