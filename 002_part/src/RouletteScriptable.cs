/// <summary>
/// The "roulette" bundle's asset: the RouletteMenu prefab.
/// </summary>
public class RouletteScriptable : CommonBundleScriptableMenu
{
}
