using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trader's part of the shop (SellerManager's screen): the seller's slots, each bought for
/// coins, and the sell menu, where the player sells items from the inventory to the seller. The
/// slots show only once the seller is unlocked.
/// </summary>
public class TraderContent : MonoBehaviour
{
    [SerializeField]
    private TextV2 textMoneyLeft;
    [SerializeField]
    private RectTransform slotsHolder;
    [SerializeField]
    private Button prefabSlot;
    [SerializeField]
    private RectTransform sellMenu;
    [SerializeField]
    private Button prefabSellItem;

    private readonly List<Button> slots = new List<Button>();
    private readonly List<Button> sellItems = new List<Button>();
    private AssistantPackShopMenu menu;
    private RawImage craftRewardFade;
    private bool showSellMenu;

    public void Init(AssistantPackShopMenu menu, RawImage craftRewardFade, bool showSellMenu)
    {
        this.menu = menu;
        this.craftRewardFade = craftRewardFade;
        this.showSellMenu = showSellMenu;
    }

    /// <summary>
    /// A new day renews the slots first.
    /// </summary>
    public void OnShow()
    {
        SellerManager.Instance.CheckDateForGenerateSlots(ConfigAndDateLoader.Instance.NTPBasedDate);
        SellerManager.Instance.ItemsChanged += Refresh;
        SellerManager.Instance.TradesChanged += Refresh;
        slotsHolder.gameObject.SetActive(SellerManager.Instance.IsSellerUnlocked);
        while (slots.Count < SellerManager.Instance.SlotsToGenerate)
        {
            var slotId = slots.Count;
            var slot = Instantiate(prefabSlot, slotsHolder, false);
            slot.gameObject.SetActive(true);
            slot.onClick.AddListener(() => BuySlot(slotId));
            slots.Add(slot);
        }
        Refresh();
        if (showSellMenu)
        {
            OpenSellMenu();
        }
    }

    public void OnShowCompleted()
    {
        SellerManager.Instance.SetIsNewState(false);
    }

    public void OnHide()
    {
        SellerManager.Instance.ItemsChanged -= Refresh;
        SellerManager.Instance.TradesChanged -= Refresh;
        CloseSellMenu();
    }

    public void OpenSellMenu()
    {
        sellMenu.gameObject.SetActive(true);
        craftRewardFade.gameObject.SetActive(true);
        Refresh();
    }

    public void CloseSellMenu()
    {
        sellMenu.gameObject.SetActive(false);
        craftRewardFade.gameObject.SetActive(false);
    }

    /// <summary>
    /// A deleted slot hides; a slot at its sales cap can't be bought.
    /// </summary>
    private void Refresh()
    {
        var seller = SellerManager.Instance;
        textMoneyLeft.text = FxMoneyFormatter.FormatMoney(seller.MoneyLeft);
        for (int i = 0; i < slots.Count; i++)
        {
            var reward = seller.GetSellSlotInfo(i);
            slots[i].gameObject.SetActive(reward != null);
            if (reward == null)
            {
                continue;
            }
            slots[i].interactable = !seller.IsSellsLimitReached(i);
            slots[i].GetComponentInChildren<TextV2>().text = QuestRewardSaveToString.SaveToString(reward) + ": " + FxMoneyFormatter.FormatMoney(GetSlotPrice(i));
        }

        if (sellMenu.gameObject.activeSelf)
        {
            RefreshSellItems();
        }
    }

    /// <summary>
    /// One button an owned item, priced with the seller's repeat discount; an item the seller
    /// can't pay for can't be sold.
    /// </summary>
    private void RefreshSellItems()
    {
        foreach (var button in sellItems)
        {
            Destroy(button.gameObject);
        }
        sellItems.Clear();
        foreach (var inventoryItem in SellerManager.Instance.ItemsForSellToSeller)
        {
            var item = inventoryItem.Item;
            var price = SellerManager.Instance.GetBuyPrice(item.Id, item.BuyPrice);
            var button = Instantiate(prefabSellItem, sellMenu, false);
            button.gameObject.SetActive(true);
            button.interactable = !SellerManager.Instance.IsBuyLimitReachedForPrice(price);
            button.GetComponentInChildren<TextV2>().text = LocalizationManager.Instance.Get("item." + item.Id) + ": " + FxMoneyFormatter.FormatMoney(price);
            button.onClick.AddListener(() => SellItem(item));
            sellItems.Add(button);
        }
    }

    /// <summary>
    /// What a slot's contents are worth in coins: its items at their price and its prem at the
    /// shop's rate (the first coin pack's coins for its prem), raised by the slot's sales.
    /// </summary>
    private int GetSlotPrice(int slotId)
    {
        var reward = SellerManager.Instance.GetSellSlotInfo(slotId);
        var coinPack = Shop.Instance.ShopConfig.CoinPacks[0];
        var coinsPerPrem = coinPack.Reward.Currencies[InGameCurrencies.Coins] / coinPack.Price.Currencies[InGameCurrencies.Prem];
        var price = reward.Items.Sum(i => i.Key.BuyPrice * i.Value)
            + reward.Currencies[InGameCurrencies.Prem] * coinsPerPrem
            + reward.Currencies[InGameCurrencies.Coins];
        return SellerManager.Instance.GetSellPrice(slotId, price);
    }

    /// <summary>
    /// The coins go to the seller's budget. Too few coins scroll the shop to the gold pack that
    /// covers the price.
    /// </summary>
    private void BuySlot(int slotId)
    {
        var seller = SellerManager.Instance;
        if (seller.IsSellsLimitReached(slotId))
        {
            return;
        }
        var price = GetSlotPrice(slotId);
        if (MoneyManager.Instance.Coins < price)
        {
            menu.ScrollToGold(QuestReward.Parse("coins " + price));
            return;
        }
        MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, -price);
        seller.GiveMoneyToSeller(price, false);
        seller.GetSellSlotInfo(slotId).Give(true, true);
        seller.AddSellCount(slotId);
    }

    /// <summary>
    /// Refused with a warning when the seller's budget or buy count can't take it.
    /// </summary>
    private void SellItem(CollectableItem item)
    {
        var seller = SellerManager.Instance;
        var price = seller.GetBuyPrice(item.Id, item.BuyPrice);
        if (seller.IsBuyLimitReachedForPrice(price))
        {
            WarningMessageManager.Instance.ShowMessage(LocalizationManager.Instance.Get("gui.menu.shop.trader.warning.noMoney"));
            return;
        }
        ItemStorage.Instance.AddItem(item.Id, -1);
        MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, price);
        seller.AddSellerPurchase(item.Id, price);
    }
}
