/// <summary>
/// Interim: stands in for the first-commit Aoe.cs, which comes with the area effects' issue. Only the
/// template names MolotovSpawner calls, as that file has them. Delete this file when Aoe.cs builds.
/// </summary>
public class Aoe
{
    public enum Template
    {
        None,
        RedBarrelExplosion,
        MolotovExplosion,
        SmallFireExplosion,
        NecromancerZone,
        FirefighterExplosion,
        SimpleDust,
        Freeze,
        GrenaderGrenadeExplosion,
        RedBarrelExplosionZeroLvl,
    }
}
