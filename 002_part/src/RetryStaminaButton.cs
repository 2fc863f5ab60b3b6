using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The retry paid with fuel: its button and the cost.
/// </summary>
public class RetryStaminaButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextV2 textCost;

    public Button Button
    {
        get { return button; }
    }

    public void SetCost(int stamina, bool canPay)
    {
        textCost.text = stamina.ToString();
        button.interactable = canPay;
    }
}
