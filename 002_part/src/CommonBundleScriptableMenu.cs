/*
 * Asset that holds a menu reference set in the inspector and exposes it read-only.
 */
using UnityEngine;

public abstract class CommonBundleScriptableMenu : ScriptableObject
{
    [SerializeField]
    private CommonMenu menu;

    public CommonMenu Menu
    {
        get { return menu; }
    }
}
