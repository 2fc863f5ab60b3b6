using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the button tap when the button on this object is clicked.
/// </summary>
public class OnClickSound : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.ButtonTap());
    }
}
