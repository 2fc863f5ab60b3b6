using UnityEngine;

/// <summary>
/// Places a copy of its prefab under itself the first time the instance is asked for.
/// </summary>
public class PrefabInstance : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    private GameObject instance;

    public T GetInstance<T>()
    {
        if (instance == null)
        {
            instance = Instantiate(prefab, transform, false);
        }
        return instance.GetComponent<T>();
    }
}
