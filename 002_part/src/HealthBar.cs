using UnityEngine;

/// <summary>
/// The bar over a unit's head: its health in fraction, hidden while the unit prepares.
/// </summary>
public class HealthBar : MonoBehaviour
{
    private HealthPoints healthPoints;

    public bool HiddenByPreparing { get; set; }

    public float Fraction { get; private set; }

    public void Init(HealthPoints healthPoints)
    {
        this.healthPoints = healthPoints;
        healthPoints.Changed += OnChanged;
        OnChanged();
    }

    private void OnChanged()
    {
        Fraction = healthPoints.CurrentInFraction;
    }

    private void OnDestroy()
    {
        if (healthPoints != null)
        {
            healthPoints.Changed -= OnChanged;
        }
    }
}
