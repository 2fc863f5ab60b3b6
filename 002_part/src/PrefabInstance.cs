using UnityEngine;

/// <summary>
/// Places a prefab in a scene or in another prefab: the instance is made under this object the
/// first time it is asked for, and the same one is handed out after that.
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
