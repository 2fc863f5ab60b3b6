/// <summary>
/// Fights as a zombie.
/// </summary>
public class KamikazeBehaviour : ZombieBehaviour
{
}
