/// <summary>
/// The zombiepedia; its prefab comes in the "zombiepedia" bundle (ZombiepediaScriptable).
/// </summary>
public class ZombiepediaMenu : WindowMenu
{
}
