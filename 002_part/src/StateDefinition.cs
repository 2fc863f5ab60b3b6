using System;
using System.Collections;

/// <summary>
/// A state of a unit's state loop: its id and the coroutine that runs it.
/// </summary>
public class StateDefinition
{
    public StateDefinition(int state, Func<IEnumerator> coroutine)
    {
        State = state;
        Coroutine = coroutine;
    }

    public int State { get; private set; }

    public Func<IEnumerator> Coroutine { get; private set; }
}
