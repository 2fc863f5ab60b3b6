/// <summary>
/// Fights as a zombie.
/// </summary>
public class PreEggBehaviour : ZombieBehaviour
{
}
