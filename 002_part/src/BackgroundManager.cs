using UnityEngine;

/// <summary>
/// The battle's background: the road and the weather over it.
/// </summary>
public class BackgroundManager : MonoBehaviour
{
    [SerializeField] private SandEffect sandEffect;

    public SandEffect SandEffect
    {
        get { return sandEffect; }
    }
}
