/// <summary>
/// Fights as a zombie.
/// </summary>
public class PsyBehaviour : ZombieBehaviour
{
}
