/*
 * Builds a battle-time copy of a creature's stats from its template plus upgrade bonuses, cloning
 * the template's damage and weapon so in-battle changes leave the template untouched.
 */
using UnityEngine;
using System.Linq;

public class CreatureInstance
{
    public CreatureInstance(CreatureTemplate template, UnitUpgradeManager.BonusBattle bonus, bool resurrectedUnit = false)
    {
        // A null bonus is replaced with a new one so the bonus fields below can be read without
        // checks.
        if (bonus == null)
        {
            bonus = new UnitUpgradeManager.BonusBattle();
        }
        
        Template = template;
        
        var haveShield = UnitAbilitiesManager.Instance.GetAbilitiesForUnit(template).Any(ability => ability == UnitAbilitiesManager.AbilityId.Shield);
        // Resurrected units never get the shield, even if their ability list has it.
        var applyShield = haveShield && !resurrectedUnit;
        // bonus shield
        var shieldMax = applyShield ? template.MaxShield + bonus.Health : BattleParams.Instance.ShieldSize;
        // With applyShield the shield cap is the template shield plus the health bonus,
        // HealthPoints runs shield-only and is filled; otherwise the cap comes from BattleParams
        // and the shield starts empty. MillionHP replaces max HP with 1000000 and ignores the
        // bonus.
        HealthPoints = new HealthPoints(Settings.Instance.LocalSave.MillionHP ? 1000000 : template.MaxHP + bonus.Health, shieldMax, applyShield);
        if (applyShield)
        {
            HealthPoints.RestoreFullShield();
        }

        Morale = template.MoraleV2.InitialMoral;

        MeleeDamage = template.MeleeDamage.Clone();
        // bonus
        MeleeDamage.Value += bonus.MeleeDamage;
        MeleeDamage.CritChance += bonus.MeleeDamageCritChance;
        
        if (template.Weapon != null)
        {
            Weapon = template.Weapon.Clone();
            // range damage bonus
            Weapon.Damage.Value += bonus.RangedDamage;
        }

        // bonus
        MoveSpeedPPS = Mathf.Max(10, MoveSpeedVisualToBattle(template.MoveSpeedVisual + bonus.MoveSpeedVisual));
        Agility = template.Agility + bonus.Agility;
        Aggression = template.Aggression;
    }
    
    public CreatureTemplate Template { get; private set; }
    public HealthPoints HealthPoints { get; set; }
    public int Morale { get; set; }
    public Damage MeleeDamage { get; set; }
    public Weapon Weapon { get; set; }
    public float MoveSpeedPPS { get; set; }
    public int Agility { get; set; }
    public int Aggression { get; internal set; }

    /// <summary>
    /// Battle speed is five times the visual value, and the constructor floors it at 10: visual 1
    /// gives 5, raised to 10, while visual 3 gives 15.
    /// </summary>
    public static float MoveSpeedVisualToBattle(int moveSpeedVisual)
    {
        return moveSpeedVisual * 5;
    }
}
