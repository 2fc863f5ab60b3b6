using System.Collections.Generic;

public class UnitAbilitiesManager
{
    private static readonly UnitAbilitiesManager instance = new UnitAbilitiesManager();

    public static UnitAbilitiesManager Instance
    {
        get { return instance; }
    }

    public enum AbilityId
    {
        None = 0,
        Shield
    }

    /// <summary>
    /// A unit whose template has a shield has the Shield ability.
    /// </summary>
    public IEnumerable<AbilityId> GetAbilitiesForUnit(CreatureTemplate template)
    {
        if (template.MaxShield > 0)
        {
            yield return AbilityId.Shield;
        }
    }
}
