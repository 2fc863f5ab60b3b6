/// <summary>
/// Fights as a zombie.
/// </summary>
public class PutridBehaviour : ZombieBehaviour
{
}
