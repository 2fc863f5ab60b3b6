/// <summary>
/// Achievements that AchievementService counts progress for.
/// </summary>
public enum Achievement
{
    Win3Stars,
    UseXRay,
    OpenMilitaryPack,
    Freeze3Zombies,
    KillUndeadMolotov
}
