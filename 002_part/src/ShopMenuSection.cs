using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A titled section of the shop holding a group of pack cards.
/// </summary>
public class ShopMenuSection : MonoBehaviour
{
    [SerializeField]
    private TextV2 title;
    [SerializeField]
    private LayoutGroup groupPanels;

    public LayoutGroup GroupPanels
    {
        get { return groupPanels; }
    }

    public void Init(SectionType sectionType)
    {
        title.text = LocalizationManager.Instance.Get("gui.menu.shop.section." + sectionType.ToString().ToLowerInvariant());
    }

    public enum SectionType
    {
        Boxes,
        Gold
    }
}
