using UnityEngine;

/// <summary>
/// Anything on the battle field that can be targeted and hit.
/// </summary>
public interface ICommonBehaviour
{
    UnitTeam Team { get; }
    UnitType Type { get; }
    CreatureTemplate.CreatureType CreatureType { get; }
    Vector3 XYZ { get; }
    Vector2 XZ { get; }
    bool IsDead { get; }

    /// <summary>
    /// True when the hit killed it.
    /// </summary>
    bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options);

    void Heal(int healValue);
}
