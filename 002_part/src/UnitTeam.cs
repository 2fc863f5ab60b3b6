/// <summary>
/// A unit's side; UnitTargeter targets only units whose team differs from its own.
/// </summary>
public enum UnitTeam
{
    None = 0,
    Left,
    Right,
    Neutral
}
