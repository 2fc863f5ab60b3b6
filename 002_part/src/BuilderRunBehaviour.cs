/// <summary>
/// Fights as a zombie.
/// </summary>
public class BuilderRunBehaviour : ZombieBehaviour
{
}
