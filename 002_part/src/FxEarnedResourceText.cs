using UnityEngine;

/// <summary>
/// The floating text of a resource picked up in battle: its amount.
/// </summary>
public class FxEarnedResourceText : MonoBehaviour
{
    [SerializeField] private TextV2 text;

    public int ResourceCount { get; set; }
    public BattleLoot.InBattleItemType ResourceType { get; set; }

    private void Start()
    {
        text.text = "+" + ResourceCount;
        Destroy(gameObject, 1f);
    }
}
