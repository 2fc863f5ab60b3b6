/// <summary>
/// A gunner; fights as HumanRangeBehaviour.
/// </summary>
public class GrenaderBehaviour : HumanRangeBehaviour
{
}
