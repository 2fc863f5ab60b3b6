using System.Collections.Generic;

/// <summary>
/// The units on the battle field, which units pick their targets from.
/// </summary>
public class UnitRegister
{
    private readonly List<ICommonBehaviour> units = new List<ICommonBehaviour>();

    public IEnumerable<ICommonBehaviour> Units
    {
        get { return units; }
    }

    public void RegisterUnit(ICommonBehaviour unit)
    {
        if (!units.Contains(unit))
        {
            units.Add(unit);
        }
    }

    public void UnregisterUnit(ICommonBehaviour unit)
    {
        units.Remove(unit);
    }
}
