/*
 * Keeps a singleton stack of open menus for each priority, shows and hides them, saves and
 * restores the menus hidden beneath a newly presented one, and positions the HUD bars. Present
 * checks priority and may save the open menus' state. It then hides the top menu or all menus
 * before DoPresent shows the new one. DoPresent hooks MenuClosed so that a closed menu is hidden
 * and then unloaded through its getter, and a Default close brings the saved menus back through
 * RestoreMenus once hiding ends. busyCounter counts presents, hides and restores in flight; when
 * it drops to zero with no Normal menu open, saved states are cleared and AllMenusClosed fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using UI.Blockers;

/// <summary>
/// Instance is set in Awake and cleared in OnDestroy. Menus are reached only through the
/// ICommonMenuGetter entries in menuStorage, one per prefab or bundle.
/// </summary>
public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Count is a sentinel value. GetBarTransform throws for it and for BuffBar, so neither can be
	/// shown, moved or disabled.
	/// </summary>
	public enum Bar
	{
		CoinsBar,
		FuelBar,
		RankBar,
		StarBar,
		BuffBar,
		PremBar,

		Count
	}

	public static MenuManager Instance { get; private set; }

	public TimeBoxesQuestButton TimeBoxesQuestButton { get; set; }

	public CurrencyBar CoinsBar { get; private set; }

	public CurrencyBar PremBar { get; private set; }

	public FuelBar StaminaBar
	{
		get
		{
			return staminaBar;
		}
	}

	public PlayerRank RankBar
	{
		get
		{
			return rankBar;
		}
	}

	public WaterBar WaterBar
	{
		get
		{
			return waterBar;
		}
	}

	public RageBar RageBar
	{
		get
		{
			return rageBar;
		}
	}

	public StarBar StarBar
	{
		get
		{
			return starBar;
		}
	}

	public EventZombiesCounter ZombiesCounter
	{
		get
		{
			return zombiesCounter;
		}
	}

	/// <summary>
	/// Created from its prefab on first access and cached for later calls.
	/// </summary>
	public FlyingMoney FlyingMoney
	{
		get
		{
			if (flyingMoney == null)
			{
				flyingMoney = prefabInstanceFlyingMoney.GetInstance<FlyingMoney>();
			}

			return flyingMoney;
		}
	}

	public enum MenuPriority
	{
		Normal,
		High,
	}

	[SerializeField]
	private BottomButtonsPanel bottomButtonsPanel;

	[SerializeField]
	private SetChangeButton setChangeButton;

	[SerializeField]
	private PrefabInstance prefabInstanceCoinsBar;

	[SerializeField]
	private PrefabInstance prefabInstancePremBar;

	[SerializeField]
	private FuelBar staminaBar;

	[SerializeField]
	private PlayerRank rankBar;

	[SerializeField]
	private WaterBar waterBar;

	[SerializeField]
	private RageBar rageBar;

	[SerializeField]
	private StarBar starBar;

	[SerializeField]
	private EventZombiesCounter zombiesCounter;

	[SerializeField]
	private PrefabInstance prefabInstanceFlyingMoney;

	/// <summary>
	/// Indexed by the MenuPriority value, so 0 is Normal and 1 is High; GetMenusParent uses it when
	/// menusParent does not apply.
	/// </summary>
	[SerializeField]
	private Canvas[] canvases;

	[SerializeField]
	private List<CommonMenu> menuPrefabs;
	
	[SerializeField]
	private RectTransform backBars;

	[SerializeField]
	private RectTransform frontBars;

	[SerializeField]
	private RectTransform menusParent;

	/// <summary>
	/// FindMenuGetter returns the first entry whose menu type matches, so a type registered twice
	/// resolves to its first getter.
	/// </summary>
	private List<ICommonMenuGetter> menuStorage;
	/// <summary>
	/// For each priority, the open menus in show order; the last entry is the current menu and is
	/// the one Escape closes.
	/// </summary>
	private SortedList<MenuPriority, List<CommonMenu>> openMenus;
	/// <summary>
	/// Raised for each present, hide batch or restore in flight and lowered when it completes;
	/// going below zero throws.
	/// </summary>
	private int busyCounter = 0;
	private FlyingMoney flyingMoney;
	/// <summary>
	/// Keyed by the type of a menu presented with HideAllMenusAndRestoreOnPresentedMenuClosed;
	/// holds the menus to re-present when that menu closes with a Default close.
	/// </summary>
	private Dictionary<Type, List<SavedMenuState>> savedMenuStates = new Dictionary<Type, List<SavedMenuState>>();
	// CommonMenu (child) -> CommonMenu (parent with fade)
	private Dictionary<Type, CommonMenu> parentMenusWithFade = new Dictionary<Type, CommonMenu>();

	/// <summary>
	/// Both priority lists are created here, before Awake, so indexing openMenus by either priority
	/// never misses a key.
	/// </summary>
	public MenuManager()
	{
		openMenus = new SortedList<MenuPriority, List<CommonMenu>>();
		openMenus.Add(MenuPriority.Normal, new List<CommonMenu>());
		openMenus.Add(MenuPriority.High, new List<CommonMenu>());
	}

	public CommonMenu CurrentMenu
	{
		get
		{
			return GetCurrentMenu(MenuPriority.Normal);
		}
	}

	public BottomButtonsPanel BottomButtonsPanel
	{
		get
		{
			return bottomButtonsPanel;
		}
	}

	public SetChangeButton SetChangeButton
	{
		get
		{
			return setChangeButton;
		}
	}

	/// <summary>
	/// Only Normal priority menus are checked, so an open ConflictSaveMenu alone does not make this
	/// false.
	/// </summary>
	public bool AllMenusAreClosedAndNotBusy
	{
		get
		{
			return busyCounter == 0 && openMenus[MenuPriority.Normal].Count == 0;
		}
	}

	/// <summary>
	/// The map scene is recognised by an assigned rank bar. That decides bundle menu registration,
	/// the Escape action and the currency bar setup.
	/// </summary>
	public bool IsMap
	{
		get
		{
		    return rankBar != null;
		}
	}

	/// <summary>
	/// Starts with an empty handler so that it can be invoked without a null check.
	/// </summary>
	public event Action AllMenusClosed = () => { };

	[Flags]
	public enum PresentMenuOptions
	{
		None = 0
		, HideAllMenus = 1 << 0
		, HideAllMenusAndRestoreOnPresentedMenuClosed = 1 << 1
		, HideTopMenu = 1 << 2 
		, HighPriority = 1 << 3
	}

	/// <summary>
	/// Registers a storage getter for each prefab first, since the bar setup and later GetMenu
	/// calls resolve menus through menuStorage.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		menuStorage = new List<ICommonMenuGetter>();

		foreach (var menuPrefab in menuPrefabs)
		{
			menuStorage.Add(new SimpleMenuStorage(menuPrefab));
		}

		if (IsMap)
		{
		    AddBundleMenu<ZombiepediaScriptable, ZombiepediaMenu>("zombiepedia", "bundles");
		    AddBundleMenu<BusUpgradeScriptable, BusUpgradeMenu>("busupgrade", "bundles");
		    AddBundleMenu<RouletteScriptable, RouletteMenu>("roulette", "bundles");
			AddBundleMenu<PVPAvailableScriptable, PVPAvailableMenu>("PVPAvailable", "bundles");
		}

		CoinsBar = prefabInstanceCoinsBar.GetInstance<CurrencyBar>();
		CoinsBar.Init(InGameCurrencies.Coins, IsMap);

		if (prefabInstancePremBar != null)
		{
			PremBar = prefabInstancePremBar.GetInstance<CurrencyBar>();
			PremBar.Init(InGameCurrencies.Prem, IsMap);

			// The premium bar is still created and initialised, only deactivated, so
			// GetBarTransform and the safe area inset still find it.
			if (MoneyManager.Instance.IsCurrencyInvisible(InGameCurrencies.Prem))
			{
				PremBar.gameObject.SetActive(false);
			}
		}
		
		StaminaBar.Init(IsMap);
		
		ApplySafeAreaInset();
	}

	/// <summary>
	/// Escape is polled only on Android and Windows. With nothing open it offers quit on the map or
	/// pause elsewhere; otherwise it closes the top Normal menu unless that menu is locked.
	/// </summary>
	private void Update()
	{
		if (Utils.Platform.IsAndroid || Utils.Platform.IsWindows)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
			    if (AllMenusAreClosedAndNotBusy || CurrentMenu == null)
			    {
			        if (IsMap)
			        {
			            Present<QuitConfirmMenu>();
			        }
			        else
			        {
	                    Present<PauseMenu>();
	                }
			    }
			    else if (!CurrentMenu.Locked)
			    {
			        CurrentMenu.RaiseMenuClosed();
			    }
			}
		}
    }

    /// <summary>
    /// Each menu getter unloads with immediate set to true, because the manager is being destroyed.
    /// </summary>
    private void OnDestroy()
	{
		foreach (var commonMenuGetter in menuStorage)
		{
			commonMenuGetter.UnloadMenu(immediate: true);
		}

		Instance = null;
	}

	private void AddBundleMenu<Scriptable, Menu>(string name, string path) where Scriptable : CommonBundleScriptableMenu where Menu : CommonMenu
	{
		menuStorage.Add(new ScriptableBundleMenu<Scriptable>(name, path, typeof(Menu)));
	}

	/// <summary>
	/// Runs on every enable, so the billing store is given the InAppUIBlocker menu again each time.
	/// </summary>
	private void OnEnable()
	{
		if (IsMap)
		{
			Billing.StoreService.Instance.SetBlocker(this.GetMenu<InAppUIBlocker>());
		}
	}

	public CommonMenu GetCurrentMenu(MenuPriority priority = MenuPriority.Normal)
	{
		return openMenus[priority].Count == 0 ? null : openMenus[priority].Last();
	}

	/// <summary>
	/// High priority always uses its canvas, and Normal priority uses menusParent when one is
	/// assigned.
	/// </summary>
	public Transform GetMenusParent(MenuPriority priority)
	{
		if (priority == MenuPriority.Normal && menusParent != null)
		{
			return menusParent;
		}
		else
		{
			return canvases[(int)priority].transform;	
		}
	}

	/// <summary>
	/// Wraps the typed initializer in a cast so that the untyped Present can call it.
	/// </summary>
	public T Present<T>(Action<T> initializer = null, PresentMenuOptions options = PresentMenuOptions.None) where T : CommonMenu
	{
		return (T)Present(typeof(T), initializer != null ? m => initializer((T)m) : (Action<CommonMenu>)null, options);
	}

	private CommonMenu Present(Type type, Action<CommonMenu> initializer = null, PresentMenuOptions options = PresentMenuOptions.None)
	{
        var priority = GetCommonMenuPriority(type);

        // A menu's priority comes only from its type, and the HighPriority flag must match it
        // exactly; a mismatch either way throws.
        if ((options & PresentMenuOptions.HighPriority) != 0 && priority == MenuPriority.Normal)
        {
            throw new System.InvalidOperationException("Normal priority menus can not be opened with high priority");
        }

        if ((options & PresentMenuOptions.HighPriority) == 0 && priority == MenuPriority.High)
        {
            throw new System.InvalidOperationException("high priority menus can not be opened without PresentMenuOptions.HighPriority flag");
        }

		if ((options & PresentMenuOptions.HideAllMenusAndRestoreOnPresentedMenuClosed) != 0)
        {
            var states = new List<SavedMenuState>();
            // Walks the stack from the bottom. After saving a menu that reports itself
            // nonstackable the walk stops, so menus above it are not saved. Menus that cannot save
            // state are skipped.
            for (int i = 0; i < openMenus[priority].Count; i++)
            {
                var m = openMenus[priority][i];
                if (m.CanSaveState())
                {
                    Debug.LogFormat("Present {0}. Saving state for menu {1}; Ticks {2}", type, m.MenuName, Game.Ticks);
                    Action<CommonMenu> initAction;
                    Action<CommonMenu> actAfterPres;
                    bool wasNonstackable;
                    m.SaveState(out initAction, out actAfterPres, out wasNonstackable);
                    states.Add(new SavedMenuState(m.GetType(), initAction, actAfterPres));

                    if (wasNonstackable)
                    {
                        break;
                    }
                }
            }

            // A later present of the same type with saved states replaces the earlier entry.
            if (states.Count > 0)
            {
                savedMenuStates[type] = states;
            }
        }

        // Deferred so the hide paths below can run it from their completion callbacks.
        var doPresent = new Func<CommonMenu>(() => DoPresent(type, initializer));

		if ((options & PresentMenuOptions.HideTopMenu) != 0)
        {
            // The menu is fetched before it is shown. The show and its initializer run only when
            // hiding completes, so the caller gets a menu that may not be showing yet.
            var menu = GetMenu(type);

            HideTopMenu(() => doPresent(), priority, true);

            return menu;
        }

		if ((options & PresentMenuOptions.HideAllMenus) != 0 || (options & PresentMenuOptions.HideAllMenusAndRestoreOnPresentedMenuClosed) != 0)
		{
            var menu = GetMenu(type);

            HideAllMenus(() => doPresent(), priority);

		    return menu;
		}
		else
		{
		    return doPresent();
		}
	}

	public static MenuPriority GetCommonMenuPriority(Type type)
	{
		return type == typeof(ConflictSaveMenu) ? MenuPriority.High : MenuPriority.Normal;
	}

	/// <summary>
	/// The busy count raised here is released by the close handler, or at once if Show returns
	/// null.
	/// </summary>
	private CommonMenu DoPresent(Type type, Action<CommonMenu> initializer = null)
	{
		IncreaseBusyCounter();

        Action<CommonMenu, CommonMenu.CloseOptions> onClosed = null;
        onClosed = (m, reason) =>
        {
            m.MenuClosed -= onClosed;

            bool willRestore = false;
            bool shouldShowFade = false;
            // Only a Default close restores saved menus; HideTopMenu and HideMenus close with
            // BlockRestoringMenus, so menus they close never bring others back.
            if (reason == CommonMenu.CloseOptions.Default && savedMenuStates.ContainsKey(type))
            {
                // This extra busy count is released at the end of RestoreMenus, so the
                // DecreaseBusyCounter below cannot clear savedMenuStates or fire AllMenusClosed
                // before the restore runs.
                var priority = GetCommonMenuPriority(type);

                IncreaseBusyCounter();
                willRestore = true;
                var count = openMenus[priority].Count;
                // Take(count - 1) leaves out the top entry, normally m, which is still listed at
                // this point; the fade is shown only if no menu below has one.
                var fadeExists = openMenus[priority].Take(count - 1).Any(m2 => m2.FadeImage != null);
                shouldShowFade = !fadeExists;
                m.HideFinished += RestoreMenus;
            }

            // Hide attaches the unload handler to m.HideFinished after RestoreMenus was attached,
            // so the restore handler is added first.
            Hide(type);

            if (willRestore)
            {
                if (shouldShowFade)
                {
                    // when menu reseted we don't have to restore live fade instances in old menus because they destroyed
                    // and nobody client references them
                    m.ShowFade();
                }
            }

            DecreaseBusyCounter();
        };

        var menu = Show(type, m =>
        {
            m.MenuClosed += onClosed;
            if (initializer != null)
            {
                initializer(m);
            }
        });
        // A menu already showing is not shown again, so no close will release the busy count.
        if (menu == null)
        {
            DecreaseBusyCounter();
        }

        return menu;
	}

	/// <summary>
	/// Public Show skips DoPresent: no close handler is hooked and the busy count is not raised, so
	/// closing such a menu does not go through Hide or restore saved menus.
	/// </summary>
	public T Show<T>(Action<T> initializer = null) where T : CommonMenu
	{
		return (T)Show(typeof(T), initializer != null ? m => initializer((T)m) : (Action<CommonMenu>)null);
	}

	/// <summary>
	/// Returns null, without showing, when no getter menu exists or the menu is already showing.
	/// </summary>
	private CommonMenu Show(Type type, Action<CommonMenu> initializer = null)
	{
		var menu = GetMenu(type);

		if (menu == null)
		{
			Debug.LogWarning("menu not found by type: " + type);
			return null;
		}

		if (menu.IsShowing)
		{
			Debug.LogWarning("Menu is already showing: " + menu.name);
			return null;
		}

		Action action = null;
		if (initializer != null)
		{
			action = () => initializer(menu);
		}

		Show(menu, action);

		return menu;
	}

	public T Hide<T>() where T : CommonMenu
	{
		return (T)Hide(typeof(T));
	}

	/// <summary>
	/// After the hide animation ends, the menu's getter unloads it with immediate set to false.
	/// </summary>
	private CommonMenu Hide(Type type)
	{
		var menu = GetMenu(type);

		if (menu == null)
		{
			Debug.LogWarning("menu not found by type: " + type);
			return null;
		}

		if (!menu.IsShowing)
		{
			Debug.LogWarning("Menu is already hidden: " + menu.name);
			return null;
		}

		menu.HideFinished += (hiddenMenu) =>
		{
		    var getter = FindMenuGetter(hiddenMenu.GetType());
		    getter.UnloadMenu(false);
		};

		HideMenu(menu);

		return menu;
	}

	public void HideAllMenus()
	{
		HideAllMenus(null, MenuPriority.Normal);
	}

	/// <summary>
	/// Runs on HideFinished of the closed menu, which DoPresent subscribes only for a Default close
	/// with saved states present.
	/// </summary>
	private void RestoreMenus(CommonMenu closedMenu)
	{
		var type = closedMenu.GetType();
		closedMenu.HideFinished -= RestoreMenus; // otherwise fade in all hiding menus will be restored

		List<SavedMenuState> states;
		if (savedMenuStates.TryGetValue(type, out states))
		{
			// Removed before re-presenting, so a menu being restored cannot pick up these same
			// states again.
			savedMenuStates.Remove(type);

			foreach (var state in states)
			{
				// Menus are re-presented bottom to top in the saved order with no options, each
				// through DoPresent, so each gets its own close handler again.
				Present(state.MenuType, state.Initializer, PresentMenuOptions.None);

				if (state.ActionAfterPresent != null)
				{
					// we can not rely on present and show methods because they can return null and menu still present
					var presentedMenu = GetMenu(state.MenuType);
					state.ActionAfterPresent(presentedMenu);
				}
			}
		}

		// Balances the IncreaseBusyCounter in DoPresent's close handler.
		DecreaseBusyCounter();
	}

	/// <summary>
	/// BuffBar is left out here and in MoveAllBarsToBack, since GetBarTransform throws for it.
	/// </summary>
	public void MoveAllBarsToFront()
	{
		MoveBarToFront(Bar.CoinsBar);
		MoveBarToFront(Bar.PremBar);
		MoveBarToFront(Bar.FuelBar);
		MoveBarToFront(Bar.RankBar);
		MoveBarToFront(Bar.StarBar);
	}

	public void MoveAllBarsToBack()
	{
		MoveBarToBack(Bar.CoinsBar);
		MoveBarToBack(Bar.PremBar);
		MoveBarToBack(Bar.FuelBar);
		MoveBarToBack(Bar.RankBar);
		MoveBarToBack(Bar.StarBar);
	}

	public void ShowBar(Bar bar)
	{
		MoveBarToFront(bar);

		var barTransform = GetBarTransform(bar);
		if (barTransform != null)
		{
			barTransform.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// With a back container the bar is reparented while keeping its world position. Without one it
	/// stays under its current parent at sibling index 2.
	/// </summary>
	public void MoveBarToBack(Bar bar)
	{
		var barTransform = GetBarTransform(bar);

		if (barTransform == null)
		{
            return;
		}

		if (backBars != null)
		{
			barTransform.SetParent(backBars, true);
		}
		else
		{
			const int siblingIndex = 2;
			barTransform.SetSiblingIndex(siblingIndex);
		}
	}

	public void MoveBarToFront(Bar bar)
	{
		var barTransform = GetBarTransform(bar);

		if (barTransform == null)
		{
			return;
		}

		if (frontBars != null)
		{
			barTransform.SetParent(frontBars, true);
		}
		else
		{
			barTransform.SetAsLastSibling();
		}
	}

	public void DisableBar(Bar bar)
	{
		var barTransform = GetBarTransform(bar);

		if (barTransform != null)
		{
			barTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Coins and premium bars are moved through their parent transform, while the other bars move
	/// themselves. A missing premium bar yields null, which callers skip.
	/// </summary>
	private Transform GetBarTransform(Bar bar)
	{
		Transform barTransform;
		switch (bar)
		{
			case Bar.CoinsBar:
				barTransform = CoinsBar.transform.parent;
				break;
			case Bar.FuelBar:
				barTransform = staminaBar.transform;
				break;
			case Bar.RankBar:
				barTransform = rankBar.transform;
				break;
			case Bar.StarBar:
				barTransform = starBar.transform;
				break;
			case Bar.PremBar:
				if (PremBar == null)
				{
					return null;
				}

				barTransform = PremBar.transform.parent;
				break;
			default:
				throw new InvalidOperationException(bar.ToString());
		}

		return barTransform;
	}

	/// <summary>
	/// When the new menu has a fade, the topmost open menu with a fade hides its own and is
	/// recorded as the parent, so only one fade shows at a time.
	/// </summary>
	private void Show(CommonMenu menu, Action initializer = null)
	{
		if (menu.IsShowing)
		{
			Debug.LogWarning("Menu is already showing: " + menu.name);
			return;
		}

		var priority = GetCommonMenuPriority(menu.GetType());
		var list = openMenus[priority];

		// show fade only on the greatest menu (the greatest index in the list)
		if (menu.FadeImage != null)
		{
			CommonMenu parentMenu = list.LastOrDefault(m => m.FadeImage != null);
			if (parentMenu != null)
			{
				parentMenusWithFade[menu.GetType()] = parentMenu;
				parentMenu.HideFade();
			}
		}

		// Drawn above its siblings and pushed onto the stack before activation, so it becomes the
		// current menu before its initializer runs.
		menu.transform.SetAsLastSibling();

		list.Add(menu);

		menu.gameObject.SetActive(true);
		// Unlocked before the initializer and Show, which undoes the Lock that HideMenu applied on
		// its last hide.
		menu.Unlock();

		if (initializer != null)
			initializer();

		menu.Show();

		// Pending touches are dropped so that a tap queued before the change does not reach the
		// new menu.
		Game.Instance.SceneController.InputModule.ClearTouchQueue();
	}

	/// <summary>
	/// Only removes and hides a menu that is in its priority's list. Hiding a menu that is not on
	/// top only logs a warning and still proceeds.
	/// </summary>
	private void HideMenu(CommonMenu menu)
	{
		var priority = GetCommonMenuPriority(menu.GetType());

		if (!menu.IsShowing)
		{
			Debug.LogWarning("Menu is already hidden: " + menu.name);
			return;
		}

		var list = openMenus[priority];

		if (!list.Contains(menu))
		{
			return;
		}

		if (GetCurrentMenu(priority) != menu)
		{
			Debug.LogWarning(string.Format("trying to hide menu {0}, but current is {1}", menu, GetCurrentMenu(priority) != null ? GetCurrentMenu(priority).ToString() : "null"));
		}

	    Debug.Log("MenuManager.HideMenu locking: " + menu.GetType() + "; Ticks: " + Game.Ticks);
		// Locked so that Escape, which checks Locked, cannot close it again while it hides.
		menu.Lock();

		list.Remove(menu);

		CommonMenu parentMenu;
		if (parentMenusWithFade.TryGetValue(menu.GetType(), out parentMenu))
		{
			parentMenusWithFade.Remove(menu.GetType());

			// The parent's fade is shown again even if it is no longer the topmost faded menu; the
			// mismatch is only logged.
			if (list.LastOrDefault(m => m.FadeImage != null) != parentMenu)
			{
				Debug.LogWarning("parent menu with fade not found");
			}

			parentMenu.ShowFade();
		}

		menu.Hide();

		Game.Instance.SceneController.InputModule.ClearTouchQueue();
	}

	/// <summary>
	/// Closes the current menu with BlockRestoringMenus so it restores nothing, then runs
	/// onComplete when its hide finishes; with no open menu, onComplete runs at once.
	/// </summary>
	public CommonMenu HideTopMenu(Action onComplete, MenuPriority priority, bool willPresentAnotherMenu)
	{
		IncreaseBusyCounter();

		var menuToHide = GetCurrentMenu(priority);
		if (menuToHide == null)
		{
			if (onComplete != null)
			{
				onComplete();
			}

			DecreaseBusyCounter();
			return null;
		}

        Action<CommonMenu> onHideFinished = null;

        onHideFinished = m =>
        {
            m.HideFinished -= onHideFinished;

            if (onComplete != null)
            {
                onComplete();
            }

            DecreaseBusyCounter();
        };

	    bool showEmptyFade = false;
	    if (willPresentAnotherMenu)
	    {
	        // When another menu will follow and no menu below the top has a fade, the closing menu
	        // keeps its fade up to cover the gap.
	        bool fadeExists = openMenus[priority].Take(openMenus[priority].Count - 1).Any(m => m.FadeImage != null);
	        showEmptyFade = !fadeExists;
	    }

		menuToHide.HideFinished += onHideFinished;
		menuToHide.RaiseMenuClosedWithOptions(CommonMenu.CloseOptions.BlockRestoringMenus);

		if (showEmptyFade)
		{
			menuToHide.ShowFade();
		}

	    return menuToHide;
	}

	private void HideAllMenus(Action onComplete, MenuPriority priority)
	{
		HideMenus(openMenus[priority], onComplete, priority);
	}

	/// <summary>
	/// Hides every Normal menu above the topmost menu of type T. For example [A, T, B, C] hides B
	/// and C. With no T present, or an empty stack, every menu would be taken, so it throws.
	/// </summary>
	public void HideAllAbove<T>(Action onComplete)
	{
		var list = openMenus[MenuPriority.Normal];
		List<CommonMenu> menusToHide = list.AsEnumerable().Reverse().TakeWhile(m => !(m is T)).Reverse().ToList();

		if (menusToHide.Count == list.Count)
		{
			throw new Exception("menusToHide.Count == list.Count");
		}

		HideMenus(menusToHide, onComplete, MenuPriority.Normal);
	}

	/// <summary>
	/// Only the menus in menusToHide are closed, but the early exit checks the current menu of the
	/// given priority.
	/// </summary>
	private void HideMenus(List<CommonMenu> menusToHide, Action onComplete, MenuPriority priority)
	{
		IncreaseBusyCounter();

		var menuToHide = GetCurrentMenu(priority);
		// Nothing to hide (no open menu, or none above HideAllAbove's menu) completes at once.
		if (menuToHide == null || menusToHide.Count == 0)
		{
			if (onComplete != null)
			{
				onComplete();
			}

			DecreaseBusyCounter();
			return;
		}

		Game.Instance.SceneController.InputModule.ClearTouchQueue();
		// A copy of the topmost fade among the menus being hidden sits at that menu's sibling
		// index, keeping the screen faded until the last hide finishes.
		CommonMenu topMenu = menusToHide.LastOrDefault(m => m.FadeImage != null);

		GameObject fadeCopy = null;
		if (topMenu != null)
		{
			fadeCopy = Instantiate(topMenu.FadeImage.gameObject);
			fadeCopy.name = topMenu.MenuName + " fade copy";
			fadeCopy.transform.SetParent(topMenu.transform.parent, false);
			fadeCopy.transform.position = topMenu.FadeImage.transform.position;
			fadeCopy.transform.SetSiblingIndex(topMenu.transform.GetSiblingIndex());
		}

		// Counts down once per finished hide; onComplete and the busy release run only after every
		// listed menu has finished.
		int menuCountLeftToFinish = menusToHide.Count;

		Action<CommonMenu> onHideFinished = null;
		onHideFinished = m =>
		{
			m.HideFinished -= onHideFinished;

			if (--menuCountLeftToFinish == 0) // when hiding last menu
			{
				if (fadeCopy != null)
				{
					Destroy(fadeCopy.gameObject);
				}

				if (onComplete != null)
				{
					onComplete();
				}

				DecreaseBusyCounter();
			}
		};

		// HideAllMenus passes the live open list, from which HideMenu removes each menu. Walking
		// from the end means removing the top entry never shifts an index still to be visited.
		for (int i = menusToHide.Count - 1; i >= 0; i--)
		{
			var menu = menusToHide[i];
			menu.HideFinished += onHideFinished;
			menu.RaiseMenuClosedWithOptions(CommonMenu.CloseOptions.BlockRestoringMenus);
		}
	}

	public string GetCurrentMenuName(MenuPriority priority)
	{
		var m = GetCurrentMenu(priority);
		return m != null ? m.name : string.Empty;
	}

	public ICommonMenuGetter FindMenuGetter(Type t)
	{
	    return menuStorage.Find(m => m.GetMenuType() == t);
	}

	/// <summary>
	/// The priority is derived from the type and passed on to the getter.
	/// </summary>
	public CommonMenu GetMenu(Type t)
	{
		var priority = GetCommonMenuPriority(t);
	    CommonMenu cm = FindMenuGetter(t).GetMenu(priority);
	    return cm;
	}

	public T GetMenu<T>() where T : CommonMenu
	{
		return (T)GetMenu(typeof(T));
	}

	private void IncreaseBusyCounter()
	{
		busyCounter++;
	}

	/// <summary>
	/// When the count reaches zero with no Normal menu open, saved states are dropped, so menus
	/// saved for a restore that never happened are not restored later.
	/// </summary>
	private void DecreaseBusyCounter()
	{
		busyCounter--;
		
		if (busyCounter < 0)
		{
			throw new InvalidOperationException();
		}

		if (AllMenusAreClosedAndNotBusy)
		{
			savedMenuStates.Clear();
            AllMenusClosed();
        }
	}

    /// <summary>
    /// HUD elements on the left, right and bottom are pushed in from the screen edge by the safe
    /// area inset. A missing component is skipped.
    /// </summary>
    private void ApplySafeAreaInset()
    {
        ApplySafeAreaInset(rankBar, ScreenUtils.Edge.Left);
        ApplySafeAreaInset(starBar, ScreenUtils.Edge.Left);
        ApplySafeAreaInset(staminaBar, ScreenUtils.Edge.Right);
        ApplySafeAreaInset(CoinsBar.transform.parent, ScreenUtils.Edge.Right);
        if (PremBar != null)
        {
            ApplySafeAreaInset(PremBar.transform.parent, ScreenUtils.Edge.Right);
        }

        ApplySafeAreaInset(zombiesCounter, ScreenUtils.Edge.Right);
        ApplySafeAreaInset(bottomButtonsPanel, ScreenUtils.Edge.Bottom);
    }

    private void ApplySafeAreaInset(Component bar, ScreenUtils.Edge edge)
    {
        if (bar == null)
        {
            return;
        }
        
        var inset = ScreenUtils.GetSafeAreaInsetForHUD(edge);
        // Right and Top insets are negated so that those bars move inward. For example, an inset
        // of 40 on the Right edge takes 40 off local x.
        if (edge == ScreenUtils.Edge.Right || edge == ScreenUtils.Edge.Top)
        {
            inset *= -1;
        }

        if (edge == ScreenUtils.Edge.Left || edge == ScreenUtils.Edge.Right)
        {
            bar.transform.SetLocalX(bar.transform.localPosition.x + inset);
        }
        else
        {
            bar.transform.SetLocalY(bar.transform.localPosition.y + inset);
        }
    }

    /// <summary>
    /// Yields each frame until the presented menu first raises HideFinished. If Present returns
    /// null, it finishes at once.
    /// </summary>
    public IEnumerator CoPresentMenuAndWaitUntilFinished<T>(Action<T> initializer = null, PresentMenuOptions options = PresentMenuOptions.None) where T : CommonMenu
    {
        var m = Instance.Present(initializer, options);

        if (m != null)
        {
            Action<CommonMenu> onFinished = null;
            onFinished = _ =>
            {
                m.HideFinished -= onFinished;
                onFinished = null;
            };

            m.HideFinished += onFinished;

            while (onFinished != null)
            {
                yield return null;
            }
        }
    }

    // used for restore menus after close
    private class SavedMenuState
    {
        public SavedMenuState(Type menuType, Action<CommonMenu> initializer, Action<CommonMenu> actionAfterPresent)
        {
            MenuType = menuType;
            Initializer = initializer;
            ActionAfterPresent = actionAfterPresent;
        }

        public Type MenuType { get; private set; }
        public Action<CommonMenu> Initializer { get; private set; }
        public Action<CommonMenu> ActionAfterPresent { get; private set; }
    }
}
