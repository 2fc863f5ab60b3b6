/*
 * Base for all menus. It tracks whether a menu is showing, raises per-menu and global open and
 * close events, and can build full-screen buttons over its content. Show arms two one-shot flags,
 * so MenuClosed and HideFinished each fire at most once until the next Show. Hide and
 * RaiseMenuClosed both go through RaiseMenuClosedWithOptions, so whichever runs first decides the
 * close options. Lock and Unlock toggle a click-blocking overlay, and SaveState is left for
 * subclasses that support restoring.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public abstract class CommonMenu : MonoBehaviour
{
    /// <summary>
    /// Handlers start as empty delegates, so raising an event with no subscribers does not throw.
    /// </summary>
    public event Action<CommonMenu, CloseOptions> MenuClosed = (a, b) => { };

    public event Action<CommonMenu> HideFinished = a => { };

    private Button fullscreenCloseButton;
    private Button locker;

    protected CommonMenu()
    {
    }

	public float ShowTime { get; protected set; }
    public bool IsShowing { get; private set; }

    public string MenuName
    {
        get { return GetType().Name; }
    }

    public bool Locked
    {
        get { return locker != null && locker.gameObject.activeSelf; }
    }

    /// <summary>
    /// The search starts at the parent and goes upward, so a Canvas on the menu's own object is not
    /// returned; the result is null when no ancestor has one.
    /// </summary>
    public Canvas Canvas
    {
        get
        {
            for (var t = this.transform.parent; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// The close button is built on first access, so a subclass that never reads this property gets
    /// no button.
    /// </summary>
    protected Button.ButtonClickedEvent FullscreenCloseButtonClicked
    {
        get
        {
            if (fullscreenCloseButton == null)
            {
                fullscreenCloseButton = CreateFullscreenCloseButton();
            }

            return fullscreenCloseButton.onClick;
        }
    }

    public static event Action AnyMenuClosed = () => { };
    public static event Action AnyMenuShowed = () => { };

    protected static string Localize(string key)
    {
        return LocalizationManager.Instance.Get(key);
    }

    protected virtual void Awake()
    {
        // Default that a subclass may overwrite after calling base.Awake.
        ShowTime = 0.1f;
    }

    public virtual RawImage FadeImage
    {
        get { return null; }
    }

    public virtual void ShowFade()
    {
        if (FadeImage != null)
            FadeImage.gameObject.SetActive(true);
    }

    public virtual void HideFade()
    {
        if (FadeImage != null)
            FadeImage.gameObject.SetActive(false);
    }

    private bool isCloseEventPending;

    private bool isHideFinishedEventPending;

    public virtual void Show()
    {
        // Calling Show twice without a Hide in between throws.
        if (IsShowing)
        {
            throw new UnityException("Window is already showing: " + name);
        }

        AnyMenuShowed();

        IsShowing = true;

        isCloseEventPending = true;
        isHideFinishedEventPending = true;

        Debug.Log(gameObject.name + ".show; Ticks: " + Game.Ticks);
    }

    public virtual void Hide()
    {
        if (!IsShowing)
        {
            throw new UnityException("Window is already hidden: " + name);
        }

        IsShowing = false;

        // If the menu already raised its closed event, for example from a button, this call only
        // fires AnyMenuClosed.
        RaiseMenuClosedWithOptions(CloseOptions.BlockRestoringMenus);

        Debug.Log(gameObject.name + ".hide; Ticks: " + Game.Ticks);
    }

    public void RaiseMenuClosed()
    {
        RaiseMenuClosedWithOptions(CloseOptions.Default);
    }

    public void RaiseMenuClosedWithOptions(CloseOptions closeOptions = CloseOptions.Default)
    {
        // The global event fires on every call, unlike MenuClosed, which fires once per Show.
        AnyMenuClosed();

        if (isCloseEventPending)
        {
            isCloseEventPending = false;
            MenuClosed(this, closeOptions);
        }
    }

    protected void RaiseHideFinished()
    {
        if (isHideFinishedEventPending)
        {
            isHideFinishedEventPending = false;
            HideFinished(this);
        }
    }

    private Button CreateFullscreenCloseButton()
    {
        var button = CreateFullscreenButton("FullscreenCloseButton");
        button.gameObject.AddComponent<OnClickSound>();
        // Placed right above the fade image, or first when there is none. Later siblings draw over
        // it and get clicks first, so it only receives clicks that miss them.
        button.transform.SetSiblingIndex(FadeImage != null ? FadeImage.transform.GetSiblingIndex() + 1 : 0);
        return button;
    }

    public void Lock()
    {
        if (locker == null)
        {
            locker = CreateLocker();
        }

        locker.gameObject.SetActive(true);
    }

    public void Unlock()
    {
        if (locker == null) return;
        locker.gameObject.SetActive(false);
    }

    private Button CreateLocker()
    {
        // No sound button.
        var button = CreateFullscreenButton("Locker");
        // As the last sibling it covers every other child and blocks their clicks while active.
        button.transform.SetAsLastSibling();
        return button;
    }

    private Button CreateFullscreenButton(string name)
    {
        var rectTransform = Instantiate(CommonUIPrefabs.Instance.Empty, transform, false);
        // A zero size delta with anchors from 0 to 1 stretches the rect to fill its parent.
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.pivot = Vector2.zero;
        rectTransform.gameObject.name = name;

        var button = rectTransform.gameObject.AddComponent<Button>();
        button.transition = Selectable.Transition.None;
        // Navigation is a struct, so it is copied, changed and assigned back.
        var navigation = button.navigation;
        navigation.mode = Navigation.Mode.None;
        button.navigation = navigation;

        rectTransform.gameObject.AddComponent<TextV2>();

        rectTransform.gameObject.SetActive(true);
        return button;
    }

    public virtual bool CanSaveState()
    {
        return true;
    }

    public virtual void SaveState(out Action<CommonMenu> initializer, out Action<CommonMenu> actionAfterPresent, out bool stopSavingState)
    {
        // A subclass that returns true from CanSaveState needs to override this, since the base
        // throws.
        throw new NotImplementedException("SaveState is not implemented for menu " + MenuName);
    }

    public enum CloseOptions
    {
        Default,
        BlockRestoringMenus
    }
}
