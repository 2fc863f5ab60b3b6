using System;
using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit MenuManager.cs, which stays out of the build until the
/// menus are in. Only what built files call; there is no MenuManager in a scene yet, so Instance is
/// null. Delete this file when MenuManager.cs builds.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public enum MenuPriority
    {
        Normal,
        High,
    }

    public static MenuManager Instance { get; private set; }

    public ICommonMenuGetter FindMenuGetter(Type t)
    {
        return null;
    }

    public T GetMenu<T>() where T : CommonMenu
    {
        return null;
    }
}
