/// <summary>
/// A menu shown as a window: it hides at once and reports its hide finished, so MenuManager can
/// unload it and present what waits for it.
/// </summary>
public abstract class WindowMenu : CommonMenu
{
    public override void Hide()
    {
        base.Hide();
        gameObject.SetActive(false);
        RaiseHideFinished();
    }
}
