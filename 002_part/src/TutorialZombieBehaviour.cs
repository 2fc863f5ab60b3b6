/// <summary>
/// Fights as a zombie.
/// </summary>
public class TutorialZombieBehaviour : ZombieBehaviour
{
}
