/// <summary>
/// Fights as a zombie.
/// </summary>
public class MegavoltBehaviour : ZombieBehaviour
{
}
