/// <summary>
/// Interim: stands in for the first-commit AssistantPackShopMenu.cs, which stays out of the build
/// until the shop's screens are in. Delete this file when AssistantPackShopMenu.cs builds.
/// </summary>
public class AssistantPackShopMenu : WindowMenu
{
}
