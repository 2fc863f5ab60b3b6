/*
 * Yield instructions shared so coroutines reuse one object instead of allocating each wait.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared yield instructions.
/// </summary>
public static class WaitFor
{
    public static readonly WaitForFixedUpdate FixedUpdate = new WaitForFixedUpdate();

    public static readonly WaitForSeconds Second = new WaitForSeconds(1f);

    public static IEnumerator Ever()
    {
        // Never ends: the coroutine resumes once per fixed update until stopped.
        while (true)
        {
            yield return FixedUpdate;
        }
    }
}
