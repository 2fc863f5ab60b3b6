/// <summary>
/// Fights as a zombie.
/// </summary>
public class AlienCopBehaviour : ZombieBehaviour
{
}
