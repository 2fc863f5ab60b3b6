/*
 * Describes a ranged weapon whose name selects its WeaponType, which in turn sets the damage type:
 * Flamethrower deals Fire and every other type Range. Clone builds a new weapon with a cloned
 * Damage, so bonuses added to a copy's damage leave the source untouched.
 */
using UnityEngine;
using System;
using System.Linq;


public class Weapon
{
    public enum WeaponType
    {
        None = 0, 
        Pistol, 
        Shotgun, 
        Uzi, 
        Smoker, 
        Rifle, 
        Spas, 
        Flamethrower, 
        Mp5, 
        AK47, 
        Turret, 
        Taser
    }

    /// <summary>
    /// Name is set while Damage is still null, so UpdateDamageType returns early and a new weapon
    /// keeps Melee damage until a non-empty name is assigned.
    /// </summary>
    public Weapon()
    {
        Name = string.Empty;
        Damage = new Damage(DamageType.Melee, 0, 0);
        Cage = new AmmoCage(0);
        WeaponNoise = 100;
        FriendlyFireChance = 100;
        ShootAngle = 178;
    }

    public string Name
    {
        get { return name; }
        set
        {
            name = value;
            // Empty or null names map to None; any other string must match a WeaponType member
            // exactly, or Enum.Parse throws.
            if (string.IsNullOrEmpty(value))
            {
                Type = WeaponType.None;
            }
            else
            {
                Type = GetTypeFromString(value);
            }
        }
    }

    public WeaponType Type
    {
        get { return weaponType; }
        private set
        {
            weaponType = value;
            UpdateDamageType();
        }
    }

    public Damage Damage { get; set; }
    public AmmoCage Cage { get; set; }
    public float ShootAngle { get; set; }
    public int Charges { get; set; }
    public int NeedAmmoToShoot { get; set; }
    public float BulletSpeed { get; set; }
    public float BulletMaxDist { get; set; }
    public int WeaponNoise { get; set; }
    public float RangeRadius { get; set; }
    public float OffsetX { get; set; }
    public int FriendlyFireChance { get; set; }
    public int FriendlyFireMinDist { get; set; }
    public bool BulletsVisible { get { return visibleBulletWeapons.Contains(Type); } }

    /// <summary>
    /// Only these types have their bullets shown, through BulletsVisible.
    /// </summary>
    private static WeaponType[] visibleBulletWeapons = new WeaponType[]
    {
        WeaponType.Shotgun, 
        WeaponType.Smoker, 
        WeaponType.Spas
    };

    public static WeaponType GetTypeFromString(string s)
    {
        return (WeaponType)Enum.Parse(typeof(WeaponType), s);
    }

    public void UpdateDamageType()
    {
        if (Damage == null)
        {
            return;
        }
        var type = DamageType.Range;
        switch (Type)
        {
            case WeaponType.Flamethrower:
                type = DamageType.Fire;
                break;
        }
        Damage.Type = type;
    }

    public Weapon Clone()
    {
        // Name is assigned first, so its type update hits the new weapon's default damage, which
        // the cloned Damage then replaces; the copy's damage type is the source's.
        return new Weapon
        {
            Name = Name,
            Damage = Damage.Clone(),
            Cage = Cage.Clone(),
            Charges = Charges,
            NeedAmmoToShoot = NeedAmmoToShoot,
            BulletSpeed = BulletSpeed,
            BulletMaxDist = BulletMaxDist,
            WeaponNoise = WeaponNoise,
            RangeRadius = RangeRadius,
            OffsetX = OffsetX,
            FriendlyFireChance = FriendlyFireChance,
            FriendlyFireMinDist = FriendlyFireMinDist,
            ShootAngle = ShootAngle
        };
    }
    
    private string name;
    private WeaponType weaponType;
}
