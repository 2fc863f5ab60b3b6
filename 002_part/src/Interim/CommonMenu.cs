using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit CommonMenu.cs, which stays out of the build until the
/// menus are in. Only what built files call. Delete this file when CommonMenu.cs builds.
/// </summary>
public class CommonMenu : MonoBehaviour
{
    public bool IsShowing { get; private set; }
}
