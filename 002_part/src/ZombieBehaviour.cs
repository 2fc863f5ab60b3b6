/// <summary>
/// A zombie: fights as a melee unit.
/// </summary>
public class ZombieBehaviour : HumanBehaviour
{
    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);
        Type = UnitType.Zombie;
    }
}
