using System;
using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit CommonMenu.cs, which stays out of the build until the
/// menus are in. Only what built files call, as that file has it. Delete this file when CommonMenu.cs
/// builds.
/// </summary>
public abstract class CommonMenu : MonoBehaviour
{
    public event Action<CommonMenu, CloseOptions> MenuClosed = (a, b) => { };

    public event Action<CommonMenu> HideFinished = a => { };

    private bool isCloseEventPending;

    private bool isHideFinishedEventPending;

    public bool IsShowing { get; private set; }

    protected virtual void Awake()
    {
    }

    public virtual void Show()
    {
        if (IsShowing)
        {
            throw new UnityException("Window is already showing: " + name);
        }

        IsShowing = true;
        isCloseEventPending = true;
        isHideFinishedEventPending = true;
    }

    public virtual void Hide()
    {
        if (!IsShowing)
        {
            throw new UnityException("Window is already hidden: " + name);
        }

        IsShowing = false;
        RaiseMenuClosedWithOptions(CloseOptions.BlockRestoringMenus);
    }

    public void RaiseMenuClosed()
    {
        RaiseMenuClosedWithOptions(CloseOptions.Default);
    }

    public void RaiseMenuClosedWithOptions(CloseOptions closeOptions = CloseOptions.Default)
    {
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

    public enum CloseOptions
    {
        Default,
        BlockRestoringMenus
    }
}
