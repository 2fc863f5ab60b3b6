/// <summary>
/// The car ids; Bus1 is the only one listed.
/// </summary>
public enum CarId
{
    Bus1
}
