using UnityEngine;

/// <summary>
/// The icon of an item picked up in battle, with its count; it cracks, then hides (times in ms).
/// </summary>
public class FxEarnedItem : MonoBehaviour
{
    [SerializeField] private TextV2 text;

    public string ItemName { get; set; }
    public int ItemCount { get; set; }
    public int CrackLifeTime { get; set; }
    public int HidingLifeTime { get; set; }

    private void Start()
    {
        text.text = LocalizationManager.Instance.Get("item." + ItemName) + " x" + ItemCount;
        Destroy(gameObject, (CrackLifeTime + HidingLifeTime) / 1000f);
    }
}
