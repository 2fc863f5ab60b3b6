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
}
