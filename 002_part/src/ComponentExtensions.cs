/*
 * Returns the component's existing T, or adds one to its game object when none is found.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        var result = component.GetComponent<T>();
        return result != null ? result : component.gameObject.AddComponent<T>();
    }
}
