using Billing;
using UnityEngine;

/// <summary>
/// Keeps a shop card up to date with its pack and buys it: a pack sold for money through the
/// store (its price as the store gives it), a pack sold for currency by paying its price.
/// </summary>
public class ShopCardRefresher : MonoBehaviour
{
    private QuestRewardCard card;
    private ShopUtils.ShopPacks packs;
    private int index;

    public void Init(QuestRewardCard card, Sprite image, ShopUtils.ShopPacks packs, int index)
    {
        this.card = card;
        this.packs = packs;
        this.index = index;
        card.Image.sprite = image;
        card.TextReward.text = QuestRewardSaveToString.SaveToString(packs.GetRewardByIndex(index));
        var iapPacks = packs as ShopUtils.IAPPacks;
        card.TextPrice.gameObject.SetActive(iapPacks != null);
        card.CostNameplate.gameObject.SetActive(iapPacks == null);
        if (iapPacks != null)
        {
            UpdateStorePrice();
        }
        else
        {
            var price = ((ShopUtils.PacksForCurrency)packs).GetPriceByIndex(index);
            card.CostNameplate.SetCost(price.CurrencyType, price.CurrencyAmount);
        }
    }

    private void OnEnable()
    {
        StoreService.Instance.PriceReceived += OnPriceReceived;
    }

    private void OnDisable()
    {
        StoreService.Instance.PriceReceived -= OnPriceReceived;
    }

    private void OnPriceReceived(ProductId productId)
    {
        var iapPacks = packs as ShopUtils.IAPPacks;
        if (iapPacks != null && iapPacks.GetProductIdByIndex(index) == productId)
        {
            UpdateStorePrice();
        }
    }

    /// <summary>
    /// "..." until the store answers.
    /// </summary>
    private void UpdateStorePrice()
    {
        card.TextPrice.text = StoreService.Instance.GetPrice(((ShopUtils.IAPPacks)packs).GetProductIdByIndex(index)) ?? "...";
    }

    /// <summary>
    /// A pack for currency is refused while the player can't pay its price.
    /// </summary>
    public void Buy()
    {
        var iapPacks = packs as ShopUtils.IAPPacks;
        if (iapPacks != null)
        {
            StoreService.Instance.RequestPayment(iapPacks.GetProductIdByIndex(index));
            return;
        }

        var price = ((ShopUtils.PacksForCurrency)packs).GetPriceByIndex(index);
        if (MoneyManager.Instance.CurrencyAmount(price.CurrencyType) < price.CurrencyAmount)
        {
            return;
        }
        MoneyManager.Instance.AddCurrency(price.CurrencyType, -price.CurrencyAmount);
        packs.GetRewardByIndex(index).Give(true, true);
    }
}
