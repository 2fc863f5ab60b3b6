using UnityEngine;

/// <summary>
/// A team's base on the battle field (the player's bus, the enemy's lair): the other team's units
/// attack it, and the battle ends when its health is gone.
/// </summary>
public class BaseBehaviour : CommonBehaviour
{
    public HealthPoints HealthPoints { get; private set; }

    public override CreatureTemplate.CreatureType CreatureType
    {
        get { return Team == UnitTeam.Left ? CreatureTemplate.CreatureType.h_base : CreatureTemplate.CreatureType.z_base; }
    }

    public override bool IsDead
    {
        get { return HealthPoints.IsEmpty; }
    }

    public void Init(UnitTeam team, int hp)
    {
        Team = team;
        Type = UnitType.Base;
        HealthPoints = new HealthPoints(hp, 0);
        GameController.Instance.UnitRegister.RegisterUnit(this);
    }

    /// <summary>
    /// True when the hit destroyed the base.
    /// </summary>
    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        if (IsDead)
        {
            return false;
        }
        HealthPoints.Subtract(damage);
        if (IsDead)
        {
            GameController.Instance.UnitRegister.UnregisterUnit(this);
            return true;
        }
        return false;
    }
}
