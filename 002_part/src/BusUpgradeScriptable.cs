/// <summary>
/// The "busupgrade" bundle's asset: the BusUpgradeMenu prefab.
/// </summary>
public class BusUpgradeScriptable : CommonBundleScriptableMenu
{
}
