using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Runs the action after delay seconds, as a coroutine of the behaviour.
    /// </summary>
    public static Coroutine CallAfter(this MonoBehaviour behaviour, float delay, Action action)
    {
        return behaviour.StartCoroutine(CoCallAfter(delay, action));
    }

    private static IEnumerator CoCallAfter(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
