using System;
using UnityEngine;

/// <summary>
/// A menu of MenuManager's own prefab list: made under the menus' parent when first asked for,
/// hidden until presented, and kept for the scene's life.
/// </summary>
public class SimpleMenuStorage : ICommonMenuGetter
{
    private readonly CommonMenu menuPrefab;
    private CommonMenu menu;

    public SimpleMenuStorage(CommonMenu menuPrefab)
    {
        this.menuPrefab = menuPrefab;
    }

    public Type GetMenuType()
    {
        return menuPrefab.GetType();
    }

    public CommonMenu GetMenu(MenuManager.MenuPriority priority)
    {
        if (menu == null)
        {
            menu = UnityEngine.Object.Instantiate(menuPrefab, MenuManager.Instance.GetMenusParent(priority), false);
            menu.gameObject.SetActive(false);
        }

        return menu;
    }

    /// <summary>
    /// The menu stays; it goes with the scene.
    /// </summary>
    public void UnloadMenu(bool immediate)
    {
    }
}
