/// <summary>
/// Fights as a zombie.
/// </summary>
public class WitchBehaviour : ZombieBehaviour
{
}
