/*
 * Component that tags its transform with one of the car layer kinds.
 */
using UnityEngine;

public class CarLayer : MonoBehaviour
{
    [SerializeField]
    private LayerType layer;

    public LayerType Type => layer;

    public enum LayerType
    {
        Parent = 0,
        Back,
        Middle,
        Front,
        NonJump,
    }
}
