using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raises Clicked on each click of the button beside it, with the number of clicks that came
/// right before it (each within RepeatInterval of the last); a pause starts the count again.
/// </summary>
public class RepeatButton : MonoBehaviour
{
    private const float RepeatInterval = 0.5f;
    private const int AcceleratedRepeatCount = 10;

    public event Action<int> Clicked = delegate { };

    private int repeatCount;
    private float lastClickTime = float.MinValue;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        repeatCount = Time.unscaledTime - lastClickTime <= RepeatInterval ? repeatCount + 1 : 0;
        lastClickTime = Time.unscaledTime;
        Clicked(repeatCount);
    }

    public static int GetRepeatMultiplier(int repeatCount, int defaultMultiplier, int acceleratedMultiplier)
    {
        return repeatCount < AcceleratedRepeatCount ? defaultMultiplier : acceleratedMultiplier;
    }
}
