using UnityEngine;

/// <summary>
/// Places a prefab in the scene: its instance is made under this object on first use.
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
