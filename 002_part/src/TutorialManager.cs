/// <summary>
/// The battle tutorial: whether its stripes are shown, so taps outside it are ignored.
/// </summary>
public class TutorialManager
{
    public static bool IsStripesAreShown { get; private set; }
}
