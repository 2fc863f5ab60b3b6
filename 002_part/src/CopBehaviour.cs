/// <summary>
/// Fights as a zombie.
/// </summary>
public class CopBehaviour : ZombieBehaviour
{
}
