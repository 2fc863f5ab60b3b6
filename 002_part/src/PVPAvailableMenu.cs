/// <summary>
/// Tells that PVP is open; its prefab comes in the "PVPAvailable" bundle (PVPAvailableScriptable).
/// </summary>
public class PVPAvailableMenu : WindowMenu
{
}
