/// <summary>
/// Keeps the burning zones that exist.
/// </summary>
public interface IFireZonesTracker
{
    void Track(AoeObject zone);
    void Untrack(AoeObject zone);
}
