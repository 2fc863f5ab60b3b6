using UnityEngine;

/// <summary>
/// The base of everything on the battle field that can be targeted and hit.
/// </summary>
public abstract class CommonBehaviour : MonoBehaviour, ICommonBehaviour
{
    /// <summary>
    /// The player's units are the heroes.
    /// </summary>
    public static class Types
    {
        public const UnitType Hero = UnitType.Human;
    }

    public UnitTeam Team { get; protected set; }
    public UnitType Type { get; protected set; }
    public abstract CreatureTemplate.CreatureType CreatureType { get; }
    public abstract bool IsDead { get; }

    public Vector3 XYZ
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public Vector2 XZ
    {
        get { return new Vector2(XYZ.x, XYZ.z); }
    }

    public virtual bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        return false;
    }

    public virtual void Heal(int healValue)
    {
    }
}
