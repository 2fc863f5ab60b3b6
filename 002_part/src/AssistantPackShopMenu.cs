/*
 * Builds the shop window as one vertical scroll group. Awake instantiates the trader content, the
 * promo-content holder, the open-cases section, a boxes section and a gold section, and fills the
 * last two with pack cards. Init stores an open state and an optional attempted spend, and Show
 * later uses them to decide where to scroll. OnEnable spawns or reuses the promo content that
 * matches the active shop bundle and subscribes to resume and bundle-bought events, which
 * OnDisable removes. Buying a bundle collapses that promo content with a tween, and animated
 * scrolls lock the menu and raise the FPS until they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Billing;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AssistantPackShopMenu : WindowMenu
{
    [SerializeField]
    private TextV2 caption;
    [SerializeField]
    private QuestRewardCard panelPrefab;
    [SerializeField]
    private List<Sprite> imagesBoxes;
    [SerializeField]
    private List<Sprite> goldImages;
    [SerializeField]
    private List<AssistantPackShopContent.ShopContent_relation> contentList;

    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform wideMask;
    [SerializeField]
    private VerticalLayoutGroup scrollGroup;

    /// <summary>
    /// Delay in seconds before CoHideContent starts collapsing the promo content; the next two
    /// fields give the collapse duration and its ease.
    /// </summary>
    [SerializeField]
    private float contentHideBeforeStart;
    [SerializeField]
    private float contentHideTimeHide;
    [SerializeField]
    private Ease contentHideEase;

    [SerializeField]
    private ShopMenuSection prefabShopMenuSection;
    [SerializeField]
    private RectTransform prefabContentHolder;
    [SerializeField]
    private TraderContent prefabTraderContent;
    [SerializeField]
    private OpenCasesSection prefabOpenCasesSection;
		
    /// <summary>
    /// True while the promo holder is active. OnEnable activates it only when a promotion is
    /// required, and CoHideContent and OnDisable deactivate it.
    /// </summary>
    public bool IsContentVisible { get { return promoContentHolder.gameObject.activeSelf; } }
    public TraderContent TraderContent
    {
        get;
        private set;
    }

    /// <summary>
    /// Set once TryOpenBox presents the box-opening menu and cleared by Show. Hide synchronizes
    /// only while it is set.
    /// </summary>
    private bool needSyncOnHide;
    [SerializeField]
    private RawImage craftRewardFade;
    /// <summary>
    /// Content type the active bundle needs. SpawnPromoContent compares it with its previous value
    /// to decide whether to replace spawnedContent, and CoHideContent resets it to none.
    /// </summary>
    private AssistantPackShopContent.ContentType requireContentType;
    private AssistantPackShopContent spawnedContent;
    private OpenState openState;
    private List<QuestRewardCard> currencyPanels = new List<QuestRewardCard>();
    private ShopMenuSection shopMenuCasesSection;
    private ShopMenuSection shopMenuGoldSection;
    private OpenCasesSection openCasesSection;
    private RectTransform promoContentHolder;
    private CanvasGroup contentCanvas;
    /// <summary>
    /// Spend passed to Init. Show uses it in the Coins state to pick a gold pack to highlight.
    /// </summary>
    private QuestReward attemptedSpendAmount;
    /// <summary>
    /// Pack list shown in the gold section. It is kept so that FindCurrencyPackIndex searches the
    /// same list that currencyPanels was built from.
    /// </summary>
    private ShopUtils.ShopPacks currencyPacks;

    protected override void Awake()
    {
        base.Awake();
        FullscreenCloseButtonClicked.AddListener(RaiseMenuClosed);
        // The order of these Instantiate calls fixes the sibling order inside the vertical layout:
        // trader, promo holder, open cases, boxes, then gold.
        this.TraderContent = Instantiate(prefabTraderContent, scrollGroup.transform, false);
        TraderContent.gameObject.SetActive(true);

        this.promoContentHolder = Instantiate(prefabContentHolder, this.scrollGroup.transform, false);
        this.contentCanvas = this.promoContentHolder.GetComponent<CanvasGroup>();
        this.openCasesSection = Instantiate(prefabOpenCasesSection, this.scrollGroup.transform, false);
        this.openCasesSection.ButtonOpenClicked = TryOpenBox;

        this.shopMenuCasesSection = Instantiate(prefabShopMenuSection, this.scrollGroup.transform, false);
        shopMenuCasesSection.Init(ShopMenuSection.SectionType.Boxes);
        SpawnShopPackPanels(Shop.Instance.LegendaryBoxesForIAP, shopMenuCasesSection.GroupPanels, this.imagesBoxes);

        shopMenuGoldSection = Instantiate(prefabShopMenuSection, scrollGroup.transform, false);
        shopMenuGoldSection.Init(ShopMenuSection.SectionType.Gold);
        // When the Prem currency is invisible, the gold cards come from ShopUtils.CoinPacksInfo
        // instead of the shop's coin packs.
        if (MoneyManager.Instance.IsCurrencyInvisible(InGameCurrencies.Prem))
            currencyPacks = ShopUtils.CoinPacksInfo;
        else
            currencyPacks = Shop.Instance.CoinPacksForCurrency;
        currencyPanels = SpawnShopPackPanels(currencyPacks, shopMenuGoldSection.GroupPanels, goldImages);
    }

    /// <summary>
    /// Must run before Show, because Show switches on the stored open state. SaveState
    /// re-initializes the menu with Seller and no sell menu.
    /// </summary>
    public void Init(OpenState openState, bool showSellMenu, QuestReward attemptedSpendAmount = null)
    {
        this.openState = openState;
        this.attemptedSpendAmount = attemptedSpendAmount;
        TraderContent.Init(this, craftRewardFade, showSellMenu);
    }

    /// <summary>
    /// Destroys the holder's current children, then creates one card per pack from the last index
    /// down to 0. Each card gets a ShopCardRefresher bound to the pack index and to the sprite at
    /// that same index.
    /// </summary>
    private List<QuestRewardCard> SpawnShopPackPanels(ShopUtils.ShopPacks packs, LayoutGroup holder, List<Sprite> sprites)
    {
        for (int i = 0; i < holder.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indexes
            // stay stable while this loop runs.
            Destroy(holder.transform.GetChild(i).gameObject);
        }

        var result = new List<QuestRewardCard>();

        for (int i = packs.ElementCount - 1; i >= 0; i--)
        {
            var panel = Instantiate(this.panelPrefab);
            panel.transform.SetParent(holder.transform, false);
            var itemPack = panel.gameObject.AddComponent<ShopCardRefresher>();
            itemPack.Init(panel, GetPackImage(sprites, i), packs, i);
            panel.Init(itemPack);

            result.Add(panel);
        }

        // Cards are created in descending order, so the highest index is appended to the holder
        // first. Reversing makes result[i] match pack i: with 3 packs the cards are made as 2, 1,
        // 0 and returned as [0, 1, 2].
        result.Reverse();

        return result;
    }

    /// <summary>
    /// The random coin and random premium bundle categories map straight to their content types,
    /// whatever the specific bundle is. Any other bundle type maps one to one, and an unlisted
    /// value throws.
    /// </summary>
    private void UpdateRequireContentType()
    {
        var activeBundleCategory = Shop.GetShopBundleCategory(Shop.Instance.ActiveShopBundle);
        if (activeBundleCategory == Shop.ShopBundleCategory.RandomCoinsBundle)
        {
            this.requireContentType = AssistantPackShopContent.ContentType.coinsShopBundle;
        }
        else if (activeBundleCategory == Shop.ShopBundleCategory.RandomPremBundle)
        {
            this.requireContentType = AssistantPackShopContent.ContentType.premShopBundle;
        }
        else
        {
            switch (Shop.Instance.ActiveShopBundle)
            {
                case Shop.ShopBundleType.None:
                    this.requireContentType = AssistantPackShopContent.ContentType.none;
                    break;
                case Shop.ShopBundleType.Starter:
                    this.requireContentType = AssistantPackShopContent.ContentType.starterPack;
                    break;
                case Shop.ShopBundleType.Swat:
                    this.requireContentType = AssistantPackShopContent.ContentType.swatShopBundle;
                    break;
                case Shop.ShopBundleType.Circus:
                    this.requireContentType = AssistantPackShopContent.ContentType.circusShopBundle;
                    break;
                default:
                    throw new Exception("AssistantPackShopMenu. Unexpected active shop bundle: " + Shop.Instance.ActiveShopBundle);
            }
        }
    }

    private void SpawnPromoContent()
    {
        // The previous type must be captured before UpdateRequireContentType overwrites it. For
        // example, CoHideContent sets the type to none but leaves spawnedContent alive, so on the
        // next enable with the circus bundle the types differ and the old content is destroyed and
        // spawned again.
        var lastContentType = this.requireContentType;
        UpdateRequireContentType();
        if (this.spawnedContent != null)
        {
            if (lastContentType != this.requireContentType)
            {
                Destroy(this.spawnedContent.gameObject);
                this.spawnedContent = null;
            }
            else
            {
                // Same type with content already spawned: the existing instance is kept as it is.
                return;
            }

        }
        if (this.requireContentType == AssistantPackShopContent.ContentType.none) return;

        // Only the first entry with a matching type is used. If none matches, a warning is logged
        // and spawnedContent stays null.
        var contentEntry = this.contentList.FirstOrDefault(c => c.ContentType == this.requireContentType);
        if (contentEntry == null)
        {
            Debug.LogWarning("Detected defined content but, content list not contains this key. Current content: " + this.requireContentType);
            return;
        }
        this.spawnedContent = Instantiate(contentEntry.Content);
        // Passing false keeps the content's local layout values relative to the holder instead of
        // preserving its world position.
        this.spawnedContent.transform.SetParent(promoContentHolder.transform, false);
    }

    /// <summary>
    /// Returns null with a warning when there are fewer sprites than packs, so a short sprite list
    /// leaves the extra cards without an image.
    /// </summary>
    private Sprite GetPackImage(List<Sprite> sprites, int index)
    {
        if (sprites.Count > index)
        {
            return sprites[index];
        }
        Debug.LogWarning("Not found image for pack with index " + index, this);
        return null;
    }

    public override void Show()
    {
        base.Show();

        // Each showing starts without a pending sync; only a box opened during this showing sets
        // it again.
        needSyncOnHide = false;

        TraderContent.OnShow();
        Shop.Instance.ShopContentViewed();
        switch (openState)
        {
            case OpenState.Seller:
                // The Seller target is scrolled to a second time one frame later, unless the first
                // attempt already waited for layout.
                StartCoroutine(CoSetScrollToTransform(this.TraderContent.transform, retryAfterFrame: true));
                break;
            case OpenState.PromoContent:
                StartCoroutine(CoSetScrollToTransform(this.promoContentHolder));
                break;
            case OpenState.Items:
                StartCoroutine(CoSetScrollToTransform(this.shopMenuCasesSection.transform));
                break;
            case OpenState.Coins:
                Action onAppear = null;
                if (this.attemptedSpendAmount != null)
                {
                    // The highlight runs 0.3 seconds after the instant scroll, and only when Init
                    // received a spend amount.
                    onAppear = () => this.CallAfter(0.3f, () => this.HighlightCurrencyPack(this.attemptedSpendAmount));
                }
                StartCoroutine(CoSetScrollToTransform(shopMenuGoldSection.transform, onAppear));
                break;
            case OpenState.Bottom:
                SetScrollToBottom();
                break;
            case OpenState.ShopButton:
                // On later visits the scroll goes to the promo content when one was spawned,
                // otherwise to the trader. On the first visit it jumps to the bottom, marks the
                // shop as viewed, then animates to the top: targetY 0 minus half the viewport
                // height clamps to 0, over 2 seconds after a 0.5 second delay.
                if (Shop.Instance.IsViewedByShopButton)
                {
                    if (this.spawnedContent != null)
                    {
                        StartCoroutine(CoSetScrollToTransform(this.promoContentHolder));
                    }
                    else
                    {
                        StartCoroutine(CoSetScrollToTransform(this.TraderContent.transform));
                    }
                }
                else
                {
                    SetScrollToBottom();
                    Shop.Instance.MarkAsViewedByShopButton();
                    ScrollToPosition(0, 2f, null, 0.5f);
                }
                break;
            default:
                throw new Exception("Unexpected scroll state at shop: " + openState);
        }
    }

    public override void Hide()
    {
        base.Hide();
        TraderContent.OnHide();
        // The sync runs only if a box was opened while the menu was shown.
        if (this.needSyncOnHide) SyncManager.Instance.Synchronize();
    }

    public override void ShowCompleted()
    {
        base.ShowCompleted();
        TraderContent.OnShowCompleted();
    }

    private void OnEnable()
    {
        // Must run before the visibility line below, which reads the requireContentType that
        // SpawnPromoContent has just recomputed.
        SpawnPromoContent();
        var promoContentViewEnabled = requireContentType != AssistantPackShopContent.ContentType.none;
        promoContentHolder.gameObject.SetActive(promoContentViewEnabled);
        this.caption.text = LocalizationManager.Instance.Get("gui.menu.shop.title");
        Game.Instance.ApplicationResumed += OnApplicationResumed;
        Shop.Instance.ShopBundleBought += OnShopBundleBought;
        // Prices are requested on every enable and again whenever the application resumes while
        // the menu is enabled.
        StoreService.Instance.RequestPrices();
    }

    private void OnDisable()
    {
        promoContentHolder.gameObject.SetActive(false);
        Game.Instance.ApplicationResumed -= OnApplicationResumed;
        Shop.Instance.ShopBundleBought -= OnShopBundleBought;
    }

    private void OnApplicationResumed()
    {
        StoreService.Instance.RequestPrices();
    }

    /// <summary>
    /// With no unopened packs, the legendary box scrolls to the purchase section and any other box
    /// shows a warning. Otherwise the opening menu is presented and a sync is scheduled for Hide.
    /// </summary>
    private void TryOpenBox(Shop.Box boxType)
    {
        if(Shop.Instance.GetUnopenedAssistantPacksCount(boxType) == 0)
        {
            if(boxType == Shop.Box.LegBox)
            {
                ScrollToTransform(this.shopMenuCasesSection.transform);
            }
            else
            {
                WarningMessageManager.Instance.ShowMessage(LocalizationManager.Instance.Get("gui.menu.shop.warning.noBoxes"));
            }
            return;
        }
        MenuManager.Instance.Present<AssistantPackOpenMenu>(m => m.Init(boxType));
        this.needSyncOnHide = true;
    }

    private void OnShopBundleBought(Shop.ShopBundleType bundle, List<CreatureTemplate.CreatureType> unlockedUnits)
    {
        // Without a promotion, or with no content spawned for it, there is nothing to collapse.
        if (this.requireContentType == AssistantPackShopContent.ContentType.none || this.spawnedContent == null) return;
        StartCoroutine(CoHideContent());
    }

    /// <summary>
    /// Locks the menu and freezes the holder at its current size. It disables the holder's layout
    /// group, pins the LayoutElement preferred size to the content rect and enables the manual mask
    /// so the content is clipped while it shrinks. After the delay, the preferred height tweens to
    /// 0 while the scroll group moves up by the content height, never below 0: y 500 with height
    /// 300 targets 200, and y 100 targets 0.
    /// </summary>
    private IEnumerator CoHideContent()
    {
        Lock();

        var contentTransform = (RectTransform)spawnedContent.transform;
        var contentWidth = contentTransform.rect.width;
        var contentHeight = contentTransform.rect.height;
        var scrollTransform = (RectTransform)this.scrollGroup.transform;
        var manualMask = this.promoContentHolder.GetComponent<RectMask2DManual>();
        manualMask.enabled = true;
        var contentGroup = this.promoContentHolder.GetComponent<VerticalLayoutGroup>();
        contentGroup.enabled = false;
        var contentLayoutElement = this.promoContentHolder.GetComponent<LayoutElement>();
        contentLayoutElement.preferredWidth = contentWidth;
        contentLayoutElement.preferredHeight = contentHeight;

        yield return new WaitForSeconds(contentHideBeforeStart);

        spawnedContent.PrepareToHide();
        var scrollTransformTargetAnchorPosY = Math.Max(0, scrollTransform.anchoredPosition.y - contentHeight);
        var duration = contentHideTimeHide;
        var s = DOTween.Sequence();
        s.SetEase(this.contentHideEase);
        s.Insert(0, contentLayoutElement.DOPreferredSize(new Vector2(contentLayoutElement.preferredWidth, 0),
            duration));
        s.Insert(0, scrollTransform.DOAnchorPosY(scrollTransformTargetAnchorPosY, duration));
        // Alpha drops to 0 when the tween ends, before layout is restored below, so the content
        // does not reappear at full size. Alpha returns to 1 only after the holder is deactivated.
        s.OnComplete(() => contentCanvas.alpha = 0f);
        yield return s.WaitForCompletion();

        manualMask.enabled = false;
        contentGroup.enabled = true;
        // A preferred size of -1 tells Unity's LayoutElement to stop overriding the size, handing
        // control back to the layout group.
        contentLayoutElement.preferredWidth = -1;
        contentLayoutElement.preferredHeight = -1;

        this.requireContentType = AssistantPackShopContent.ContentType.none;
        promoContentHolder.gameObject.SetActive(false);
        contentCanvas.alpha = 1f;

        Unlock();
    }

    private void SetScrollToTop()
    {
        this.scrollRect.verticalNormalizedPosition = 1;
    }

    private void SetScrollToBottom()
    {
        this.scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// A promo holder with no positive height means layout has not been built yet, so measuring
    /// waits one frame. With retryAfterFrame, and no wait already made, the scroll is applied again
    /// one frame later. The callback runs after the final scroll.
    /// </summary>
    private IEnumerator CoSetScrollToTransform(Transform t, Action callback = null, bool retryAfterFrame = false)
    {
        var waited = false;
        if (this.promoContentHolder.sizeDelta.y <= 0)
        {
            waited = true;
            yield return null;
        }

        ScrollToTransform(t, 0);

        if (retryAfterFrame && !waited)
        {
            yield return null;
            ScrollToTransform(t, 0);
        }

        callback?.Invoke();
    }

    private void OnCasesScrollButtonClick()
    {
        ScrollToTransform(this.shopMenuCasesSection.transform);
    }

    private void OnGoldScrollButtonClick()
    {
        ScrollToGold();
    }

    public void ScrollToGold(QuestReward attemptedSpendAmount = null)
    {
        Action onAppear = null;
        if (attemptedSpendAmount != null)
        {
            onAppear = () => this.HighlightCurrencyPack(attemptedSpendAmount);
        }
        ScrollToTransform(shopMenuGoldSection.transform, callbackAfterAnimation: onAppear);
    }

    /// <summary>
    /// Corners 0 and 1 are the bottom-left and top-left world corners, so their midpoint is the
    /// target's vertical centre. It is converted into scroll-group space and its y is negated, so
    /// lower targets give larger scroll offsets.
    /// </summary>
    private void ScrollToTransform(Transform targetTransform, float duration = 0.4f, Action callbackAfterAnimation = null)
    {
        var panelRect = (RectTransform)targetTransform;
        var groupRect = (RectTransform)this.scrollGroup.transform;

        Vector3[] corners = new Vector3[4];
        panelRect.GetWorldCorners(corners);
        var midPoint = (corners[0] + corners[1]) / 2;
        var midPointLocal = groupRect.InverseTransformPoint(midPoint);

        ScrollToPosition(-midPointLocal.y, duration, callbackAfterAnimation);
    }

    /// <summary>
    /// Centres targetY in the viewport by subtracting half the viewport height, then clamps the
    /// result to 0 through content height minus viewport height. Example: content 2000, viewport
    /// 800, targetY 1700 gives 1300, clamped to 1200.
    /// </summary>
    private void ScrollToPosition(float targetY, float duration, Action callbackAfterAnimation = null, float delay = 0)
    {
        var viewportRect = (RectTransform)this.scrollRect.transform;
        var viewportHeight = viewportRect.rect.height;
        var targetPosY = targetY - viewportHeight / 2;

        var scrollerTopBorder = 0f;
        var scrollerBottomBorder = this.scrollRect.content.rect.height - viewportHeight;

        if (targetPosY > scrollerBottomBorder)
            targetPosY = scrollerBottomBorder;
        if (targetPosY < scrollerTopBorder)
            targetPosY = scrollerTopBorder;

        if (duration == 0)
        {
            // A zero duration sets the position at once, with no lock, no FPS push and no
            // callback.
            this.scrollRect.content.SetAnchoredPosY(targetPosY);
        }
        else
        {
            Lock();
            FpsManager.Instance.PushHighFps("shopMenu_ScrollToPosition");
            var sequence = DOTween.Sequence();
            if (delay > 0)
            {
                sequence.AppendInterval(delay);
            }
            sequence.Append(this.scrollRect.content.DOAnchorPosY(targetPosY, duration)
                    .SetEase(Ease.InOutQuart));
            sequence.OnComplete(() =>
            {
                Unlock();
                callbackAfterAnimation?.Invoke();
            });
            // The FPS pop is tied to OnKill, which DOTween raises when an auto-killed tween
            // completes or when it is killed early. Unlock and the callback run only on
            // completion.
            sequence.OnKill(() => FpsManager.Instance.PopFps("shopMenu_ScrollToPosition"));
        }
    }

    public Image GetBoxImage(Shop.Box boxType)
    {
        return this.openCasesSection.GetBoxImage(boxType);
    }

    /// <summary>
    /// diff is the shortfall, and the first pack covering it gets the jump animation. Example: need
    /// 500, have 200, so diff is 300; with packs of 100, 250 and 600, index 2 jumps. If no pack is
    /// large enough, the index is clamped to the last panel. With no panels at all, nothing
    /// happens.
    /// </summary>
    private void HighlightCurrencyPack(QuestReward attemptedSpendAmount)
    {
        var currentCurrencyAmount = MoneyManager.Instance.CurrencyAmount(attemptedSpendAmount.CurrencyType);
        var needAmount = attemptedSpendAmount.CurrencyAmount;
        var diff = needAmount - currentCurrencyAmount;

        var packIndex = this.FindCurrencyPackIndex(attemptedSpendAmount.CurrencyType, diff);
        if (packIndex >= this.currencyPanels.Count)
            packIndex = this.currencyPanels.Count - 1;
        if (packIndex < 0)
            return;
        this.currencyPanels[packIndex].DoJumpAnimation();
    }

    /// <summary>
    /// Linear search in list order for the first pack whose amount is at least needAmount. It
    /// returns ElementCount when none qualifies, and 0 when needAmount is zero or negative.
    /// </summary>
    private int FindCurrencyPackIndex(InGameCurrencies currencyType, int needAmount)
    {
        var result = 0;
        for (; result < this.currencyPacks.ElementCount; result++)
        {
            var pack = this.currencyPacks.GetRewardByIndex(result);
            if (pack.CurrencyAmount >= needAmount)
                break;
        }

        return result;
    }

    public void ShowSellMenu()
    {
        TraderContent.OpenSellMenu();
    }

    public override void SaveState(out Action<CommonMenu> initializer, out Action<CommonMenu> actionAfterPresent, out bool stopSavingState)
    {
        // Restores the menu in the Seller state without the sell menu, whatever state it was
        // opened in. stopSavingState is set to true.
        initializer = m => ((AssistantPackShopMenu)m).Init(OpenState.Seller, false);
        actionAfterPresent = null;
        stopSavingState = true;
    }

    public enum OpenState
    {
        Seller,
        PromoContent,
        Items,
        Coins,
        Bottom,
        ShopButton,
    }
}
