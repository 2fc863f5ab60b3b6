/// <summary>
/// The roulette; its prefab comes in the "roulette" bundle (RouletteScriptable).
/// </summary>
public class RouletteMenu : WindowMenu
{
}
