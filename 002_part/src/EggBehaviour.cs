/// <summary>
/// Fights as a zombie.
/// </summary>
public class EggBehaviour : ZombieBehaviour
{
}
