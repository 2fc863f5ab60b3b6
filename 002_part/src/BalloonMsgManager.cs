using UnityEngine;

/// <summary>
/// Spawns the map's balloon messages from its prefab.
/// </summary>
public class BalloonMsgManager : MonoBehaviour
{
    [SerializeField]
    private BalloonMessage prefab;

    /// <summary>
    /// The balloon is placed at the target with its arrow at the corner; with autoClose it closes
    /// itself after lifeTime seconds.
    /// </summary>
    public BalloonMessage SpawnBalloon(string message, Transform target, Corners.CornerType corner, bool autoClose, float lifeTime)
    {
        var balloon = Instantiate(prefab, target, false);
        balloon.gameObject.SetActive(true);
        balloon.Init(message);
        if (autoClose)
        {
            balloon.CallAfter(lifeTime, () => balloon.Close());
        }
        return balloon;
    }
}
