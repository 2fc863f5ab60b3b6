using UnityEngine;

/// <summary>
/// The coins that fly to the currency bar; MenuManager places it from its prefab when first asked.
/// </summary>
public class FlyingMoney : MonoBehaviour
{
}
