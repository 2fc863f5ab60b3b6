/// <summary>
/// A discount's element that lowers a unit's coin cost.
/// </summary>
public class DiscountCoinsUnit
{
    public DiscountCoinsUnit(CreatureTemplate.CreatureType target)
    {
        Target = target;
    }

    public CreatureTemplate.CreatureType Target { get; private set; }
}
