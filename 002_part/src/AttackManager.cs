/// <summary>
/// Deals one hit to a target. True when the hit killed it.
/// </summary>
public static class AttackManager
{
    public static bool DoAttack(ICommonBehaviour dealer, ICommonBehaviour target, int damage, DamageType damageType, int directionX)
    {
        return DoAttack(dealer, target, damage, damageType, directionX, new AttackOptions());
    }

    public static bool DoAttack(ICommonBehaviour dealer, ICommonBehaviour target, int damage, DamageType damageType, int directionX, AttackOptions options)
    {
        return target.Attacked(dealer, damage, damageType, directionX, options);
    }
}
