using UnityEngine;

public class WaitingIndicator : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
