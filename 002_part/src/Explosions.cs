using UnityEngine;

/// <summary>
/// The battle scene's explosion prefabs.
/// </summary>
public class Explosions : MonoBehaviour
{
    [SerializeField] private DamageExplosion damageExplosion;

    public DamageExplosion DamageExplosion
    {
        get { return damageExplosion; }
    }
}
