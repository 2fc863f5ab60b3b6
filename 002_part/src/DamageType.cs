/// <summary>
/// Kinds of damage, passed to attacks such as the explosion's.
/// </summary>
public enum DamageType
{
    None = 0,
    Melee,
    Range,
    Fire,
    Poison,
    Explosion
}
