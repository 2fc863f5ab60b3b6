using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps returned objects for reuse; Get makes a new one from the prototype when none is kept.
/// </summary>
public class ObjectPool<T> : MonoBehaviour where T : Component
{
    [SerializeField]
    private T prototype;

    private Stack<T> pooled = new Stack<T>();

    public T Get()
    {
        return pooled.Count > 0 ? pooled.Pop() : Instantiate(prototype, transform, false);
    }

    public virtual void ReturnObject(T t)
    {
        pooled.Push(t);
    }
}
