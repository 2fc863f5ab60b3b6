/*
 * Tracks a cooldown for each unit type against Unity's fixed time and scales all of them by a buff
 * coefficient. Each CooldownInfo keeps the last call time and a cooldown length equal to its base
 * length times a speed coefficient. The coefficient takes effect on the next call, or at once
 * through SetSpeedCoeff, which rescales the elapsed part. The manager holds one info per given
 * battle unit plus h_bill, looks them up by type, and reports every cooldown as over while
 * cooldowns are disabled.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CooldownManager
{

    public class CooldownInfo
    {
        private float lastCallTime;
        private float baseCoolDownTime;
        private float cooldownTime;
        private float speed = 1;

        /// <summary>
        /// A lastCallTime in the past makes the cooldown start partly or fully elapsed.
        /// </summary>
        public CooldownInfo(float lastCallTime, float cooldownTime)
        {
            this.lastCallTime = lastCallTime;
            this.cooldownTime = baseCoolDownTime = cooldownTime;
        }

        public bool IsCooldownOver
        {
            get
            {
                return Time.fixedTime - lastCallTime >= cooldownTime;
            }
        }

        public float CooldownRatio
        {
            // 0 right after a call, rising linearly and capped at 1 once the cooldown is over.
            get { return Mathf.Min(1, (Time.fixedTime - lastCallTime) / cooldownTime); }
        }

        public void UpdateLastCallTime()
        {
            lastCallTime = Time.fixedTime;
            // The current speed coefficient is applied at each call.
            cooldownTime = baseCoolDownTime * speed;
        }

        public void ForceCooldownEnd()
        {
            // Sets the elapsed time equal to the cooldown, so IsCooldownOver is true and the ratio
            // is 1 immediately.
            lastCallTime = Time.fixedTime - cooldownTime;
        }

        public void SetSpeedCoeff(float speed)
        {
            if (this.speed == speed)
            {
                return;
            }

            this.speed = speed;
            var nowTime = Time.fixedTime;
            var oldCooldownTime = cooldownTime;
            cooldownTime = baseCoolDownTime * speed;        // increase or decrease cooldown time
            // Example: base 10 s, speed 1 to 1.5, cooldown 10 to 15 s. Four elapsed seconds become
            // 6, so the ratio stays at 0.4.
            var cooldownChangeSpeed = cooldownTime / oldCooldownTime;
            var deltaLastCallTime = nowTime - lastCallTime;
            var newDeltaLastCallTime = deltaLastCallTime * cooldownChangeSpeed;

            lastCallTime = nowTime - newDeltaLastCallTime;  // rescale the elapsed part of the cooldown to the new cooldown time
        }
    }

    public event Action<bool> IsBuffActiveChanged = delegate { };

    private Dictionary<CreatureTemplate.CreatureType, CooldownInfo> cooldownInfos = new Dictionary<CreatureTemplate.CreatureType, CooldownInfo>();

    private bool cooldownsEnabled = true;

    public CooldownManager(IEnumerable<CreatureTemplate.CreatureType> battleUnits, float skipSeconds)
    {
        foreach (var item in battleUnits)
        {
            AddInfo(item, skipSeconds);
        }
        AddInfo(CreatureTemplate.CreatureType.h_bill, skipSeconds);
    }

    public bool IsBuffActive
    {
        get;
        private set;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate type, including h_bill if battleUnits already contains
    /// it. Shifting the start back by skipSeconds makes units with a cooldown of at most
    /// skipSeconds ready at once.
    /// </summary>
    private void AddInfo(CreatureTemplate.CreatureType type, float skipSeconds)
    {
        cooldownInfos.Add(type,
            new CooldownInfo(
                Time.fixedTime - skipSeconds,
                (float)UnitsManager.Instance.GetCreature(type).Cooldown.TotalSeconds));
    }

    public bool IsCooldownOver(CreatureTemplate.CreatureType unit)
    {
        // Lookups for a type not added in the constructor throw.
        if (!cooldownsEnabled) return true;
        return cooldownInfos[unit].IsCooldownOver;
    }

    public float GetCooldownRatio(CreatureTemplate.CreatureType unit)
    {
        if (!cooldownsEnabled) return 1;
        return cooldownInfos[unit].CooldownRatio;
    }

    public void UpdateLastCallTime(CreatureTemplate.CreatureType unit)
    {
        cooldownInfos[unit].UpdateLastCallTime();
    }

    public void ForceCooldownEnd(CreatureTemplate.CreatureType unit)
    {
        cooldownInfos[unit].ForceCooldownEnd();
    }

    public void SetCooldownsEnabled(bool isActive)
    {
        cooldownsEnabled = isActive;
    }

    public void SetBuffActive(bool active)
    {
        // Returning early on an unchanged value means rescaling and the event happen only on
        // transitions.
        if (IsBuffActive == active)
        {
            return;
        }
        IsBuffActive = active;
        float coeff = 1;
        if (active)
        {
            float energyDrinkBonus = BuffManager.Instance
                .GetBuffRankDependentValue(BuffManager.Type.EnergyDrink, BuffManager.RankDependentType.Value, -1);
            // The bonus is a percentage: 20 gives 1.2, which turns a 10 s cooldown into 12 s.
            coeff += energyDrinkBonus * 0.01f;
        }
        foreach (var cooldownInfo in cooldownInfos)
        {
            cooldownInfo.Value.SetSpeedCoeff(coeff);
        }
        IsBuffActiveChanged(active);
    }
}
