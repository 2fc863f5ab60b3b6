/// <summary>
/// A unit's kind; the random minigun target pick never chooses a Base.
/// </summary>
public enum UnitType
{
    None = 0,
    Human,
    Zombie,
    Bandit,
    Base
}
