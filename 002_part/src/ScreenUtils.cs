using Plugins;

public static class ScreenUtils
{
    /// <summary>
    /// In the order of IOSMyAppController.Edge.
    /// </summary>
    public enum Edge
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// How far the HUD keeps from an edge of the screen to stay in the device's safe area (a notch,
    /// rounded corners); 0 off iOS.
    /// </summary>
    public static int GetSafeAreaInsetForHUD(Edge edge)
    {
        var controller = Game.Instance.IOSMyAppController;
        return controller != null ? controller.GetSafeAreaInset((IOSMyAppController.Edge)edge) : 0;
    }
}
