/// <summary>
/// The bonus a unit got at random for this life.
/// </summary>
public class UnitRandomizer
{
    public enum Bonus
    {
        None = 0
    }

    private UnitRandomizer(CommonUnitBehaviour unit)
    {
        Unit = unit;
    }

    public CommonUnitBehaviour Unit { get; private set; }
    public Bonus CurrentBonus { get; private set; }

    public static UnitRandomizer Create(CommonUnitBehaviour unit)
    {
        return new UnitRandomizer(unit);
    }

    public void ChangeCurrentBonus(Bonus bonus)
    {
        CurrentBonus = bonus;
    }
}
