/*
 * Holds the battle specials' config, read from prefixed keys into a dictionary keyed by type, and
 * which special is active.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The battle's specials (Bill's minigun): their config ("xray_" keys) and which one is active.
/// </summary>
public class XRayManager : CommonReader
{
    private static readonly XRayManager instance = new XRayManager();

    /// <summary>
    /// Loading replaces the minigun's entry, and clearing empties the dictionary.
    /// </summary>
    private readonly Dictionary<SpecialsType, SpecialsInfo> specials = new Dictionary<SpecialsType, SpecialsInfo>();

    private XRayManager() : base("xray_")
    {
    }

    public static XRayManager Instance
    {
        get { return instance; }
    }

    public enum SpecialsType
    {
        /// <summary>
        /// None is the enum's default value, so ActiveSpecial starts as None.
        /// </summary>
        None = 0,
        Minigun
    }

    public class SpecialsInfo
    {
        /// <summary>
        /// Damage of one hit.
        /// </summary>
        public int Damage { get; set; }

        /// <summary>
        /// Seconds the special lasts.
        /// </summary>
        public float ActionTime { get; set; }
    }

    public event Action<SpecialsType> SpecialActivated = delegate { };

    public IDictionary<SpecialsType, SpecialsInfo> Specials
    {
        get { return specials; }
    }

    public SpecialsType ActiveSpecial { get; private set; }

    public void DeactivateSpecial()
    {
        ActiveSpecial = SpecialsType.None;
    }

    public override void ClearLoadedItems()
    {
        specials.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        // Indexer assignment overwrites, so loading twice without clearing still leaves a single
        // minigun entry. Convert.ToSingle converts the stored object, so an integer or a double in
        // the config becomes a float.
        specials[SpecialsType.Minigun] = new SpecialsInfo
        {
            Damage = GetPrefixedIntValue(dict, "minigunDamage", 0, required: true),
            ActionTime = Convert.ToSingle(GetPrefixedValue(dict, "minigunActionTime", 0f, required: true))
        };
        return true;
    }
}
