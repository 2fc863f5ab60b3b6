/// <summary>
/// Interim: stands in for the first-commit PauseMenu.cs, which stays out of the build until the
/// battle is in. MenuManager presents it on the back key outside the map. Delete this file when
/// PauseMenu.cs builds.
/// </summary>
public class PauseMenu : CommonMenu
{
}
