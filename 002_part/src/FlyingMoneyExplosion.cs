using UnityEngine;

/// <summary>
/// The burst of money shown when a pack opens; its particles are art only.
/// </summary>
public class FlyingMoneyExplosion : MonoBehaviour
{
}
