/*
 * Snapshots a unit's changeable combat stats so temporary effects can be undone: Save copies
 * aggression, agility, speed, melee damage and crit, melee zone and the freeze-resist flag, and
 * Restore writes them back. Restore before any Save writes zeros and false.
 */
using DG.Tweening;
using UnityEngine;

public class UnitState
{
    public UnitState()
    {
    }

    public void Save(CommonUnitBehaviour unit)
    {
        CreatureInstance creature = unit.Creature;
        UnitTargeter targeter = unit.Targeter;
        restoreAgression = creature.Aggression;
        restoreAgility = creature.Agility;
        restoreMovePPS = creature.MoveSpeedPPS;
        restoreDamage = creature.MeleeDamage.Value;
        restoreCrit = creature.MeleeDamage.CritChance;
        restoreMeleeZoneX = targeter.MeleeZoneX;
        restoreMeleeZoneZ = targeter.MeleeZoneZ;
        restoreHaveResistForFreezeDebuff = unit.HaveResistForFreezeDebuff;
    }

    public void Restore(CommonUnitBehaviour unit)
    {
        CreatureInstance creature = unit.Creature;
        UnitTargeter targeter = unit.Targeter;
        creature.Aggression = restoreAgression;
        creature.Agility = restoreAgility;
        creature.MoveSpeedPPS = restoreMovePPS;
        // Runs after MoveSpeedPPS is restored, so the animator gets the restored speed, not the
        // changed one.
        unit.BattleUnit.AnimatorMovePPS = unit.Creature.MoveSpeedPPS;
        creature.MeleeDamage.Value = restoreDamage;
        creature.MeleeDamage.CritChance = restoreCrit;
        targeter.MeleeZoneX = restoreMeleeZoneX;
        targeter.MeleeZoneZ = restoreMeleeZoneZ;
        unit.HaveResistForFreezeDebuff = restoreHaveResistForFreezeDebuff;
    }
    
    private int restoreAgression;
    private int restoreAgility;
    private float restoreMovePPS;
    private int restoreDamage;
    private float restoreCrit;
    private float restoreMeleeZoneX;
    private float restoreMeleeZoneZ;
    private bool restoreHaveResistForFreezeDebuff;
}
