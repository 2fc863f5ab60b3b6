/*
 * Base for menu content panels; it tracks whether a panel is active and raises a closed event.
 * Activate and Deactivate run their hooks only when the state actually changes, so repeated calls
 * do nothing.
 */
using System;
using UnityEngine;

public class CommonContent : MonoBehaviour
{
    public event Action OnContentClosed = () => { };

    public ISwipeHandler SwipeHandler { get; set; }
    protected bool IsContentActive { get; private set; }

    protected void OnClosePressed()
    {
        OnContentClosed();
    }

    public void Activate()
    {
        if (IsContentActive)
            return;
        IsContentActive = true;
        OnActivated();
    }

    public void Deactivate()
    {
        if (!IsContentActive)
            return;
        IsContentActive = false;
        OnDeactivated();
    }

    protected virtual void OnActivated()
    {
    }

    protected virtual void OnDeactivated()
    {
    }
}
