/// <summary>
/// Fights as a zombie.
/// </summary>
public class BossBehaviour : ZombieBehaviour
{
}
