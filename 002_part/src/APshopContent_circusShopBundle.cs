/*
 * Fills the circus bundle promo panel's five text fields with localized strings each time the
 * panel is enabled, after the base shop-content enable logic has run.
 */
using UnityEngine;

public class APshopContent_circusShopBundle : AssistantPackShopContent
{
    [SerializeField]
    private TextV2 topTitle;
    [SerializeField]
    private TextV2 labelTitle;
    [SerializeField]
    private TextV2 labelDescription;
    [SerializeField]
    private TextV2 labelUnits;
    [SerializeField]
    private TextV2 labelSkin;

    protected override void OnEnable()
    {
        // The base enable runs first. The texts are fetched again on every enable rather than
        // cached, so they follow the current language.
        base.OnEnable();
        this.topTitle.text = LocalizationManager.Instance.Get("gui.menu.shop.content.circusBundle.topTitle");
        this.labelTitle.text = LocalizationManager.Instance.Get("gui.menu.shop.content.circusBundle.title");
        this.labelDescription.text = LocalizationManager.Instance.Get("gui.menu.shop.content.circusBundle.description");
        this.labelUnits.text = LocalizationManager.Instance.Get("gui.menu.shop.content.circusBundle.unitsWord");
        this.labelSkin.text = LocalizationManager.Instance.Get("gui.menu.shop.content.circusBundle.skinText");
    }
}
