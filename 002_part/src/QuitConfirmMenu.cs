/// <summary>
/// Asks whether to quit; MenuManager presents it when the back key is pressed on the map with no menu open.
/// </summary>
public class QuitConfirmMenu : WindowMenu
{
}
