using UnityEngine;

/// <summary>
/// The player's bus on the battle field.
/// </summary>
public class BattleBus : MonoBehaviour
{
    [SerializeField] private float halfLength = 60f;
    [SerializeField] private float halfWidth = 15f;

    public bool IsInsideBus(float x, float z)
    {
        Vector3 pos = transform.position;
        return Mathf.Abs(x - pos.x) <= halfLength && Mathf.Abs(z - pos.z) <= halfWidth;
    }
}
