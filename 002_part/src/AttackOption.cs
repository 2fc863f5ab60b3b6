/// <summary>
/// Keys of the per-hit settings that an AttackOptions instance stores.
/// </summary>
public enum AttackOption
{
    Critical,
    DenySpawnDamageEffect,
    PlaySound,
    DamagePastShield
}
