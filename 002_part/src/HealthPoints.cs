/*
 * Tracks a unit's hit points and a separate shield. It raises Changed after every subtract,
 * restore or shield refill, and Subtracted when a non-zero amount was taken. In shield-only mode
 * the shield alone decides Total, IsEmpty and IsMax, while HP still exists but those checks ignore
 * it. HP starts full, and the shield starts empty until RestoreFullShield.
 */
using System;
using UnityEngine;

public class HealthPoints
{
    public HealthPoints(int max, int shieldMax, bool shieldOnly = false)
    {
        Max = max;
        Current = max;
        ShieldMax = shieldMax;
        ShieldCurrent = 0;
        this.shieldOnly = shieldOnly;
    }

    public int Max { get; set; }
    public int Current { get; private set; }
    public int ShieldCurrent { get; private set; }
    public int ShieldMax { get; private set; }
    public int Total { get { return shieldOnly ? ShieldCurrent : ShieldCurrent + Current; } }
    public bool IsEmpty { get { return shieldOnly ? ShieldCurrent == 0 : Current == 0; } }
    public bool IsMax { get { return shieldOnly ? ShieldCurrent >= ShieldMax : Current >= Max; } }
    public float CurrentInFraction
    {
        get
        {
            return Max == 0 ? 0f : (float)Current / (float)Max;
        }
    }
    public float CurrentInPercent
    {
        get
        {
            return Max == 0 ? 0f : (float)Current / (float)Max * 100;
        }
    }
    public float ShieldCurrentInFraction
    {
        get
        {
            return ShieldMax == 0 ? 0f : (float)ShieldCurrent / (float)ShieldMax;
        }
    }

    /// <summary>
    /// Both events start with an empty handler, so raising them needs no null check.
    /// </summary>
    public event Action Changed = () => {};
    public event Action Subtracted = () => {};

    /// <summary>
    /// An active shield absorbs first, and damage beyond it is dropped unless pastShield is set.
    /// Example: HP 50, shield 20, Subtract(30, true) empties the shield and leaves HP 40; without
    /// pastShield, HP stays 50. With no shield, HP takes the hit, floored at 0.
    /// </summary>
    public void Subtract(int val, bool pastShield = false)
    {
        if (val < 0)
        {
            throw new ArgumentException("Subtract val");
        }

        if (ShieldCurrent > 0)
        {
            var sub = Math.Min(val, ShieldCurrent);
            ShieldCurrent -= sub;
            if (pastShield)
            {
                val -= sub;
                Current -= Mathf.Min(val, Current);
            }
        }
        else
        {
            Current -= Mathf.Min(val, Current);
        }

        // Subtracted is skipped for a zero amount, and also in the pastShield path when the shield
        // took it all, since val was reduced there.
        if (val != 0)
        {
            Subtracted();
        }
        Changed();
    }

    public void Restore(int val)
    {
        if (val < 0)
        {
            throw new ArgumentException("Restore val");
        }

        // Heals up to Max without overshooting; the shield is refilled only through
        // RestoreFullShield.
        Current += Mathf.Min(val, Max - Current);
        Changed();
    }

    public void RestoreFullShield()
    {
        ShieldCurrent = ShieldMax;
        Changed();
    }

    public int GetMaxValue(ValueType valueType)
    {
        switch (valueType)
        {
            case ValueType.HP: return Max;
            case ValueType.Shield: return ShieldMax;
            default: throw new Exception("GetCurrentValue(): Unexpected value type in health points: " + valueType);
        }
    }

    public int GetCurrentValue(ValueType valueType)
    {
        switch (valueType)
        {
            case ValueType.HP: return Current;
            case ValueType.Shield: return ShieldCurrent;
            default: throw new Exception("GetCurrentValue(): Unexpected value type in health points: " + valueType);
        }
    }

    public float GetCurrentInFraction(ValueType valueType)
    {
        switch (valueType)
        {
            case ValueType.HP: return CurrentInFraction;
            case ValueType.Shield: return ShieldCurrentInFraction;
            default: throw new Exception("GetCurrentInFraction(): Unexpected value type in health points: " + valueType);
        }
    }

    public enum ValueType
    {
        None = 0,
        HP,
        Shield
    }

    private bool shieldOnly;
}
