using UnityEngine;

/// <summary>
/// While enabled, the graphics under it draw with the replacement (grayed) material.
/// </summary>
public class MaterialGroupReplacer : MonoBehaviour
{
}
