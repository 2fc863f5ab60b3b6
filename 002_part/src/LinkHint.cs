using UnityEngine;

/// <summary>
/// A hint under a menu that links to another part of the game.
/// </summary>
public class LinkHint : MonoBehaviour
{
    [SerializeField] private TextV2 text;

    public enum HintCategory
    {
        victory
    }

    public void Init(string hintDataType)
    {
        text.text = LocalizationManager.Instance.Get("tip." + hintDataType);
    }
}
