/*
 * Shakes by moving the camera's local position to a random offset each frame for a while, then
 * putting it back. The shaking field holds the one running shake.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The battle camera: it shakes on shots and ground hits.
/// </summary>
public class CameraController : MonoBehaviour
{
    private const float BulletShotDuration = 0.1f;
    private const float BulletShotStrength = 2f;
    private const float GroundHitStrength = 4f;

    private Coroutine shaking;

    public void ShakeOnBulletShot()
    {
        // A bullet shot neither interrupts nor stacks on a running shake.
        if (shaking != null)
        {
            return;
        }
        shaking = StartCoroutine(CoShake(BulletShotDuration, BulletShotStrength));
    }

    /// <summary>
    /// A ground hit's shake replaces a running one.
    /// </summary>
    public void ShakeOnGroundHit(float duration)
    {
        if (shaking != null)
        {
            StopCoroutine(shaking);
        }
        shaking = StartCoroutine(CoShake(duration, GroundHitStrength));
    }

    private IEnumerator CoShake(float duration, float strength)
    {
        Vector3 origin = transform.localPosition;
        float end = Time.time + duration;
        while (Time.time < end)
        {
            // The offset lies in the XY plane, up to strength units away, e.g. up to 2 for a
            // bullet shot.
            transform.localPosition = origin + (Vector3)(Random.insideUnitCircle * strength);
            yield return null;
        }
        transform.localPosition = origin;
        // Clearing it lets the next bullet shot start a shake.
        shaking = null;
    }
}
