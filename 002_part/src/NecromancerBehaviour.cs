/// <summary>
/// Fights as a zombie.
/// </summary>
public class NecromancerBehaviour : ZombieBehaviour
{
}
