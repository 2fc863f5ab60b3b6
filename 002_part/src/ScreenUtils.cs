using Plugins;

public static class ScreenUtils
{
    public enum Edge
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// How far the HUD keeps from the screen's edge: the device's safe area inset (a notch), 0 off iOS.
    /// </summary>
    public static int GetSafeAreaInsetForHUD(Edge edge)
    {
        var controller = Game.Instance.IOSMyAppController;
        return controller != null ? controller.GetSafeAreaInset((IOSMyAppController.Edge)edge) : 0;
    }
}
