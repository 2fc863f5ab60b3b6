/// <summary>
/// Fights as a zombie.
/// </summary>
public class SphereBehaviour : ZombieBehaviour
{
}
