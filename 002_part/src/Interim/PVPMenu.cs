using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit PVPMenu.cs, which stays out of the build until the PVP
/// screens are in. Only what built files call. Delete this file when PVPMenu.cs builds.
/// </summary>
public class PVPMenu : CommonMenu
{
    public void Init()
    {
        Debug.Log("PVPMenu Init");
    }
}
