using UnityEngine;

/// <summary>
/// A battle UI element over a unit or object.
/// </summary>
public class BaseBattleUI : MonoBehaviour
{
    protected void Hide()
    {
        gameObject.SetActive(false);
    }
}
