/*
 * Shop is a single shared instance that holds shop configuration and the player's shop progress: a
 * reward table per Box, per-bundle currency and pack info, coin pack amounts, unopened assistant
 * pack counts, bought and visited bundles, and notification flags. Init must run first to register
 * the per-box reward tables, then ClearLoadedItems before LoadItems, because LoadItems adds into
 * collections that ClearLoadedItems creates. CleanupBeforeOnLoad likewise has to precede OnLoad.
 * Purchase methods hand rewards to QuestReward.Give, log analytics and then raise an event.
 * AddUnopenedPack changes pack counts and raises change events, which SuspendEventPacksChanged and
 * ResumeEventPacksChanged can hold back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;
using Billing;
using UnityEngine;

public class Shop : CommonReader, ISaveable {
  private static readonly CreatureTemplate.CreatureType[] StarterUnits = new[] {
    CreatureTemplate.CreatureType.h_jailer
  };
  private static readonly CreatureTemplate.CreatureType[] SwatUnits = new[] {
    CreatureTemplate.CreatureType.h_flamethrower,
    CreatureTemplate.CreatureType.h_ballisticShielder,
    CreatureTemplate.CreatureType.h_soldierCap
  };
  private static readonly CreatureTemplate.CreatureType[] CircusUnits = new[] {
    CreatureTemplate.CreatureType.h_saw
  };
  private static readonly PaintManager.Paint[] NoPaints = new PaintManager.Paint[0];
  private static readonly CreatureTemplate.CreatureType[] NoUnits = new CreatureTemplate.CreatureType[0];
  private static readonly ShopBundleInfoReward EmptyBundleReward = new ShopBundleInfoReward(NoUnits, NoPaints);
  /// <summary>
  /// Static table of the units and paints each bundle unlocks. Every ShopBundleType except None has
  /// an entry, and the coin and prem bundles share the empty reward. Indexing it with None throws
  /// KeyNotFoundException, so every lookup below expects a real bundle.
  /// </summary>
  private static readonly Dictionary<ShopBundleType, ShopBundleInfoReward> ShopBundleRewards =
      new Dictionary<ShopBundleType, ShopBundleInfoReward> {
        { ShopBundleType.Starter, new ShopBundleInfoReward(StarterUnits, new[] { PaintManager.Paint.black }) },
        { ShopBundleType.Swat, new ShopBundleInfoReward(SwatUnits, NoPaints) },
        { ShopBundleType.Circus, new ShopBundleInfoReward(CircusUnits, new[] { PaintManager.Paint.circus }) },
        { ShopBundleType.CoinsBundle1, EmptyBundleReward },
        { ShopBundleType.CoinsBundle2, EmptyBundleReward },
        { ShopBundleType.CoinsBundle3, EmptyBundleReward },
        { ShopBundleType.CoinsBundle4, EmptyBundleReward },
        { ShopBundleType.CoinsBundle5, EmptyBundleReward },
        { ShopBundleType.PremBundle1, EmptyBundleReward },
        { ShopBundleType.PremBundle2, EmptyBundleReward },
        { ShopBundleType.PremBundle3, EmptyBundleReward },
        { ShopBundleType.PremBundle4, EmptyBundleReward },
        { ShopBundleType.PremBundle5, EmptyBundleReward },
      };
  /// <summary>
  /// These two arrays are used only by GetShopBundleCategory to group bundles into categories.
  /// </summary>
  private static readonly ShopBundleType[] RandomCoinsBundles = new[] {
    ShopBundleType.CoinsBundle1,
    ShopBundleType.CoinsBundle2,
    ShopBundleType.CoinsBundle3,
    ShopBundleType.CoinsBundle4,
    ShopBundleType.CoinsBundle5,
  };
  private static readonly ShopBundleType[] RandomPremBundles = new[] {
    ShopBundleType.PremBundle1,
    ShopBundleType.PremBundle2,
    ShopBundleType.PremBundle3,
    ShopBundleType.PremBundle4,
    ShopBundleType.PremBundle5,
  };

  /// <summary>
  /// The instance is created when the type initializes, and the private constructor passes an empty
  /// string to the CommonReader base.
  /// </summary>
  private static Shop instance = new Shop();

  /// <summary>
  /// Filled by Init with one entry per Box value below Count. The key set never changes after that.
  /// </summary>
  private readonly Dictionary<Box, PossibleRewards> shopRewards = new Dictionary<Box, PossibleRewards>();
  /// <summary>
  /// Stays null until CleanupBeforeOnLoad runs, so HasUnopenedAssistantPacks, OnSave and
  /// AddUnopenedPack all depend on a load having happened. Being sorted by Box gives a stable save
  /// order.
  /// </summary>
  private SortedDictionary<Box, int> unopenedAssistantPacks;

  /// <summary>
  /// The suspended flag and the pending flag work as a pair. While suspended, AddUnopenedPack only
  /// sets the pending flag, and ResumeEventPacksChanged then raises each event once, however many
  /// changes occurred.
  /// </summary>
  private bool eventPacksChangedIsSuspended;
  private bool eventPacksChangedWillRaiseOnResume;
  private bool notificationShopBundlesActive;
  private bool isViewedByShopButton;

  private Dictionary<ShopBundleType, ShopBundleInfo> shopBundlesInfos;
  private List<ShopBundleType> boughtShopBundles;
  private List<ShopBundleType> visitedShopBundles;
  private int[] coinPacksAmounts;

  /// <summary>
  /// Indexed by (int)Box. Position i belongs to Box i because LoadItems appends counts in Box order
  /// starting at Shop_Box1 = 0.
  /// </summary>
  private List<int> showRewardBoxCounts;

  /// <summary>
  /// Each event starts with an empty handler, so the code can invoke it directly without a null
  /// check.
  /// </summary>
  public event Action AssistantPacksCountChanged = () => {
  };

  public event Action<ProductId> CoinPacksBoughtForIAP = (a) => {
  };

  public event Action<ShopUtils.IAPPacks, ProductId> BoxPackBoughtForIAP = (a, b) => {
  };

  public event Action<ShopBundleType, List<CreatureTemplate.CreatureType>> ShopBundleBought = (a, b) => {
  };

  public event Action NotificationUpdated = () => {
  };

  private Shop()
      : base(string.Empty) {
  }

  public static Shop Instance {
    get { return instance; }
  }

  public bool IsTutorialCompleted { get; private set; }

  /// <summary>
  /// Only positive counts matter. A box whose count was brought to zero or below by a negative
  /// AddUnopenedPack no longer triggers the notification.
  /// </summary>
  private bool HasUnopenedAssistantPacks {
    get { return unopenedAssistantPacks.Any(p => p.Value > 0); }
  }

  public bool NeedNotification {
    get { return HasUnopenedAssistantPacks || notificationShopBundlesActive; }
  }

  public bool IsAssistantPackShopPanelActive { get; set; }

  public bool IsViewedByShopButton {
    get { return isViewedByShopButton; }
  }

  public int BoughtShopBundlesCount {
    get {
      return boughtShopBundles.Count;
    }
  }

  public ShopConfig ShopConfig { get; private set; }
  public ShopUtils.CoinPacksForCurrency CoinPacksForCurrency { get; private set; }
  public ShopUtils.BoxPacksForCurrency BoxPacksForCurrency { get; private set; }
  public ShopUtils.LegendaryBoxesForIAP LegendaryBoxesForIAP { get; private set; }

  /// <summary>
  /// The active bundle comes entirely from DiscountsManager. It is None when there is no current
  /// discount or when the discount's element is not a DiscountShopBundle.
  /// </summary>
  public ShopBundleType ActiveShopBundle {
    get {
      if (DiscountsManager.Instance.CurrentDiscount == null) {
        return ShopBundleType.None;
      }

      var discountShopBundle = DiscountsManager.Instance.CurrentDiscount.Element as DiscountShopBundle;
      if (discountShopBundle == null) {
        return ShopBundleType.None;
      }

      return discountShopBundle.Bundle;
    }
  }

  public TimeSpan ShopBundleTimeleft {
    get {
      if (ActiveShopBundle == ShopBundleType.None) {
        return TimeSpan.Zero;
      }

      return DiscountsManager.Instance.DiscountTimeleft;
    }
  }

  private static void Log(string msg) {
    UnityEngine.Debug.Log("Shop: " + msg);
  }


  /// <summary>
  /// For example, Box.LegBox maps to index 1, which holds the value LoadItems read from
  /// "shop_boxCount_legbox".
  /// </summary>
  public int GetChestCountInBoxPack(Box boxType) {
    return showRewardBoxCounts[(int)boxType];
  }

  /// <summary>
  /// Starter, Swat, Circus and None all fall through to ShopBundleCategory.None.
  /// </summary>
  public static ShopBundleCategory GetShopBundleCategory(ShopBundleType bundle) {
    if (RandomCoinsBundles.Contains(bundle)) {
      return ShopBundleCategory.RandomCoinsBundle;
    }
    if (RandomPremBundles.Contains(bundle)) {
      return ShopBundleCategory.RandomPremBundle;
    }
    return ShopBundleCategory.None;
  }

  #region implemented abstract members of CommonReader

  /// <summary>
  /// Must be called once. A second call would subscribe the handler again and make Dictionary.Add
  /// throw on a duplicate Box. Table names are built from lower-cased Box names, so Shop_Box1 gives
  /// "shopReward_shop_box1" and LegBox gives "shopReward_legbox".
  /// </summary>
  public void Init() {
    Game.Instance.SceneControllerChanged += OnSceneControllerChanged;

    for (Box box = Box.Shop_Box1; box < Box.Count; ++box) {
      var reward = new PossibleRewards("shopReward_" + box.ToString().ToLowerInvariant());
      reward.Init(PossibleRewards.LoadMode.RewardWeightColumns);
      reward.Generator = new PackRewardsGenerator();
      reward.Resolver = new PossibleRewards.SimpleResolver();
      shopRewards.Add(box, reward);
    }
  }

  /// <summary>
  /// A scene change releases any pack events held back by SuspendEventPacksChanged.
  /// </summary>
  private void OnSceneControllerChanged(SceneController sceneController) {
    // We need to emit the events that folks are holding back. This won't do anything
    // if the events aren't suspended, so we don't need to check.
    ResumeEventPacksChanged();
  }

  /// <summary>
  /// Recreates the collections that LoadItems appends to, so it must run before every LoadItems
  /// call. coinPacksAmounts is not reset here because LoadItems replaces it outright.
  /// </summary>
  public override void ClearLoadedItems() {
    foreach (var item in shopRewards) {
      item.Value.ClearLoadedItems();
    }
    shopBundlesInfos = new Dictionary<ShopBundleType, ShopBundleInfo>();
    ShopConfig = null;
    showRewardBoxCounts = new List<int>();
  }

  public override bool LoadItems(Dictionary<string, object> dict) {
    foreach (var item in shopRewards) {
      item.Value.LoadItems(dict);
    }

    // Reads three keys per bundle, for example "shopBundle_Swat_currency", "shopBundle_Swat_packs"
    // (default "0") and "shopBundle_Swat_image" (default "-1"). Add throws if the dictionary
    // already holds the type.
    foreach (ShopBundleType type in Enum.GetValues(typeof(ShopBundleType))) {
      if (type == ShopBundleType.None) {
        continue;
      }
      var bundleString = "shopBundle_" + type.ToString() + "_";
      var currency = QuestReward.Parse((string)GetValue(dict, bundleString + "currency", string.Empty, false));
      var packs = Convert.ToInt32(GetValue(dict, bundleString + "packs", "0", false));
      var header = Convert.ToInt32(GetValue(dict, bundleString + "image", "-1", false));
      var shopBundleInfo = new ShopBundleInfo(currency, packs, header);
      shopBundlesInfos.Add(type, shopBundleInfo);
    }

    var coinPacksInfo = Billing.ShopUtils.CoinPacksInfo;
    coinPacksAmounts = new int[coinPacksInfo.ElementCount];

    // The config keys are one-based while the array is zero-based, so coinPacksAmounts[0] holds
    // "shop_coinsAmount1".
    for (var i = 0; i < coinPacksInfo.ElementCount; i++) {
      var coinPackAmount = Convert.ToInt32(GetValue(dict, "shop_coinsAmount" + (i + 1), 1, true));
      coinPacksAmounts[i] = coinPackAmount;
    }

    // Keys follow the lower-cased Box name, such as "shop_boxCount_shop_box1", with a default of
    // 1.
    for (Box i = Box.Shop_Box1; i < Box.Count; ++i) {
      int count = Convert.ToInt32(GetValue(dict, "shop_boxCount_" + i.ToString().ToLowerInvariant(), 1, true));
      showRewardBoxCounts.Add(count);
    }

    // ShopConfig is built from the same dictionary, and the three currency helpers wrap its coin,
    // box and legendary IAP lists.
    ShopConfig = new ShopConfig(dict);
    CoinPacksForCurrency = new ShopUtils.CoinPacksForCurrency(ShopConfig.CoinPacks);
    BoxPacksForCurrency = new ShopUtils.BoxPacksForCurrency(ShopConfig.BoxPacks);
    LegendaryBoxesForIAP = new ShopUtils.LegendaryBoxesForIAP(ShopConfig.LegendaryBoxesIaps);
    return true;
  }

  #endregion

  /// <summary>
  /// Everything goes to the server saver only. Packs are written as "name count" pairs joined by
  /// ";", so {Shop_Box1: 3, LegBox: 1} becomes "shop_box1 3;legbox 1". Bundle lists are written as
  /// enum names joined by ";".
  /// </summary>
  void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer) {
    var rewards = unopenedAssistantPacks
        .Select(p => p.Key.ToString().ToLowerInvariant() + " " + p.Value)
        .ToArray();
    saverServer.SaveItem("Shop.UnopenedAssistantPacks", string.Join(";", rewards));

    saverServer.SaveItem("Shop.IsTutorialCompleted", IsTutorialCompleted);

    var shopBundles = boughtShopBundles.Select(p => p.ToString()).ToArray();
    saverServer.SaveItem("Shop.boughtShopBundles", string.Join(";", shopBundles));

    var visitedShopBundlesArray = visitedShopBundles.Select(p => p.ToString()).ToArray();
    saverServer.SaveItem("Shop.visitedShopBundles", string.Join(";", visitedShopBundlesArray));

    saverServer.SaveItem("Shop.notificationShopBundlesActive", notificationShopBundlesActive);
    saverServer.SaveItem("Shop.isViewedByShopButton", isViewedByShopButton);
  }

  /// <summary>
  /// Creates the empty collections that OnLoad fills. Without this step OnLoad would hit null
  /// lists, or stack entries on top of an earlier load.
  /// </summary>
  void ISaveable.CleanupBeforeOnLoad() {
    unopenedAssistantPacks = new SortedDictionary<Box, int>();
    boughtShopBundles = new List<ShopBundleType>();
    visitedShopBundles = new List<ShopBundleType>();
  }

  void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer) {
    // Reverses the OnSave pack format. An entry without exactly two tokens is skipped. The
    // case-insensitive parse accepts the lower-cased names, but an unknown box name, a non-numeric
    // count or a repeated box throws.
    var unopenedAssistantPacksSaves = loaderServer.LoadItem("Shop.UnopenedAssistantPacks", string.Empty);
    var unopenedAssistantPacksSavesArray = unopenedAssistantPacksSaves.Split(new[] { ";" },
        StringSplitOptions.RemoveEmptyEntries);
    foreach (var unopenedAssistantPacksSave in unopenedAssistantPacksSavesArray) {
      var tokens = unopenedAssistantPacksSave.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
      if (tokens.Length == 2) {
        var type = (Box)Enum.Parse(typeof(Box), tokens[0], true);
        unopenedAssistantPacks.Add(type, Convert.ToInt32(tokens[1]));
      }
    }

    IsTutorialCompleted = loaderServer.LoadItem("Shop.IsTutorialCompleted", false);

    var allBought = loaderServer.LoadItem("Shop.boughtShopBundles", string.Empty);
    ParseBundleList(allBought, boughtShopBundles);

    var visitedShopBundlesData = loaderServer.LoadItem("Shop.visitedShopBundles", string.Empty);
    ParseBundleList(visitedShopBundlesData, visitedShopBundles);
    // A bought bundle always counts as visited, even when the visited list saved without it.
    foreach (var bundle in boughtShopBundles) {
      if (!visitedShopBundles.Contains(bundle)) {
        visitedShopBundles.Add(bundle);
      }
    }

    // This separate flag is not written by OnSave. When it is true, it still adds Starter to the
    // bought list if Starter is missing.
    var isStarterWasBought = loaderServer.LoadItem("Shop.StarterPackWasBought", false);
    if (isStarterWasBought && !boughtShopBundles.Contains(ShopBundleType.Starter)) {
      boughtShopBundles.Add(ShopBundleType.Starter);
    }

    notificationShopBundlesActive = loaderServer.LoadItem("Shop.notificationShopBundlesActive", false);

    isViewedByShopButton = loaderServer.LoadItem("Shop.isViewedByShopButton", false);
  }

  /// <summary>
  /// A name that does not parse is logged and skipped. A parsed None or a repeated bundle throws
  /// and aborts the load. The parse is case-sensitive, and it also accepts numeric strings, so "2"
  /// becomes Swat.
  /// </summary>
  private void ParseBundleList(string data, List<ShopBundleType> listToAdd) {
    var savesArray = data.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
    foreach (var saveString in savesArray) {
      var bundleType = ShopBundleType.None;
      try {
        bundleType = (ShopBundleType)Enum.Parse(typeof(ShopBundleType), saveString);
      } catch (ArgumentException) {
        Debug.LogWarning("Failed to parse shop bundle type in Shop.ISaveable.OnLoad(): " + saveString);
        continue;
      }

      if (bundleType == ShopBundleType.None) {
        throw new Exception("Detected ShopBundleType = None in Shop.ISaveable.OnLoad(): " + saveString);
      }

      if (listToAdd.Contains(bundleType)) {
        throw new Exception("Trying to add bought shop bundle more than once in Shop.ISaveable.OnLoad(): " + saveString);
      }

      listToAdd.Add(bundleType);
    }
  }

  /// <summary>
  /// Records the bundle as visited and switches the bundle notification on. Calling it again for
  /// the same bundle adds nothing and raises no further event.
  /// </summary>
  public void ActivateBundle(ShopBundleType bundle) {
    if (!visitedShopBundles.Contains(bundle)) {
      visitedShopBundles.Add(bundle);
    }
    UpdateNotificationShopBundle(true);
  }

  public void ShopContentViewed() {
    UpdateNotificationShopBundle(isActive: false);
  }

  public void MarkAsViewedByShopButton() {
    isViewedByShopButton = true;
  }

  /// <summary>
  /// Raises NotificationUpdated only when the flag actually changes, so two ShopContentViewed calls
  /// in a row produce one event.
  /// </summary>
  private void UpdateNotificationShopBundle(bool isActive) {
    if (isActive == notificationShopBundlesActive) {
      return;
    }
    notificationShopBundlesActive = isActive;
    NotificationUpdated();
  }

  /// <summary>
  /// The reward is looked up by product id and given with the assistant-pack panel flag as its
  /// first argument. It is then logged, and BoxPackBoughtForIAP receives the supply pack info.
  /// </summary>
  public void BuyShoxBox1PackForIAP(ProductId id) {
    var info = ShopUtils.SupplyPacksInfo;
    var quest = info.GetRewardByProductID(id);
    quest.Give(IsAssistantPackShopPanelActive, true);
    Analytics.Instance.LogRewardReceived("BuyShoxBox1PackForIAP_" + id, quest);

    BoxPackBoughtForIAP(info, id);
  }

  /// <summary>
  /// Same flow as the supply pack purchase, but the reward comes from the LegendaryBoxesForIAP
  /// helper built in LoadItems.
  /// </summary>
  public void BuyLegendaryBoxesForIAP(ProductId id) {
    var info = LegendaryBoxesForIAP;
    var quest = info.GetRewardByProductID(id);
    quest.Give(IsAssistantPackShopPanelActive, true);
    Analytics.Instance.LogRewardReceived("BuyLegendaryBoxesForIAP_" + id, quest);

    BoxPackBoughtForIAP(info, id);
  }

  /// <summary>
  /// Same flow again, ending with CoinPacksBoughtForIAP, which receives only the product id.
  /// </summary>
  public void BuyCoinPackForIAP(ProductId id) {
    var info = ShopUtils.CoinPacksInfo;
    var quest = info.GetRewardByProductID(id);
    quest.Give(IsAssistantPackShopPanelActive, true);
    Analytics.Instance.LogRewardReceived("BuyCoinPackForIAP_" + id, quest);

    CoinPacksBoughtForIAP(id);
  }

  /// <summary>
  /// Buying a bundle a second time is logged and ignored, with no rewards or events. Rewards are
  /// shown only on the map scene while the assistant pack shop menu is active in the hierarchy.
  /// </summary>
  public void BuyShopBundle(ShopBundleType shopBundle, ProductId productId, string shopProductId) {
    Log("Buy shop bundle: " + shopBundle);

    if (boughtShopBundles.Contains(shopBundle)) {
      Log("WARNING bundle was bought more than 1 times: " + shopBundle);
      return;
    }

    bool showRewards = Game.Instance.SceneController is MapController
        && MenuManager.Instance != null
        && MenuManager.Instance.GetMenu<AssistantPackShopMenu>().gameObject.activeInHierarchy;

    // newUnits is computed before any reward is given, so it holds the bundle's units that were
    // still locked at the moment of purchase.
    var units = GetUnitsUnlockingByShopBundle(shopBundle);
    var newUnits = units
        .Where(u => UnitsManager.Instance.GetUnitUnlockInfo(u).IsLocked)
        .ToList();

    boughtShopBundles.Add(shopBundle);

    // Throws KeyNotFoundException if LoadItems has not filled the bundle info.
    var info = shopBundlesInfos[shopBundle];
    info.Currencies.Give(showRewards);

    var rewardReceived = new QuestReward();
    rewardReceived += info.Currencies;

    // For example, Packs = 3 gives {Shop_Box1: 3} and adds it to the analytics total. Zero or
    // negative values give no packs.
    var packsCount = info.Packs;
    if (packsCount > 0) {
      var packRewards = new QuestReward { Packs = new SortedDictionary<Box, int> { { Box.Shop_Box1, packsCount } } };
      packRewards.Give(showRewards, true);
      rewardReceived += packRewards;
    }

    // PaintManager's paint-changed event is suspended only when the bundle brings at least one
    // still-locked paint and rewards are being shown.
    var hasNewPaints = ShopBundleRewards[shopBundle].Paints.Any(p => !PaintManager.Instance.IsPaintUnlocked(p));
    if (hasNewPaints && showRewards) {
      PaintManager.Instance.SuspendEventPaintsChanged();
    }

    // The current discount is removed only when it is for this exact bundle. Other discounts stay
    // in place.
    if (DiscountsManager.Instance.CurrentDiscount != null) {
      var discountShopBundle = DiscountsManager.Instance.CurrentDiscount.Element as DiscountShopBundle;
      if (discountShopBundle != null && discountShopBundle.Bundle == shopBundle) {
        DiscountsManager.Instance.RemoveCurrentDiscount();
      }
    }
    
    Analytics.Instance.LogBoughtShopBundle(shopBundle, productId, shopProductId);
    // Analytics logs the reward only if the bundle gave currencies or packs.
    if (!rewardReceived.IsEmpty) {
      Analytics.Instance.LogRewardReceived("Shop.BuyShopBundle." + shopBundle, rewardReceived);
    }

    ShopBundleBought(shopBundle, newUnits);
  }

  public void SuspendEventPacksChanged() {
    eventPacksChangedIsSuspended = true;
  }

  /// <summary>
  /// Does nothing when not suspended. Otherwise it clears the suspension and raises both events
  /// once, and only if AddUnopenedPack ran while suspended.
  /// </summary>
  public void ResumeEventPacksChanged() {
    if (!eventPacksChangedIsSuspended) {
      return;
    }

    eventPacksChangedIsSuspended = false;

    if (eventPacksChangedWillRaiseOnResume) {
      eventPacksChangedWillRaiseOnResume = false;
      AssistantPacksCountChanged();
      NotificationUpdated();
    }
  }

  /// <summary>
  /// Uses a zero-based index, so 0 returns the amount read from "shop_coinsAmount1". An index at or
  /// past ElementCount throws.
  /// </summary>
  public int GetCoinPackAmount(int zeroBasedIndex) {
    return coinPacksAmounts[zeroBasedIndex];
  }

  /// <summary>
  /// Throws an exception that names the type, instead of a bare KeyNotFoundException, when
  /// LoadItems has not loaded this type.
  /// </summary>
  public ShopBundleInfo GetShopBundleInfo(ShopBundleType bundleType) {
    if (!shopBundlesInfos.ContainsKey(bundleType)) {
      throw new Exception("Not found bundle info by type: " + bundleType);
    }
    return shopBundlesInfos[bundleType];
  }

  public CreatureTemplate.CreatureType[] GetUnitsUnlockingByShopBundle(ShopBundleType shopBundle) {
    return ShopBundleRewards[shopBundle].Creatures;
  }

  public bool IsShopBundleBought(ShopBundleType shopBundle) {
    return boughtShopBundles.Contains(shopBundle);
  }

  public PaintManager.Paint[] GetPaintsUnlockingByShopBundle(ShopBundleType shopBundle) {
    return ShopBundleRewards[shopBundle].Paints;
  }

  /// <summary>
  /// The two Have methods consult only the static reward table, whatever the player owns. The
  /// Bought methods restrict the check to bundles the player has bought.
  /// </summary>
  public bool HaveShopBundleWithUnit(CreatureTemplate.CreatureType unit) {
    return ShopBundleRewards.Any(c => c.Value.Creatures.Contains(unit));
  }

  public bool HaveShopBundleWithPaint(PaintManager.Paint paint) {
    return ShopBundleRewards.Any(c => c.Value.Paints.Contains(paint));
  }

  public bool UnitBoughtByShopBundle(CreatureTemplate.CreatureType unit) {
    return boughtShopBundles.Any(c => ShopBundleRewards[c].Creatures.Contains(unit));
  }

  public bool PaintBoughtByShopBundle(PaintManager.Paint paint) {
    return boughtShopBundles.Any(c => ShopBundleRewards[c].Paints.Contains(paint));
  }

  /// <summary>
  /// Parses case-insensitively. On failure it returns false with box set to Shop_Box1. "Count"
  /// parses but has no reward table, so it also returns false. A numeric string such as "1" maps to
  /// LegBox.
  /// </summary>
  public bool HasCargoInfo(string id, out Box box) {
    try {
      box = (Box)Enum.Parse(typeof(Box), id, true);
    } catch (Exception) {
      box = Shop.Box.Shop_Box1;
      return false;
    }

    return shopRewards.ContainsKey(box);
  }

  public PossibleRewards GetBoxRewards(Box id) {
    return shopRewards[id];
  }

  public void CompleteTutorial() {
    IsTutorialCompleted = true;
  }

  /// <summary>
  /// A negative value also marks the tutorial completed. A missing key starts from 0, so adding -1
  /// to an existing 2 leaves 1. The events fire at once unless they are suspended, in which case
  /// they are deferred.
  /// </summary>
  public void AddUnopenedPack(Box key, int value) {
    if (value < 0) {
      CompleteTutorial();
    }
    int amount;
    unopenedAssistantPacks.TryGetValue(key, out amount);
    unopenedAssistantPacks[key] = amount + value;

    if (eventPacksChangedIsSuspended) {
      eventPacksChangedWillRaiseOnResume = true;
    } else {
      AssistantPacksCountChanged();
      NotificationUpdated();
    }
  }

  /// <summary>
  /// Returns 0 for a box that has never been recorded.
  /// </summary>
  public int GetUnopenedAssistantPacksCount(Box key) {
    int amount = 0;
    unopenedAssistantPacks.TryGetValue(key, out amount);
    return amount;
  }

  public class ShopBundleInfoReward {
    public CreatureTemplate.CreatureType[] Creatures { get; private set; }
    public PaintManager.Paint[] Paints { get; private set; }

    public ShopBundleInfoReward(CreatureTemplate.CreatureType[] creatures, PaintManager.Paint[] paints) {
      Creatures = creatures;
      Paints = paints;
    }
  }

  public class ShopBundleInfo {
    public QuestReward Currencies { get; private set; }
    public int Packs { get; private set; }
    public int Image { get; private set; }

    public ShopBundleInfo(QuestReward currencies, int packs, int image) {
      Currencies = currencies;
      Packs = packs;
      Image = image;
    }
  }

  /// <summary>
  /// Count is the end marker for the Init and LoadItems loops. A new box placed before it gets its
  /// own reward table and config keys automatically.
  /// </summary>
  public enum Box {
    Shop_Box1 = 0,
    LegBox,
    Count
  }

  public enum ShopBundleCategory {
    None,
    RandomCoinsBundle,
    RandomPremBundle
  }

  /// <summary>
  /// Loading skips None. Every other value needs an entry in ShopBundleRewards, because purchase
  /// and unlock lookups index that table directly.
  /// </summary>
  public enum ShopBundleType {
    None,
    Starter,
    Swat,
    Circus,
    CoinsBundle1,
    CoinsBundle2,
    CoinsBundle3,
    CoinsBundle4,
    CoinsBundle5,
    PremBundle1,
    PremBundle2,
    PremBundle3,
    PremBundle4,
    PremBundle5
  }
}
