using UnityEngine;

/// <summary>
/// Base of the controller of each scene; the loaded scene's controller is Game's SceneController.
/// </summary>
public class SceneController : MonoBehaviour
{
    [SerializeField]
    private InputModule inputModule;

    public InputModule InputModule
    {
        get { return inputModule; }
    }

    protected virtual void Awake()
    {
        Game.Instance.SceneController = this;
    }
}
