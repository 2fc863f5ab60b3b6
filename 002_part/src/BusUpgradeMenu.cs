/// <summary>
/// The bus upgrade menu; its prefab comes in the "busupgrade" bundle (BusUpgradeScriptable).
/// </summary>
public class BusUpgradeMenu : WindowMenu
{
}
