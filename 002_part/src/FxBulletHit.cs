using UnityEngine;

/// <summary>
/// Where a bullet hit: shown for its life time, then removed.
/// </summary>
public class FxBulletHit : MonoBehaviour
{
    [SerializeField] private float lifeTime = 0.5f;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
