using UnityEngine;

/// <summary>
/// Clips its children to its rect while enabled; the shop turns it on while a promo collapses.
/// </summary>
public class RectMask2DManual : MonoBehaviour
{
}
