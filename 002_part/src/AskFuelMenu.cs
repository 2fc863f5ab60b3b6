/*
 * Lists the Facebook friends permitted for the current request mode as checkable panels and sends
 * an ask-fuel or send-fuel request to the checked ones; the menu closes only if the request
 * succeeds. Init must run before Show, because the stored mode picks the texts and filters the
 * friends when the panels are built. Show subscribes to the friend-list events, replays their
 * current state at once and then starts loading. Hide and OnDisable both unsubscribe. A select-all
 * toggle and the panels' own clicks are kept in step, and the send button is usable only while a
 * list exists and at least one friend is checked.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System.Linq;
using FacebookManager;
using UnityEngine;
using UnityEngine.UI;

public class AskFuelMenu : WindowMenu {
    [SerializeField] private PrefabInstance toggleSelectAllInstance;
    [SerializeField] private TextV2 caption;
    [SerializeField] private Button button;
    [SerializeField] private GridLayoutGroup gridLayoutGroup;    
    [SerializeField] private AskFuelMenuPanel panelPrefab;
    [SerializeField] private TextV2 textTomorrow;
    [SerializeField] private RectTransform activityIndicator;

    private List<AskFuelMenuPanel> panels = new List<AskFuelMenuPanel>();
    private FbRequests.RequestMode mode;
    private Toggle selectAllToggle;
    private bool ignoreToggleEvent;
    /// <summary>
    /// Looked up once from the prefab instance and cached on first access.
    /// </summary>
    private Toggle SelectAllToggle {
        get {
            return selectAllToggle ?? (selectAllToggle = toggleSelectAllInstance.GetInstance<Toggle>());
        }
    }

    protected override void Awake() {
        base.Awake();
        FullscreenCloseButtonClicked.AddListener(RaiseMenuClosed);
        SelectAllToggle.onValueChanged.AddListener(OnSelectAllToggleChanged);
        SelectAllToggle.GetComponentInChildren<TextV2>().text = LocalizationManager.Instance.Get("menu.askfuel.selectall");
        button.onClick.AddListener(OnButtonClicked);
    }

    public void Init(FbRequests.RequestMode mode) {
        this.mode = mode;
        caption.text = LocalizationManager.Instance.Get(mode == FbRequests.RequestMode.AskFuel ? "menu.askfuel.askfuel" : "menu.askfuel.sendfuel");
        button.GetComponentInChildren<TextV2>().text = LocalizationManager.Instance.Get(mode == FbRequests.RequestMode.AskFuel ? "gui.btn.ask" : "gui.btn.send");
        // The flag makes OnSelectAllToggleChanged return early, so this reset only changes the
        // toggle. The panels do not need it, because each panel checks itself in its own Init.
        ignoreToggleEvent = true;
        SelectAllToggle.isOn = true;
        ignoreToggleEvent = false;
        textTomorrow.text = LocalizationManager.Instance.Get(mode == FbRequests.RequestMode.AskFuel ? "menu.askfuel.asklimit" : "menu.askfuel.sendlimit");
    }

    public override void Show() {
        base.Show();
        Subscribe();
        FacebookManager.FbFriends.LoadFriendList();
    }

    public override void Hide() {
        Unsubscribe();
        base.Hide();
    }

    /// <summary>
    /// Covers a deactivation that skips Hide. Removing a handler that is not attached does nothing,
    /// so unsubscribing twice is harmless.
    /// </summary>
    private void OnDisable() {
        Unsubscribe();
    }

    private void Subscribe() {
        FacebookManager.FbFriends.FriendListLoadingStateChanged += FbFriends_FriendListLoadingStateChanged;
        // Each handler is called straight away with the current state, so the indicator and the
        // panels are right even if no change event follows.
        FbFriends_FriendListLoadingStateChanged(FacebookManager.FbFriends.IsLoadingFriendList);
        FacebookManager.FbFriends.FriendListStateChanged += FbFriends_FriendListStateChanged;
        FbFriends_FriendListStateChanged(FacebookManager.FbFriends.HasFriendList);
    }

    private void Unsubscribe() {
        FacebookManager.FbFriends.FriendListLoadingStateChanged -= FbFriends_FriendListLoadingStateChanged;
        FacebookManager.FbFriends.FriendListStateChanged -= FbFriends_FriendListStateChanged;
    }

    private void FbFriends_FriendListLoadingStateChanged(bool isLoading) {
        activityIndicator.gameObject.SetActive(isLoading);
    }
    
    /// <summary>
    /// Rebuilds the grid from scratch by destroying every child, then creates one checked panel for
    /// each permitted friend, but only when a list is loaded.
    /// </summary>
    private void FbFriends_FriendListStateChanged(bool hasList) {        
        int childCount = gridLayoutGroup.transform.childCount;
        for (int childNumber = childCount - 1; childNumber >= 0; childNumber--) {
            Destroy(gridLayoutGroup.transform.GetChild(childNumber).gameObject);
        }
        panels.Clear();
        bool hasPanels = false;
        if (hasList) {
            IEnumerable<FbFriend> friendList = FacebookManager.FbRequests.GetPermittedFriends(mode);
            foreach (FbFriend friend in friendList) {
                AskFuelMenuPanel panel = Instantiate(panelPrefab, gridLayoutGroup.transform, false);
                panel.Init(friend);
                panels.Add(panel);
                panel.Clicked += OnPanelClicked;
                panel.gameObject.SetActive(true);
                hasPanels = true;
            }
        }
        // The limit text appears whenever no panel was made, whether the list is missing or every
        // friend was filtered out.
        textTomorrow.gameObject.SetActive(!hasPanels);
        UpdateButton();
    }

    private void UpdateButton() {
        bool hasList = FacebookManager.FbFriends.HasFriendList;
        // For example, with a loaded list of three panels that are all unchecked, the button is
        // grayed out.
        bool isEnabled = hasList && panels.Any(p => p.IsChecked);
        Disabler.SetUIElementInteractableOrGrayscale(button, isEnabled);
    }

    private void OnButtonClicked() {
        IEnumerable<FbFriend> friendList = panels.Where(p => p.IsChecked).Select(p => p.Friend);        
        // A failed request leaves the menu open, so the user can try again.
        FacebookManager.FbRequests.SendRequest(mode, friendList, success => {
            if (success) {
                RaiseMenuClosed();
            }
        });
    }

    private void OnSelectAllToggleChanged(bool isOn) {
        if (ignoreToggleEvent) {
            return;
        }
        SelectAllToggle.isOn = isOn;
        // Setting IsChecked goes through the panel's SetChecked, which does not raise Clicked, so
        // OnPanelClicked does not fire once for each panel.
        foreach (AskFuelMenuPanel panel in panels) {
            panel.IsChecked = isOn;
        }
        UpdateButton();
    }

    private void OnPanelClicked(bool isChecked) {
        // Unchecking any friend clears select-all while leaving the other panels as they are.
        // Checking every friend again by hand does not turn select-all back on.
        if (!isChecked && SelectAllToggle.isOn) {
            ignoreToggleEvent = true;
            SelectAllToggle.isOn = false;
            ignoreToggleEvent = false;
        }
        UpdateButton();
    }
}
