/// <summary>
/// Fights as a zombie.
/// </summary>
public class SmokerBehaviour : ZombieBehaviour
{
}
