/*
 * Shows or hides the indicator by switching its game object on or off.
 */
using UnityEngine;

public class WaitingIndicator : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
