/// <summary>
/// Fights as a zombie.
/// </summary>
public class ShielderBehaviour : ZombieBehaviour
{
}
