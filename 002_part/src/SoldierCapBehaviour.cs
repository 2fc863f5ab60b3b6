/// <summary>
/// A gunner; fights as HumanRangeBehaviour.
/// </summary>
public class SoldierCapBehaviour : HumanRangeBehaviour
{
}
