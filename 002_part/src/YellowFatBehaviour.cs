/// <summary>
/// Fights as a zombie.
/// </summary>
public class YellowFatBehaviour : ZombieBehaviour
{
}
