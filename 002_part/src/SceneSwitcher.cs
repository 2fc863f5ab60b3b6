using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches the game's scenes by name. The scene loads at the start of the next frame; onLoaded
/// runs once its objects are made.
/// </summary>
public class SceneSwitcher
{
    private static readonly SceneSwitcher instance = new SceneSwitcher();

    public static SceneSwitcher Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Without allowReload, asking for the scene already shown does nothing (DebugMenu reloads the
    /// map with it).
    /// </summary>
    public void LoadScene(string sceneName, Action onLoaded, bool allowReload)
    {
        if (!allowReload && SceneManager.GetActiveScene().name == sceneName)
        {
            return;
        }

        if (onLoaded != null)
        {
            Action<Scene, LoadSceneMode> handler = null;
            handler = (scene, mode) =>
            {
                SceneManager.sceneLoaded -= handler;
                onLoaded();
            };
            SceneManager.sceneLoaded += handler;
        }

        SceneManager.LoadScene(sceneName);
    }
}
