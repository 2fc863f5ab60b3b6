using System;
using Billing;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The promo's purchase: its button buys the active shop bundle through the store, and its label
/// shows the bundle's store price.
/// </summary>
public class APshopContentController
{
    private InitInfo info;
    private ProductId product;

    public void Init(InitInfo info)
    {
        this.info = info;
        info.BuyButton.onClick.AddListener(OnBuyButtonClicked);
    }

    /// <summary>
    /// The promo shows while its bundle is active, so the product is the active bundle's.
    /// </summary>
    public void Enabled()
    {
        product = StoreService.GetShopBundleProductId(Shop.Instance.ActiveShopBundle);
        StoreService.Instance.PriceReceived += OnPriceReceived;
        UpdatePrice();
    }

    public void Disabled()
    {
        StoreService.Instance.PriceReceived -= OnPriceReceived;
    }

    private void OnPriceReceived(ProductId productId)
    {
        if (productId == product)
        {
            UpdatePrice();
        }
    }

    /// <summary>
    /// "..." until the store answers.
    /// </summary>
    private void UpdatePrice()
    {
        info.PriceText.text = StoreService.Instance.GetPrice(product) ?? "...";
    }

    private void OnBuyButtonClicked()
    {
        StoreService.Instance.RequestPayment(product);
    }

    [Serializable]
    public class InitInfo
    {
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private TextV2 priceText;

        public Button BuyButton
        {
            get { return buyButton; }
        }

        public TextV2 PriceText
        {
            get { return priceText; }
        }
    }
}
