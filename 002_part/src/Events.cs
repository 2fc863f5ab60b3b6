/*
 * A single shared instance through which code raises, and listeners receive, the event of a unit
 * taking fatal damage.
 */
using System;

/// <summary>
/// Battle events others listen to.
/// </summary>
public class Events
{
    private static readonly Events instance = new Events();

    public static Events Instance
    {
        get { return instance; }
    }

    public event Action<CommonUnitBehaviour> UnitReceivedFatalDamage = delegate { };

    public void RaiseUnitReceivedFatalDamage(CommonUnitBehaviour unit)
    {
        UnitReceivedFatalDamage(unit);
    }
}
