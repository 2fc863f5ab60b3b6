/// <summary>
/// Fights as a zombie.
/// </summary>
public class UndeadBehaviour : ZombieBehaviour
{
}
