/// <summary>
/// Fights as a zombie.
/// </summary>
public class PreAlienBehaviour : ZombieBehaviour
{
}
