/// <summary>
/// The "PVPAvailable" bundle's asset: the PVPAvailableMenu prefab.
/// </summary>
public class PVPAvailableScriptable : CommonBundleScriptableMenu
{
}
