using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fire on the battle field: one-off burns of the fire zones and the repeating burn a unit set
/// alight takes, RepeatCount hits an interval apart. A unit set alight again starts its burn anew.
/// </summary>
public class FireManager : MonoBehaviour
{
    public static readonly TimeSpan DefaultInterval = TimeSpan.FromSeconds(1);
    public const int RepeatCount = 3;

    private class Burn
    {
        public ICommonBehaviour Unit;
        public ICommonBehaviour Dealer;
        public float Interval;
        public int Damage;
        public float NextHit;
        public int HitsLeft;
    }

    private readonly List<Burn> burns = new List<Burn>();

    public bool IsBurning(ICommonBehaviour unit)
    {
        return burns.Exists(b => b.Unit == unit);
    }

    public void MakeRepeatDamage(ICommonBehaviour unit, TimeSpan interval, int damage, ICommonBehaviour dealer, CreatureTemplate.CreatureType creature)
    {
        burns.RemoveAll(b => b.Unit == unit);
        float seconds = (float)interval.TotalSeconds;
        burns.Add(new Burn { Unit = unit, Dealer = dealer, Interval = seconds, Damage = damage, NextHit = Time.time + seconds, HitsLeft = RepeatCount });
    }

    /// <summary>
    /// True when the fire killed the unit.
    /// </summary>
    public bool MakeDamageOnce(ICommonBehaviour unit, int damage)
    {
        return AttackManager.DoAttack(null, unit, damage, DamageType.Fire, 0);
    }

    private void Update()
    {
        foreach (Burn burn in burns.ToArray())
        {
            if (burn.Unit.IsDead)
            {
                burns.Remove(burn);
                continue;
            }
            if (Time.time < burn.NextHit)
            {
                continue;
            }
            AttackManager.DoAttack(burn.Dealer, burn.Unit, burn.Damage, DamageType.Fire, 0);
            burn.NextHit += burn.Interval;
            if (--burn.HitsLeft == 0)
            {
                burns.Remove(burn);
            }
        }
    }
}
