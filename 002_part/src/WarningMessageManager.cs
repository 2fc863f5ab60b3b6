/*
 * Lazily creates one shared instance; ShowMessage writes the warning to the Unity log with a
 * prefix and plays the warning sound.
 */
using UnityEngine;

/// <summary>
/// Shows the player a short warning.
/// </summary>
public class WarningMessageManager
{
    private static WarningMessageManager instance;

    public static WarningMessageManager Instance
    {
        get { return instance ?? (instance = new WarningMessageManager()); }
    }

    public void ShowMessage(string message)
    {
        Debug.LogWarning("WarningMessageManager: " + message);
        SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.PlayWarning());
    }
}
