/// <summary>
/// Fights as a zombie.
/// </summary>
public class InsectBehaviour : ZombieBehaviour
{
}
