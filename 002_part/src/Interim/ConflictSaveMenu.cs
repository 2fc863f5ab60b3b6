/// <summary>
/// Interim: stands in for the first-commit ConflictSaveMenu.cs, which stays out of the build until
/// its save views and the Cognito sync are in. MenuManager names it as the one High-priority menu.
/// Delete this file when ConflictSaveMenu.cs builds.
/// </summary>
public class ConflictSaveMenu : WindowMenu
{
}
