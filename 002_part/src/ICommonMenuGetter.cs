using System;

/// <summary>
/// How MenuManager reaches a registered menu: the menu's type, the menu (made on first use), and
/// its unloading.
/// </summary>
public interface ICommonMenuGetter
{
    Type GetMenuType();

    CommonMenu GetMenu(MenuManager.MenuPriority priority);

    void UnloadMenu(bool immediate);
}
