/// <summary>
/// Fights as a zombie.
/// </summary>
public class DemonBehaviour : ZombieBehaviour
{
}
