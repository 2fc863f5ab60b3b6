/// <summary>
/// Fights as a zombie.
/// </summary>
public class ChopperBehaviour : ZombieBehaviour
{
}
