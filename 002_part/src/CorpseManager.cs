/// <summary>
/// Which dead units rise again.
/// </summary>
public static class CorpseManager
{
    /// <summary>
    /// Units that rise again at once where they fell; none in this build.
    /// </summary>
    public static bool InstantResurrecting(CreatureTemplate.CreatureType type)
    {
        return false;
    }

    /// <summary>
    /// The skeletons and the undead.
    /// </summary>
    public static bool IsUndead(CreatureTemplate.CreatureType type)
    {
        return type == CreatureTemplate.CreatureType.z_skeleton || type == CreatureTemplate.CreatureType.z_blackSkeleton
            || type == CreatureTemplate.CreatureType.z_skeletonMillitary || type == CreatureTemplate.CreatureType.z_skeletonSapper
            || type == CreatureTemplate.CreatureType.z_undead;
    }
}
