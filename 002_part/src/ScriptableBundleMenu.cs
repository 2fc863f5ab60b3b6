using System;
using UnityEngine;

/// <summary>
/// A menu whose prefab comes in a bundle: the bundle's asset (a Scriptable at path/name in
/// Resources) is loaded when the menu is first asked for, and the menu and its asset are unloaded
/// when it has been hidden.
/// </summary>
public class ScriptableBundleMenu<Scriptable> : ICommonMenuGetter where Scriptable : CommonBundleScriptableMenu
{
    private readonly string name;
    private readonly string path;
    private readonly Type menuType;
    private Scriptable scriptable;
    private CommonMenu menu;

    public ScriptableBundleMenu(string name, string path, Type menuType)
    {
        this.name = name;
        this.path = path;
        this.menuType = menuType;
    }

    public Type GetMenuType()
    {
        return menuType;
    }

    public CommonMenu GetMenu(MenuManager.MenuPriority priority)
    {
        if (menu == null)
        {
            scriptable = Resources.Load<Scriptable>(path + "/" + name);
            menu = UnityEngine.Object.Instantiate(scriptable.Menu, MenuManager.Instance.GetMenusParent(priority), false);
            menu.gameObject.SetActive(false);
        }

        return menu;
    }

    public void UnloadMenu(bool immediate)
    {
        if (menu == null)
        {
            return;
        }

        if (immediate)
        {
            UnityEngine.Object.DestroyImmediate(menu.gameObject);
        }
        else
        {
            UnityEngine.Object.Destroy(menu.gameObject);
        }

        menu = null;
        Resources.UnloadAsset(scriptable);
        scriptable = null;
    }
}
