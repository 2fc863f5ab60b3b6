/// <summary>
/// A menu shown as a window: it hides at once and reports its hide finished, so MenuManager can
/// unload it and present what waits for it.
/// </summary>
public abstract class WindowMenu : CommonMenu
{
    /// <summary>
    /// ShowCompleted follows once the menu has been shown for ShowTime.
    /// </summary>
    public override void Show()
    {
        base.Show();
        this.CallAfter(ShowTime, ShowCompleted);
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void ShowCompleted()
    {
    }

    public override void Hide()
    {
        base.Hide();
        gameObject.SetActive(false);
        RaiseHideFinished();
    }
}
