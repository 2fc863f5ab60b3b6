/// <summary>
/// The "zombiepedia" bundle's asset: the ZombiepediaMenu prefab.
/// </summary>
public class ZombiepediaScriptable : CommonBundleScriptableMenu
{
}
