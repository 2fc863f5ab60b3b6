using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene's touch input: the touches the device reported that the scene has not handled yet.
/// </summary>
public class InputModule : MonoBehaviour
{
    private readonly Queue<Vector2> touchQueue = new Queue<Vector2>();

    /// <summary>
    /// Drops the touches not handled yet, so a touch made before a menu appeared or went is not
    /// handled by what is on the screen now.
    /// </summary>
    public void ClearTouchQueue()
    {
        touchQueue.Clear();
    }
}
