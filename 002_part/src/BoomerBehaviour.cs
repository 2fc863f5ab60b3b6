/// <summary>
/// Fights as a zombie.
/// </summary>
public class BoomerBehaviour : ZombieBehaviour
{
}
