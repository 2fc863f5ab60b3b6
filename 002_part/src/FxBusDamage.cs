using UnityEngine;

/// <summary>
/// A flash on the bus (the minigun's muzzle, a hit): one effect instance at the point each Spawn.
/// </summary>
public class FxBusDamage : MonoBehaviour
{
    [SerializeField] private GameObject fxPrefab;
    [SerializeField] private float lifeTime = 0.5f;

    public void Spawn()
    {
        var fx = Instantiate(fxPrefab, transform.position, Quaternion.identity);
        Destroy(fx, lifeTime);
    }
}
