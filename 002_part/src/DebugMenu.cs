/*
 * Builds and runs an in-game debug panel. Awake wires each serialized button and toggle to a
 * handler, creates more buttons and toggles at runtime from two prefabs, and restores the last
 * open tab. Most toggles mirror a flag in Settings.Instance.LocalSave: each starts from the stored
 * flag and writes it back on change, so choices are kept between runs. Cheat buttons change game
 * singletons such as stamina, items, stars, buffs, XP and car parts, and a summary text is rebuilt
 * whenever one of them raises a change event. OnEnable subscribes to those events and to login
 * events, and OnDisable removes the same subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.UI.Common.Discounts.Debug;
using Assets.Scripts.UI.Common.Rewards.Debug;
using Assets.Scripts.UI.Common.UnitsUpgradePopup.Debug;
using Facebook.Unity;
using Leaderboards;
using SaveGame;
using FacebookManager;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class DebugMenu : WindowMenu
{
    /// <summary>
    /// Tab background colours: TabSelected paints the chosen tab with TabActive and every other tab
    /// with TabInactive.
    /// </summary>
    private static readonly Color TabActive = new Color32(248, 216, 152, 255);
    private static readonly Color TabInactive = new Color32(165, 126, 138, 255);

    /// <summary>
    /// Links one tab button and its background image to a section index. Index is what TabSelected
    /// compares against and passes to the section selector, so it need not match the tab's position
    /// in the list.
    /// </summary>
    [Serializable]
    private class TabIndex
    { 
        [SerializeField]
        private int index;

        public int Index
        {
            get { return index; }
        }

        [SerializeField]
        private Button button;

        public Button Button
        {
            get { return button; }
        }

        [SerializeField]
        private Image background;

        public Image Background
        {
            get { return background; }
        }
    }

    /// <summary>
    /// Filled in the inspector. InitTabs registers a click handler for each entry, and TabSelected
    /// recolours all of them.
    /// </summary>
    [SerializeField]
    private List<TabIndex> tabs;

    /// <summary>
    /// Shows one section at a time. TabSelected sets ActiveSectionIndex to the chosen tab index.
    /// </summary>
    [SerializeField]
    private SectionSelector sections;

    [SerializeField]
    private Toggle simulationToggle;

    [SerializeField]
    private Toggle disableSavingToggle;

    [SerializeField]
    private Toggle disableAnalyticsToggle;

    [SerializeField]
    private Toggle failIAPValidationToggle;

    [SerializeField]
    private Toggle ignoreRequiredUpdateToggle;

    [SerializeField]
    private Toggle prodConfigToggle;

    [SerializeField]
    private Toggle syncToggle;

    [SerializeField]
    private TextV2 textIdentityId;

    [SerializeField]
    private RectTransform groupVersion;

    [SerializeField]
    private TextV2 textBuildVersion;

    [SerializeField]
    private TextV2 textBuildDate;

    [SerializeField]
    private Button clearProgress;

    [SerializeField]
    private Button openProgress;
    
    [SerializeField]
    private Button openZombies;

    [SerializeField]
    private Button addItemsButton;

    [SerializeField]
    private Button buttonAddItem;

    [SerializeField]
    private Button buttonRemoveItem;

    [SerializeField]
    private Button addCarPartsButton;

    [SerializeField]
    private Button buttonAddCarPart;

    [SerializeField]
    private Button getExpButton;

    [SerializeField]
    private Button getStaminaButton;

    [SerializeField]
    private Button buttonFreePurchases;

    [SerializeField]
    private VerticalLayoutGroup groupSDK;

    [SerializeField]
    private Button buttonGameCenterLogin;

    [SerializeField]
    private TextV2 textFbUserName;

    [SerializeField]
    private Button buttonException;

    [SerializeField]
    private Button buttonCrash;

    [SerializeField]
    private Button buttonAddStamina;

    [SerializeField]
    private Button buttonRemoveStamina;

    [SerializeField]
    private Button buttonAddBuff;

    [SerializeField]
    private Button buttonRemoveBuff;
    
    /// <summary>
    /// Not serialized. Awake creates it from buttonWithTextPrefab and assigns it before
    /// UpdateButtons first writes its label, which happens in OnEnable.
    /// </summary>
    private Button buttonMillionHP;

    [SerializeField]
    private Button buttonMissionPasser;

    [SerializeField]
    private Button buttonTimeFromDevice;

    [SerializeField]
    private Button buttonUploadLogs;

    [SerializeField]
    private Button buttonClearNotifs;

    [SerializeField]
    private Button buttonPrintNotifs;

    [SerializeField]
    private Button buttonScheduleNotifs;

    [SerializeField]
    private Material materialGrayscale;

    [SerializeField]
    private TextV2 cheatsInfoText;


    [SerializeField]
    private Toggle debugVideoToggle;

    [SerializeField]
	private Toggle canvasDebugToggle;

    [SerializeField]
    private Button buttonAddStars;

    [SerializeField]
    private Button buttonRemoveStar;

    [SerializeField]
    private Button buttonAddStar;

    [SerializeField]
    private Button buttonOpenSet;

    [SerializeField]
    private Toggle debugEffectsToggle;

    [SerializeField]
    private Toggle immortalBasesToggle;

    [SerializeField]
    private Button buttonAddRank;

    [SerializeField]
    private Button buttonAddXp;

    [SerializeField]
    private InputField startMissionInput;

    [SerializeField]
    private Button startMissionButton;

    [SerializeField]
    private GreenButton buttonWithTextPrefab;

    [SerializeField]
    private Toggle prefabToggle;
    
    [SerializeField] 
    private Button killTutorials;
    
    [SerializeField]
    private Button buttonAddPaint;

    [SerializeField]
    private Button discountsDebugButton;

    [SerializeField]
    private DebugMenuDiscounts discountsDebugMenuPrefab;
    
    
    [SerializeField]
    private Button localTimeDebugButton;

    [SerializeField]
    private DebugMenuLocalTime debugMenuLocalTimePrefab;
    
    [SerializeField]
    private Button generateSellerRewards;

	[SerializeField]
	private DebugMenuRewards debugMenuRewardsPrefab;

    [SerializeField]
    private Button debugRewardsButton;

    [SerializeField]
    private DebugMenuUpgradeUnits debugMenuUpgradeUnitsPrefab;

    [SerializeField]
    private Button debugUpgradeUnitsButton;

    [SerializeField]
    private Toggle debugVictoryRewards;
    
    [SerializeField]
    private Button clearProgressSyncOff;

    [SerializeField]
    private InputField timeScaleInput;

    [SerializeField]
    private Button setTimeScaleButton;

    [SerializeField]
    private Button pvpMenuButton;

    [SerializeField]
    private Button clearPVPProgressButton;

    /// <summary>
    /// Both feature toggles are created in Awake from prefabToggle under groupFeaturesLeft rather
    /// than assigned in the inspector.
    /// </summary>
    private Toggle togglePremEnabled;

    private Toggle toggleSet8Enabled;

    [SerializeField]
    private VerticalLayoutGroup groupCheatsOther;

    [SerializeField]
    private VerticalLayoutGroup groupTools1;

    [SerializeField]
    private VerticalLayoutGroup groupTools3;


    /// <summary>
    /// Runtime buttons created in Awake. They are kept only so their click handlers can be attached
    /// after creation.
    /// </summary>
    private Button buttonShowTwoAlerts;

    private Button buttonShowPVPAvailableMenu;
    private Button buttonShowAchievements;

    private Button buttonResetAchievements;

    private Button buttonLoadAchievements;

    private Button buttonPostAllAchievements;

    [SerializeField]
    private VerticalLayoutGroup groupFeaturesLeft;

    [SerializeField]
    private VerticalLayoutGroup groupFeaturesRight;

    /// <summary>
    /// Each toggle gets its isOn value from the saved flag before its listener is added, so setting
    /// the starting state does not call the handler and write the flag back.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        simulationToggle.isOn = Settings.Instance.LocalSave.DebugSimulation;
        simulationToggle.onValueChanged.AddListener(OnSimulationToggleChanged);

        disableSavingToggle.isOn = Settings.Instance.LocalSave.IsSavingDisabled;
        disableSavingToggle.onValueChanged.AddListener(OnDisableSavingToggleChanged);

        disableAnalyticsToggle.isOn = Settings.Instance.LocalSave.IsAnalyticsDisabled;
        disableAnalyticsToggle.onValueChanged.AddListener(OnDisableAnalyticsToggleChanged);

        // The toggle counts as on whenever the counter is above zero.
        // OnFailIAPValidationToggleChanged sets the counter to 2 or 0.
        failIAPValidationToggle.isOn = Settings.Instance.LocalSave.FailIAPValidationCounter > 0;
        failIAPValidationToggle.onValueChanged.AddListener(OnFailIAPValidationToggleChanged);

        ignoreRequiredUpdateToggle.isOn = Settings.Instance.LocalSave.IgnoreRequiredUpdate;
        ignoreRequiredUpdateToggle.onValueChanged.AddListener(OnIgnoreRequiredUpdateToggleChanged);

        // Created at runtime, so the label text comes from the string passed here rather than from
        // the scene.
        togglePremEnabled = AddToggleWithText(groupFeaturesLeft.transform, "Prem");
        togglePremEnabled.isOn = Settings.Instance.LocalSave.IsPremEnabled;
        togglePremEnabled.onValueChanged.AddListener(OnPremEnabledToggleChanged);

        toggleSet8Enabled = AddToggleWithText(groupFeaturesLeft.transform, "Set 8");
        toggleSet8Enabled.isOn = Settings.Instance.LocalSave.IsSet8Enabled;
        toggleSet8Enabled.onValueChanged.AddListener(OnIsSet8EnabledToggleChanged);

        prodConfigToggle.isOn = Settings.Instance.LocalSave.UseProductionConfig;
        prodConfigToggle.onValueChanged.AddListener(OnProdConfigToggleChanged);

        syncToggle.isOn = Settings.Instance.LocalSave.IsSyncOn;
        syncToggle.onValueChanged.AddListener(OnSyncToggleChanged);

        clearProgress.onClick.AddListener(ClearProgressDelegate);
        openProgress.onClick.AddListener(OpenProgressDelegate);

        FullscreenCloseButtonClicked.AddListener(RaiseMenuClosed);

        getExpButton.onClick.AddListener(GetExpClicked);

        getStaminaButton.onClick.AddListener(GetStaminaClicked);

        addItemsButton.onClick.AddListener(AddItemsClick);
        // These buttons get a RepeatButton component, whose Clicked event passes a repeat count.
        // Their handlers take an int parameter and pass that count to
        // RepeatButton.GetRepeatMultiplier, except the item handlers, which ignore it.
        buttonAddItem.gameObject.AddComponent<RepeatButton>().Clicked += OnAddItemClicked;

        buttonRemoveItem.gameObject.AddComponent<RepeatButton>().Clicked += OnRemoveItemClicked;

        addCarPartsButton.onClick.AddListener(OnCarPartsButtonClicked);
        buttonAddCarPart.onClick.AddListener(OnCarPartButtonClicked);

        buttonFreePurchases.onClick.AddListener(OnFreePurchasesButtonClicked);

        buttonGameCenterLogin.onClick.AddListener(OnGameCenterLoginButtonClicked);

        buttonException.onClick.AddListener(OnExceptionButtonClicked);
        buttonCrash.onClick.AddListener(OnCrashButtonClicked);

        buttonMissionPasser.onClick.AddListener(OnMissionPasserClicked);

        buttonTimeFromDevice.onClick.AddListener(OnTimeFromDeviceClicked);

        buttonUploadLogs.onClick.AddListener(OnUploadLogsButtonClicked);
        buttonClearNotifs.onClick.AddListener(OnClearNotifsButtonClicked);
        buttonPrintNotifs.onClick.AddListener(OnPrintNotifsButtonClicked);
        buttonScheduleNotifs.onClick.AddListener(OnScheduleNotifsButtonClicked);

        buttonAddStamina.gameObject.AddComponent<RepeatButton>().Clicked += OnButtonAddStaminaClicked;

        buttonRemoveStamina.gameObject.AddComponent<RepeatButton>().Clicked += OnButtonRemoveStaminaClicked;

        buttonAddBuff.gameObject.AddComponent<RepeatButton>().Clicked += OnAddBuffButtonClicked;

        buttonRemoveBuff.gameObject.AddComponent<RepeatButton>().Clicked += OnRemoveBuffButtonClicked;

        debugVideoToggle.isOn = Settings.Instance.LocalSave.IsDebugVideoZoneOn;
        debugVideoToggle.onValueChanged.AddListener(OnDebugVideoToggleChanged);

		// This toggle mirrors whether the debug canvas object is active right now, not a saved
		// flag, so it resets with the scene.
		canvasDebugToggle.isOn = MapController.Instance.CanvasDebug.gameObject.activeSelf;
        canvasDebugToggle.onValueChanged.AddListener(OnFakeAdCanvasToggleChanged);

        buttonAddStars.onClick.AddListener(OnAddStarsClicked);
        buttonRemoveStar.gameObject.AddComponent<RepeatButton>().Clicked += OnRemoveStarClicked;
        buttonAddStar.gameObject.AddComponent<RepeatButton>().Clicked += OnAddStarClicked;


        buttonOpenSet.onClick.AddListener(OnOpenSetClicked);

        debugEffectsToggle.isOn = Settings.Instance.LocalSave.IsDebugEffectsOn;
        debugEffectsToggle.onValueChanged.AddListener(OnDebugEffectsToggleChanged);

        immortalBasesToggle.isOn = Settings.Instance.LocalSave.IsImmortalBasesOn;
        immortalBasesToggle.onValueChanged.AddListener(OnImmortalBasesToggleChanged);

        buttonAddXp.gameObject.AddComponent<RepeatButton>().Clicked += OnAddXpClicked;
        buttonAddRank.onClick.AddListener(OnAddRankClicked);

        openZombies.onClick.AddListener(OnOpenZombiesClicked);

        startMissionButton.onClick.AddListener(OnStartMissionButtonClicked);

		// Extra buttons are instantiated into layout groups, so their order in the panel follows
		// the order of these calls.
		AddButtonWithText(groupSDK.transform, "GC has login view?").onClick.AddListener(OnGcHasLoginViewClicked);

		buttonMillionHP = AddButtonWithText(groupCheatsOther.transform, "Million HP?");
        buttonMillionHP.onClick.AddListener(OnMillionHPButtonClicked);
        buttonShowTwoAlerts = AddButtonWithText(groupCheatsOther.transform, "Show 2 alerts");
        buttonShowTwoAlerts.onClick.AddListener(OnShowTwoAlertsButtonClicked);

        buttonShowPVPAvailableMenu = AddButtonWithText(groupTools3.transform, "Show PVPAvailableMenu");
        buttonShowPVPAvailableMenu.onClick.AddListener(OnShowPVPAvailableButtonClicked);

        buttonShowAchievements = AddButtonWithText(groupTools3.transform, "Show Achs");
        buttonShowAchievements.onClick.AddListener(OnShowAchievementsButtonClicked);

        buttonResetAchievements = AddButtonWithText(groupTools3.transform, "Reset Achs");
        buttonResetAchievements.onClick.AddListener(OnResetAchievementsButtonClicked);

        buttonLoadAchievements = AddButtonWithText(groupTools3.transform, "Load Achs");
        buttonLoadAchievements.onClick.AddListener(OnLoadAchievementsButtonClicked);

        buttonPostAllAchievements = AddButtonWithText(groupTools3.transform, "Post All Achs");
        buttonPostAllAchievements.onClick.AddListener(OnPostAllAchievementsButtonClicked);

		// The advertising-ID button is added only on an Android device, not in the editor.
		if (Utils.Platform.IsAndroid && !Application.isEditor)
		{
			AddButtonWithText(groupSDK.transform, "Get Ad ID").onClick.AddListener(OnGetAdIdClicked);
		}

        killTutorials.onClick.AddListener(OnKillTutorialsClicked);
        
        buttonAddPaint.onClick.AddListener(OnAddPaintClicked);

        discountsDebugButton.onClick.AddListener(OnDiscountsDebugClicked);
        
        localTimeDebugButton.onClick.AddListener(OnLocalTimeDebugClicked);
        
        generateSellerRewards.onClick.AddListener(OnGenerateSellerRewardsClicked);

        debugRewardsButton.onClick.AddListener(OnDebugRewardsButtonClicked);

        debugUpgradeUnitsButton.onClick.AddListener(OnDebugUpgradeUnitsButtonClicked);

        debugVictoryRewards.isOn = Settings.Instance.LocalSave.VictoryMenuDebugRewards;
        debugVictoryRewards.onValueChanged.AddListener(OnDebugVictoryRewardsToggleChanged);
        
        clearProgressSyncOff.onClick.AddListener(OnClearProgressSyncOffClicked);

        pvpMenuButton.onClick.AddListener(OnPVPMenuButtonClicked);
        clearPVPProgressButton.onClick.AddListener(OnClearPVPProgressButtonClicked);

        AddButtonWithText(groupFeaturesRight.transform, "Reload scene").onClick.AddListener(OnReloadSceneClicked);

        // Local variable only: once its listener is added, nothing else refers to this toggle.
        Toggle unitStatsDebugEnabled = AddToggleWithText(groupCheatsOther.transform, "Debug unit stats");
        unitStatsDebugEnabled.isOn = Settings.Instance.LocalSave.DebugUnitStatsEnabled;
        unitStatsDebugEnabled.onValueChanged.AddListener(OnDebugUnitStatsToggleChanged);

        // NOTE: this should be in the end, because transforms recalculations                       
        int safeAreaInsetBottom = ScreenUtils.GetSafeAreaInsetForHUD(ScreenUtils.Edge.Bottom);
        // Moves the version block up by the bottom safe-area inset so the build text stays clear
        // of the screen edge.
        groupVersion.SetAnchoredPosY(groupVersion.anchoredPosition.y + safeAreaInsetBottom);

        textBuildVersion.text = "v." + Game.ApplicationVersionLong;
        textBuildDate.text = BuildNumber.Date;

        // Shows the mission ID from the last successful debug start. OnStartMissionButtonClicked
        // leaves this at 0 when the input was invalid.
        startMissionInput.text = Settings.Instance.LocalSave.LastDebugMissionToStartId.ToString();

        setTimeScaleButton.onClick.AddListener(OnSetTimeScaleButtonClicked);

        // Runs last in Awake, restoring the tab saved by the previous TabSelected call.
        InitTabs();
    }

    void OnPVPMenuButtonClicked()
    {
        // Opens the PVP menu with HideAllMenus and calls Init on it through the present callback.
        MenuManager.Instance.Present<PVPMenu>(delegate(PVPMenu m)
        {
            m.Init();
        }, MenuManager.PresentMenuOptions.HideAllMenus);
    }

    void OnClearPVPProgressButtonClicked()
    {

    }

    /// <summary>
    /// Instantiates a button prefab under the given parent and sets its label. Returns it as a
    /// Button so callers can attach onClick listeners.
    /// </summary>
    Button AddButtonWithText(Transform parentTransform, string text)
    {
        var button = Instantiate(buttonWithTextPrefab, parentTransform, false);
        button.Text.text = text;
        return button;
    }

    /// <summary>
    /// Instantiates the toggle prefab under the given parent. The label is the first TextV2 found
    /// in the toggle's children.
    /// </summary>
    Toggle AddToggleWithText(Transform parentTransform, string text)
    {
        var toggle = Instantiate(prefabToggle, parentTransform, false);
        toggle.GetComponentInChildren<TextV2>().text = text;
        return toggle;
    }

    /// <summary>
    /// Unlocks only the first locked paint on each click. When none are locked, nothing happens and
    /// no message is shown.
    /// </summary>
    void OnAddPaintClicked()
    {
        if (PaintManager.Instance.LockedPaints.Count() < 1)
            return;

        PaintManager.Paint newPaint = PaintManager.Instance.LockedPaints.First();
        PaintManager.Instance.UnlockPaint(newPaint, false, true);
        WarningMessageManager.Instance.ShowMessage("Unlocked: " + newPaint.ToString());
    }

    void OnOpenZombiesClicked()
    {
        ZombiepediaManager.Instance.UnlockAllZombies();
    }

    /// <summary>
    /// Adds exactly the XP still missing for the next rank. For example, with XP 350 and RequiredXP
    /// 500 it adds 150.
    /// </summary>
    void OnAddRankClicked()
    {
        RankStorage.Instance.AddXP(RankStorage.Instance.RequiredXP - RankStorage.Instance.XP);
    }

    /// <summary>
    /// The amount added per call comes from the repeat count, with 10 as the normal value and 20 as
    /// the faster value while the button is held.
    /// </summary>
    void OnAddXpClicked(int repeatCount)
    {
        const int DEFAULT_MULTIPLIER = 10;
        const int ACCELERATED_MULTIPLIER = DEFAULT_MULTIPLIER * 2;

        int multiplier = RepeatButton.GetRepeatMultiplier(repeatCount, DEFAULT_MULTIPLIER, ACCELERATED_MULTIPLIER);

        RankStorage.Instance.AddXP(multiplier);
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Each subscription is followed by a direct call to its handler, so labels show the current
    /// state right away instead of waiting for the next event.
    /// </summary>
    void OnEnable()
    {
        FbLogin.SessionStateChanged += OnFbSessionStateChanged;
        OnFbSessionStateChanged(FbLogin.State);

        LeaderboardService.Instance.AuthenticationChanged += OnLeaderboardAuthenticationChanged;
        OnLeaderboardAuthenticationChanged();


        AWSCognito.Instance.DatasetOpened += OnCognitoDatasetOpened;
        OnCognitoDatasetOpened(AWSCognito.Instance.IdentityId);

        StaminaManager.Instance.StaminaChanged += OnStaminaChanged;
        // Subscribes UpdateCheatsInfo directly. The other data events go through small wrapper
        // handlers whose signatures differ.
        ItemStorage.Instance.ItemChanged += UpdateCheatsInfo;
        RankStorage.Instance.ExpGained += OnExpGained;
        CarPartsManager.Instance.PartsChanged += OnPartsChanged;
        MissionsStorage.Instance.TotalEarnedStarsChanged += OnTotalEarnedStarsChanged;
        BuffManager.Instance.BuffStorageChanged += OnBuffsChanged;

        // UpdateButtons relies on buttonMillionHP, which Awake creates. This works because Awake
        // runs before OnEnable for the same component.
        UpdateButtons();
        UpdateCheatsInfo();
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so the singletons' events stop calling into
    /// this menu while it is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        FbLogin.SessionStateChanged -= OnFbSessionStateChanged;

        LeaderboardService.Instance.AuthenticationChanged -= OnLeaderboardAuthenticationChanged;

        AWSCognito.Instance.DatasetOpened -= OnCognitoDatasetOpened;

        StaminaManager.Instance.StaminaChanged -= OnStaminaChanged;
        ItemStorage.Instance.ItemChanged -= UpdateCheatsInfo;
        RankStorage.Instance.ExpGained -= OnExpGained;
        CarPartsManager.Instance.PartsChanged -= OnPartsChanged;
        MissionsStorage.Instance.TotalEarnedStarsChanged -= OnTotalEarnedStarsChanged;
        BuffManager.Instance.BuffStorageChanged -= OnBuffsChanged;
    }

    /// <summary>
    /// Copies the tab index into a per-iteration local, so each click lambda captures that tab's
    /// own value rather than a shared loop variable.
    /// </summary>
    void InitTabs()
    {
        foreach (var tab in tabs)
        {
            int indx = tab.Index;
            tab.Button.onClick.AddListener(() => TabSelected(indx));
        }

        TabSelected(Settings.Instance.LocalSave.LastDebugTabIndex);
    }

    /// <summary>
    /// Out-of-range indexes, such as a stale saved value, are ignored on App Store builds and fall
    /// back to tab 0 otherwise. The accepted index is saved so InitTabs can restore it next time.
    /// </summary>
    void TabSelected(int index)
    {
        if (index < 0 || index >= tabs.Count)
        {
            if (Game.IsAppStore)
            {
                return;
            }

            index = 0;
        }

        foreach (var tab in tabs)
        {
            // Compares against each tab's configured Index, not its list position.
            Color color = tab.Index == index ? TabActive : TabInactive;
            tab.Background.color = color;
        }

        sections.ActiveSectionIndex = index;
        Settings.Instance.LocalSave.LastDebugTabIndex = index;
    }

    void OnStaminaChanged()
    {
        UpdateCheatsInfo();
    }

    void OnExpGained(int current, int delta)
    {
        UpdateCheatsInfo();
    }

    void OnPartsChanged()
    {
        UpdateCheatsInfo();
    }

    void OnTotalEarnedStarsChanged(int oldCount, int newCount)
    {
        UpdateCheatsInfo();
    }

    void OnBuffsChanged()
    {
        UpdateCheatsInfo();
    }

    /// <summary>
    /// Shows the Facebook user name and ID while logged in, and clears the label in every other
    /// state.
    /// </summary>
    void OnFbSessionStateChanged(FbLogin.LoginState state)
    {
        if (state == FbLogin.LoginState.LoggedIn)
        {
            textFbUserName.text = FbLogin.UserName + " " + FbLogin.UserId;
        }
        else
        {
            textFbUserName.text = string.Empty;
        }
    }

    /// <summary>
    /// Adds one of every item listed in AllItems.
    /// </summary>
    void AddItemsClick()
    {
        foreach (CollectableItem item in ItemStorage.Instance.AllItems)
        {
            ItemStorage.Instance.AddItem(item.Id, 1);
        }
    }

    /// <summary>
    /// Adds one random item picked with the Common seed. The repeat count is not used, so each
    /// repeat adds a single item.
    /// </summary>
    void OnAddItemClicked(int repeatCount)
    {
        CollectableItem item = ItemStorage.Instance.GetRandomItem(null, null, DropManager.RandomSeed.Common);
        ItemStorage.Instance.AddItem(item.Id, 1);
    }

    /// <summary>
    /// Snapshots the available inventory into a list and removes one unit of a random entry. The
    /// integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1. An empty
    /// inventory returns early, before Range is called.
    /// </summary>
    void OnRemoveItemClicked(int repeatCount)
    {
        List<InventoryItem> inventoryItems = ItemStorage.Instance.AvailableInventory.ToList();
        if (inventoryItems.Count == 0)
            return;

        string removeItem = inventoryItems[UnityEngine.Random.Range(0, inventoryItems.Count)].Item.Id;
        ItemStorage.Instance.RemoveItem(removeItem, 1);
    }

    /// <summary>
    /// Adds every known car part once, through AddOwnedPart.
    /// </summary>
    void OnCarPartsButtonClicked()
    {
        foreach (CarPartsManager.CarPartInfo part in CarPartsManager.Instance.AllPartInfos)
        {
            CarPartsManager.Instance.AddOwnedPart(part.Id);
        }
    }

    void OnCarPartButtonClicked()
    {
        CarPartId detail = CarPartsManager.Instance.GetRandomDetail(null, null, DropManager.RandomSeed.Common);
        CarPartsManager.Instance.AddOwnedPart(detail);
    }

    /// <summary>
    /// Every BuffManager.Type except the None and Count values gets the same amount, worked out
    /// from the repeat count.
    /// </summary>
    void OnAddBuffButtonClicked(int repeatCount)
    {
        var types = ((BuffManager.Type[]) Enum.GetValues(typeof(BuffManager.Type))).Where(
                                                                 c => c != BuffManager.Type.None && c != BuffManager.Type.Count);
        foreach (var type in types)
        {
            BuffManager.Instance.AddBuffToStorage(type, RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20));
        }
    }

    /// <summary>
    /// Removal is capped at each buff's current count, so no count goes below zero. For example,
    /// with 3 of a buff and a multiplier of 10, it adds -3.
    /// </summary>
    void OnRemoveBuffButtonClicked(int repeatCount)
    {
        var types = ((BuffManager.Type[])Enum.GetValues(typeof(BuffManager.Type))).Where(
                                                                 c => c != BuffManager.Type.None && c != BuffManager.Type.Count);
        int multiplier = RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20);
        foreach (var type in types)
        {
            int removeValue = Mathf.Min(BuffManager.Instance.GetBuffCount(type), multiplier);
            BuffManager.Instance.AddBuffToStorage(type, -removeValue);
        }
    }

    void GetExpClicked()
    {
        RankStorage.Instance.AddXP(1000);
    }

    /// <summary>
    /// Uses the same AddToStash then AddFromStash pair with equal amounts as
    /// OnButtonAddStaminaClicked, here with a fixed 10.
    /// </summary>
    void GetStaminaClicked()
    {
        StaminaManager.Instance.AddToStash(10);
        StaminaManager.Instance.AddFromStash(10);
    }

    void OnSimulationToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.DebugSimulation = isChecked;
    }

    /// <summary>
    /// The flag is set before the save call in both branches, so the written data already holds the
    /// new value. Both branches save in LocalAndServer mode, passing true when turning saving off
    /// and false when turning it back on.
    /// </summary>
    void OnDisableSavingToggleChanged(bool isChecked)
    {
        if (isChecked)
        {
            Settings.Instance.LocalSave.IsSavingDisabled = true;

            // NOTE: store immidiately to avoid loss of IsSavingDisabled flag (if exception)
            SaveGameService.Instance.SaveUserData("turned IsSavingDisabled on", SaveGameService.SaveMode.LocalAndServer, true);
        }
        else
        {
            Settings.Instance.LocalSave.IsSavingDisabled = false;
            
            SaveGameService.Instance.SaveUserData("turned IsSavingDisabled off", SaveGameService.SaveMode.LocalAndServer, false);
        }
    }

    void OnDisableAnalyticsToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsAnalyticsDisabled = isChecked;
    }

    /// <summary>
    /// Turning this on stores a counter of 2, and turning it off stores 0. Either way the stored
    /// failed purchase ID is cleared.
    /// </summary>
    void OnFailIAPValidationToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.FailIAPValidationCounter = isChecked ? 2 : 0;
        Settings.Instance.LocalSave.FailedIAPID = null;
    }

    void OnIgnoreRequiredUpdateToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IgnoreRequiredUpdate = isChecked;
    }

    void OnProdConfigToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.UseProductionConfig = isChecked;
    }
    
    void OnDebugVideoToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsDebugVideoZoneOn = isChecked;
    }

	/// <summary>
	/// Shows or hides the map's debug canvas directly. Nothing is saved.
	/// </summary>
	void OnFakeAdCanvasToggleChanged(bool isChecked)
    {
		MapController.Instance.CanvasDebug.gameObject.SetActive(isChecked);
    }


    /// <summary>
    /// Saves the sync flag, and starts a synchronization only when sync is being switched on.
    /// </summary>
    void OnSyncToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsSyncOn = isChecked;

        if (isChecked)
        {
            SyncManager.Instance.Synchronize(false);
        }
    }

    void OnDebugEffectsToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsDebugEffectsOn = isChecked;
    }

    void OnImmortalBasesToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsImmortalBasesOn = isChecked;
    }

    void OnDebugVictoryRewardsToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.VictoryMenuDebugRewards = isChecked;
    }

    void OnDebugUnitStatsToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.DebugUnitStatsEnabled = isChecked;
    }

    /// <summary>
    /// The two wipe buttons differ only in the flag passed to Wipe: false here, true for
    /// clearProgressSyncOff.
    /// </summary>
    void ClearProgressDelegate()
    {
        SaveGameService.Instance.Wipe(false);
    }

    void OnClearProgressSyncOffClicked()
    {
        SaveGameService.Instance.Wipe(true);
    }

    /// <summary>
    /// Loads the Map scene and passes a callback that unlocks all units.
    /// </summary>
    void OpenProgressDelegate()
    {
        SceneSwitcher.Instance.LoadScene("Map", delegate
        {
            UnitsManager.Instance.UnlockAllUnits();
        }, true);
    }

    void OnButtonAddStaminaClicked(int repeatCount)
    {
        int stamina = RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20);
        StaminaManager.Instance.AddToStash(stamina);
        StaminaManager.Instance.AddFromStash(stamina);
    }

    /// <summary>
    /// Removes up to the current stamina. For example, with stamina 4 and a multiplier of 10 it
    /// removes 4. At zero stamina it only shows a warning.
    /// </summary>
    void OnButtonRemoveStaminaClicked(int repeatCount)
    {
        if (StaminaManager.Instance.Stamina > 0)
        {
            int stamina = Math.Min(StaminaManager.Instance.Stamina, RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20));
            StaminaManager.Instance.Remove(stamina);
        }
        else
        {
            WarningMessageManager.Instance.ShowMessage("No stamina!");
        }
    }

    void OnAddStarsClicked()
    {
        MissionsStorage.Instance.AddCheatStars(100);
    }

    /// <summary>
    /// Turns the multiplier into a negative amount no larger than the earned total. For example,
    /// with 7 stars and a multiplier of 10 it adds -7, leaving 0.
    /// </summary>
    void OnRemoveStarClicked(int repeatCount)
    {
        int stars = RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20);
        stars = -Math.Min(MissionsStorage.Instance.GetTotalEarnedStars(), stars);
        MissionsStorage.Instance.AddCheatStars(stars);
    }

    void OnAddStarClicked(int repeatCount)
    {
        int stars = RepeatButton.GetRepeatMultiplier(repeatCount, 10, 20);

        MissionsStorage.Instance.AddCheatStars(stars);
    }

    void OnReloadSceneClicked()
    {
        SceneSwitcher.Instance.LoadScene("Map", null, true);
    }

    /// <summary>
    /// Marks the current set to be opened by force, then reloads the Map scene.
    /// </summary>
    void OnOpenSetClicked()
    {
        MapController.Instance.MapViewer.ForceOpenCurrentSet();
        SceneSwitcher.Instance.LoadScene("Map", null, true);
    }

    /// <summary>
    /// Flips a static debug flag and refreshes the button labels so the ON/OFF text matches.
    /// </summary>
    void OnFreePurchasesButtonClicked()
    {
        DebugDefines.IsFreePurchases = !DebugDefines.IsFreePurchases;

        UpdateButtons();
    }

    /// <summary>
    /// Logs in when not authenticated and logs out otherwise. With the stub leaderboard, a native
    /// alert first picks the stub player: the positive button selects index 0 and the other selects
    /// 1. Authentication starts only after the alert answers.
    /// </summary>
    void OnGameCenterLoginButtonClicked()
    {
        if (!LeaderboardService.Instance.IsAuthenticated)
        {
            if (LeaderboardService.Instance.Leaderboard is GameCenterStub)
            {
                GameCenterStub stub = (GameCenterStub)LeaderboardService.Instance.Leaderboard;

                NativeAlertCallback alertCallback = delegate(NativeAlertButton button)
                {
                    stub.StubPlayerIndex = (button == NativeAlertButton.Positive) ? 0 : 1;
                    DoLeaderboardAuthWithUI();
                };

                NativeAlert.Instance.Show("Choose stub GC player index", alertCallback, "N1", "N2", false);
            }
            else
            {
                DoLeaderboardAuthWithUI();
            }
        }
        else
        {
            LeaderboardService.Instance.Logout();
        }
    }

    void DoLeaderboardAuthWithUI()
    {
        LeaderboardService.Instance.AuthenticateWithUI(delegate
        {
            Debug.Log("DebugMenu.OnGameCenterLoginButtonClicked, AuthenticateWithUI completed");
        });
    }

    /// <summary>
    /// Throws on purpose from the click handler, to test exception handling.
    /// </summary>
    void OnExceptionButtonClicked()
    {
        throw new UnityException("Simulated exception");
    }

    void OnCrashButtonClicked()
    {
        NativeCrash.Instance.Crash();
    }


    void OnMissionPasserClicked()
    {
        Settings.Instance.LocalSave.IsMissionPasserOn = !Settings.Instance.LocalSave.IsMissionPasserOn;

        UpdateButtons();
    }

    /// <summary>
    /// After flipping the device-time flag, the map load screen is shown.
    /// </summary>
    void OnTimeFromDeviceClicked()
    {
        Settings.Instance.LocalSave.IsTimeFromDeviceOn = !Settings.Instance.LocalSave.IsTimeFromDeviceOn;

        UpdateButtons();

        MapController.Instance.ShowLoadScreen();
    }

    /// <summary>
    /// Greys out the upload button while an upload runs, so it cannot start twice. The callback
    /// shows the result message and turns the button back on.
    /// </summary>
    void OnUploadLogsButtonClicked()
    {
        Disabler.SetUIElementInteractableOrGrayscale(buttonUploadLogs, false, materialGrayscale);

        LogCollector.Instance.Upload(delegate (string message)
        {
            // The upload can finish after this menu is destroyed. Unity's overloaded equality
            // makes a destroyed component compare equal to null, so the callback stops before
            // touching the UI.
            if (this == null)
            {
                return;
            }

            WarningMessageManager.Instance.ShowMessage(message);

            Disabler.SetUIElementInteractableOrGrayscale(buttonUploadLogs, true, null);
        });
    }

    void OnClearNotifsButtonClicked()
    {
        NotificationManager.Instance.ClearNotifications();
    }

    void OnPrintNotifsButtonClicked()
    {
        NotificationManager.Instance.PrintLocalNotifications();
    }

    void OnScheduleNotifsButtonClicked()
    {
        NotificationManager.Instance.ScheduleNotificationsAndUpdateBadgeNumber();
    }

    /// <summary>
    /// The saved ID and the input are reset to 0 before validation. Input that does not parse, or
    /// an ID not in Missions, leaves 0 saved. Only a valid ID, for example "42", is written back
    /// and used to start the battle.
    /// </summary>
    void OnStartMissionButtonClicked()
    {
        // read
        string missionIdString = startMissionInput.text;
        int missionId;

        // 0 invisible
        Settings.Instance.LocalSave.LastDebugMissionToStartId = 0;
        startMissionInput.text = Settings.Instance.LocalSave.LastDebugMissionToStartId.ToString();

        bool canParse = int.TryParse(missionIdString, out missionId);
        if (!canParse)
        {
            Debug.Log("Can parse id: " + startMissionInput.text + "; Debug mission start disabled");
            return;
        }

        if (!MissionsStorage.Instance.Missions.ContainsKey(missionId))
        {
            Debug.Log("Mission not found: " + missionId + "; Debug mission start disabled");
            return;
        }

        Settings.Instance.LocalSave.LastDebugMissionToStartId = missionId;
        startMissionInput.text = missionId.ToString();


        // preload set if needed
        var mission = MissionsStorage.Instance.Missions[missionId];
        // If the mission's set is visible, the set is changed first and the battle loads in the
        // ChangeSet callback. Otherwise the battle loads at once with a warning.
        if (SetManager.Instance.AllVisibleSetsIds.Contains(mission.SetId))
        {
            SetManager.Instance.ChangeSet(mission.SetId, delegate
            {
                MapController.Instance.LoadBattle(mission);
            });
        }
        else
        {
            Debug.LogWarning("Set not found: " + mission.SetId + "; Ignoring this (expect exception at mission exit)");
            MapController.Instance.LoadBattle(mission);
        }
    }

    /// <summary>
    /// Reads the input as a whole-number percentage. "50" gives a timeScale of 0.5 and "200" gives
    /// 2. Text such as "1.5" fails to parse and leaves timeScale unchanged.
    /// </summary>
    void OnSetTimeScaleButtonClicked()
    {
        string timeScaleString = timeScaleInput.text;
        int timeScale = 0;

        bool canParse = int.TryParse(timeScaleString, out timeScale);
        if (!canParse)
        {
            Debug.Log("invalid time scale value");
            return;
        }
        Time.timeScale = (float)timeScale / 100.0f;
    }
    
    /// <summary>
    /// Shows, in a native alert, whether Game Center has a login view.
    /// </summary>
    void OnGcHasLoginViewClicked()
    {
		NativeAlert.Instance.Show("Game Center Has Login View = " + LeaderboardService.Instance.GameCenterHasLoginView, null, null, null, false);
    }

	/// <summary>
	/// The ad ID arrives asynchronously and is shown in a native alert when the request calls back.
	/// </summary>
	void OnGetAdIdClicked()
	{
		Plugins.AndroidAdvertisingId.RequestId(delegate(string id)
		{
			NativeAlert.Instance.Show("Android Ad ID = " + id, null, null, null, false);
		});
	}

    /// <summary>
    /// Marks all tutorials as passed, then reloads the Map scene.
    /// </summary>
    void OnKillTutorialsClicked()
    {
        TutorialStorage.Instance.PassAll();
        SceneSwitcher.Instance.LoadScene("Map", null, true);
    }

    /// <summary>
    /// The login button's label shows the player alias and ID when authenticated, and a login
    /// prompt otherwise.
    /// </summary>
    void OnLeaderboardAuthenticationChanged()
    {
        string buttonTitle;
        if (LeaderboardService.Instance.IsAuthenticated)
        {
            buttonTitle = string.Format("GC: {0} ({1})", LeaderboardService.Instance.PlayerAlias, LeaderboardService.Instance.PlayerId);
        }
        else
        {
            buttonTitle = "Game Center Login";
        }

        buttonGameCenterLogin.GetComponentInChildren<TextV2>().text = buttonTitle;
    }

    /// <summary>
    /// Sub-menus are instantiated from prefabs under the HUD canvas. The local-time menu is the
    /// exception and goes under the debug canvas.
    /// </summary>
    void OnDiscountsDebugClicked()
    {
        Instantiate(discountsDebugMenuPrefab, MapController.Instance.CanvasHUD.transform);
    }
    
    /// <summary>
    /// Turns the debug canvas on before adding the local-time menu to it, and updates the canvas
    /// toggle to match. Setting isOn runs the toggle's handler, which activates the canvas again.
    /// </summary>
    void OnLocalTimeDebugClicked()
    {
        MapController.Instance.CanvasDebug.gameObject.SetActive(true);
        canvasDebugToggle.isOn = MapController.Instance.CanvasDebug.gameObject.activeSelf;
        Instantiate(debugMenuLocalTimePrefab, MapController.Instance.CanvasDebug.transform);
    }
    
    /// <summary>
    /// Generates seller slots for the NTP-based date from ConfigAndDateLoader.
    /// </summary>
    void OnGenerateSellerRewardsClicked()
    {
        SellerManager.Instance.GenerateSellSlots(ConfigAndDateLoader.Instance.NTPBasedDate);
    }

    void OnDebugRewardsButtonClicked()
    {
        Instantiate(debugMenuRewardsPrefab, MapController.Instance.CanvasHUD.transform);
    }

    void OnDebugUpgradeUnitsButtonClicked()
    {
        Instantiate(debugMenuUpgradeUnitsPrefab, MapController.Instance.CanvasHUD.transform);
    }

    /// <summary>
    /// A null or empty identity ID is shown as "unknown".
    /// </summary>
    void OnCognitoDatasetOpened(string identityId)
    {
        textIdentityId.text = string.IsNullOrEmpty(identityId) ? "unknown" : identityId;
    }

    /// <summary>
    /// Flips the saved MillionHP flag and refreshes the labels so the button shows the new state.
    /// </summary>
    void OnMillionHPButtonClicked()
    {
        Settings.Instance.LocalSave.MillionHP = !Settings.Instance.LocalSave.MillionHP;
        UpdateButtons();

    }

    void OnPremEnabledToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsPremEnabled = isChecked;
    }

    void OnIsSet8EnabledToggleChanged(bool isChecked)
    {
        Settings.Instance.LocalSave.IsSet8Enabled = isChecked;
    }

    /// <summary>
    /// Shows two native alerts one after the other, sharing one callback. A positive answer in
    /// either opens the PlatformConstants.DownloadDAZW URL.
    /// </summary>
    void OnShowTwoAlertsButtonClicked()
    {
        NativeAlertCallback callback = delegate (NativeAlertButton button)
        { 
            if (button == NativeAlertButton.Positive)
            {
                Application.OpenURL(PlatformConstants.DownloadDAZW);
            }
        };

        NativeAlert.Instance.Show("test1", callback, "OK", "No", false);
        NativeAlert.Instance.Show("test2", callback, "OK", "No", false);
    }

    void OnShowPVPAvailableButtonClicked()
    {
        MenuManager.Instance.Present<PVPAvailableMenu>(delegate(PVPAvailableMenu m)
        {
            m.Init();
        }, MenuManager.PresentMenuOptions.HideAllMenus);
    }

    /// <summary>
    /// Shows achievements only after leaderboard authentication succeeds. Otherwise the service
    /// shows a warning.
    /// </summary>
    void OnShowAchievementsButtonClicked()
    {
        LeaderboardService.Instance.AuthenticateAndExecuteActionOrShowWarning(delegate
        {
            AchievementService.Instance.Show();
        });
    }

    void OnResetAchievementsButtonClicked()
    {
        AchievementService.Instance.ResetAll();
    }

    /// <summary>
    /// Loading achievements needs a signed-in and synced state. Otherwise only a warning message is
    /// shown.
    /// </summary>
    void OnLoadAchievementsButtonClicked()
    {
        if (!SyncManager.Instance.IsLoggedInAndSynced)
        {
            WarningMessageManager.Instance.ShowMessage("Not signed in or synced");
            return;
        }

        AchievementService.Instance.Load();
    }

    void OnPostAllAchievementsButtonClicked()
    {
        AchievementService.Instance.PostAll();
    }

    /// <summary>
    /// Rewrites the ON/OFF labels of the four buttons backed by flags. Each handler that flips one
    /// of those flags calls this afterwards.
    /// </summary>
    void UpdateButtons()
    {
        string freePurchaseState = (DebugDefines.IsFreePurchases) ? "ON" : "OFF";
        buttonFreePurchases.GetComponentInChildren<TextV2>().text = "Free purchases: " + Environment.NewLine + freePurchaseState;

        string missionPasserState = (Settings.Instance.LocalSave.IsMissionPasserOn) ? "ON" : "OFF";
        buttonMissionPasser.GetComponentInChildren<TextV2>().text = "MissionPasser: " + Environment.NewLine + missionPasserState;

        string useTimeFromDeviceState = (Settings.Instance.LocalSave.IsTimeFromDeviceOn) ? "ON" : "OFF";
        buttonTimeFromDevice.GetComponentInChildren<TextV2>().text = "Time from device: " + Environment.NewLine + useTimeFromDeviceState;

        string totalHPState = (Settings.Instance.LocalSave.MillionHP) ? "ON" : "OFF";
        buttonMillionHP.GetComponentInChildren<TextV2>().text = "Million HP: " + Environment.NewLine + totalHPState;
    }

    /// <summary>
    /// Rebuilds the whole cheat summary from the live singletons on each change event, not just the
    /// value that changed.
    /// </summary>
    void UpdateCheatsInfo()
    {
        var source = new StringBuilder();
        source.AppendLine(string.Format("Stamina: {0}", StaminaManager.Instance.Stamina));
        source.AppendLine(string.Format("Stars: {0}", MissionsStorage.Instance.GetTotalEarnedStars()));
        source.AppendLine(string.Format("Items: {0}", ItemStorage.Instance.AvailableItemsCount));
        source.AppendLine(string.Format("Level: {0}", RankStorage.Instance.PlayerLevel));
        source.AppendLine(string.Format("XP: {0}", RankStorage.Instance.XP));
        source.AppendLine(string.Format("CarParts: {0}", CarPartsManager.Instance.OwnedPartsCount));
        source.AppendLine(string.Format("Buff Enhanced: {0}", BuffManager.Instance.GetBuffCount(BuffManager.Type.EnhancedTeam)));
        source.AppendLine(string.Format("Buff Generator: {0}", BuffManager.Instance.GetBuffCount(BuffManager.Type.ImprovedGenerator)));
        // The last line uses Append instead of AppendLine, so the text has no trailing newline.
        source.Append(string.Format("Buff Drink: {0}", BuffManager.Instance.GetBuffCount(BuffManager.Type.EnergyDrink)));
        cheatsInfoText.text = source.ToString();
    }
}
