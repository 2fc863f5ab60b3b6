using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit MenuManager.cs, which stays out of the build until the
/// menus are in. Only what built files call, with that file's signatures, doing what it does for
/// them: menus made from menuPrefabs on first use, presented and closed, AllMenusClosed once none is
/// open. Delete this file when MenuManager.cs builds.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public enum MenuPriority
    {
        Normal,
        High,
    }

    [Flags]
    public enum PresentMenuOptions
    {
        None = 0
        , HideAllMenus = 1 << 0
        , HideAllMenusAndRestoreOnPresentedMenuClosed = 1 << 1
        , HideTopMenu = 1 << 2
        , HighPriority = 1 << 3
    }

    [SerializeField]
    private List<CommonMenu> menuPrefabs;

    [SerializeField]
    private RectTransform menusParent;

    private readonly Dictionary<Type, CommonMenu> menus = new Dictionary<Type, CommonMenu>();
    private readonly List<CommonMenu> openMenus = new List<CommonMenu>();
    private int busyCounter = 0;

    public static MenuManager Instance { get; private set; }

    public event Action AllMenusClosed = () => { };

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public ICommonMenuGetter FindMenuGetter(Type t)
    {
        return null;
    }

    public T GetMenu<T>() where T : CommonMenu
    {
        return (T)GetMenu(typeof(T));
    }

    private CommonMenu GetMenu(Type t)
    {
        CommonMenu menu;
        if (!menus.TryGetValue(t, out menu))
        {
            // An unregistered type throws, as FindMenuGetter(t).GetMenu does in MenuManager.cs.
            menu = Instantiate(menuPrefabs.Find(m => m.GetType() == t), menusParent, false);
            menus[t] = menu;
        }
        return menu;
    }

    public T Present<T>(Action<T> initializer = null, PresentMenuOptions options = PresentMenuOptions.None) where T : CommonMenu
    {
        var menu = GetMenu<T>();
        Action doPresent = () => DoPresent(menu, initializer != null ? m => initializer((T)m) : (Action<CommonMenu>)null);

        if ((options & PresentMenuOptions.HideAllMenus) != 0)
        {
            HideAllMenus(doPresent);
        }
        else
        {
            doPresent();
        }
        return menu;
    }

    private void DoPresent(CommonMenu menu, Action<CommonMenu> initializer)
    {
        if (menu.IsShowing)
        {
            Debug.LogWarning("Menu is already showing: " + menu.name);
            return;
        }

        busyCounter++;

        Action<CommonMenu, CommonMenu.CloseOptions> onClosed = null;
        onClosed = (m, reason) =>
        {
            m.MenuClosed -= onClosed;
            if (openMenus.Remove(m))
            {
                m.Hide();
            }
            DecreaseBusyCounter();
        };
        menu.MenuClosed += onClosed;

        menu.transform.SetAsLastSibling();
        openMenus.Add(menu);
        menu.gameObject.SetActive(true);
        if (initializer != null)
        {
            initializer(menu);
        }
        menu.Show();
    }

    private void HideAllMenus(Action onComplete)
    {
        if (openMenus.Count == 0)
        {
            onComplete();
            return;
        }

        busyCounter++;
        int menuCountLeftToFinish = openMenus.Count;
        Action<CommonMenu> onHideFinished = null;
        onHideFinished = m =>
        {
            m.HideFinished -= onHideFinished;
            if (--menuCountLeftToFinish == 0)
            {
                onComplete();
                DecreaseBusyCounter();
            }
        };

        foreach (var menu in openMenus.AsEnumerable().Reverse().ToList())
        {
            menu.HideFinished += onHideFinished;
            menu.RaiseMenuClosedWithOptions(CommonMenu.CloseOptions.BlockRestoringMenus);
        }
    }

    private void DecreaseBusyCounter()
    {
        busyCounter--;

        if (busyCounter == 0 && openMenus.Count == 0)
        {
            AllMenusClosed();
        }
    }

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
}
