/// <summary>
/// Fights as a zombie.
/// </summary>
public class PukeBehaviour : ZombieBehaviour
{
}
