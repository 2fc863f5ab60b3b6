/// <summary>
/// A barrel on the road; its fire burns with the barrel's sound.
/// </summary>
public class BarrelBehaviour : CommonBehaviour
{
    public override CreatureTemplate.CreatureType CreatureType
    {
        get { return CreatureTemplate.CreatureType.item_barrel; }
    }

    public override bool IsDead
    {
        get { return false; }
    }
}
