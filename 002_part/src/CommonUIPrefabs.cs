using UnityEngine;

/// <summary>
/// The prefabs that code builds UI from, in one asset at Resources/CommonUIPrefabs.
/// </summary>
public class CommonUIPrefabs : ScriptableObject
{
    private static CommonUIPrefabs instance;

    [SerializeField]
    private RectTransform empty;

    public static CommonUIPrefabs Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<CommonUIPrefabs>("CommonUIPrefabs");
            }

            return instance;
        }
    }

    /// <summary>
    /// An object with only a RectTransform.
    /// </summary>
    public RectTransform Empty
    {
        get { return empty; }
    }
}
