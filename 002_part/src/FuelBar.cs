using UnityEngine;

/// <summary>
/// The HUD's fuel (stamina) bar, on the map and in a campaign battle: it shows StaminaManager's fuel
/// as the coins bar shows the coins, following its changes.
/// </summary>
public class FuelBar : MonoBehaviour
{
    [SerializeField]
    private TextV2 textAmount;

    public void Init(bool isMap)
    {
        StaminaManager.Instance.StaminaChanged += OnStaminaChanged;
        OnStaminaChanged();
    }

    private void OnDestroy()
    {
        StaminaManager.Instance.StaminaChanged -= OnStaminaChanged;
    }

    private void OnStaminaChanged()
    {
        textAmount.text = FxMoneyFormatter.FormatMoney(StaminaManager.Instance.Stamina);
    }
}
