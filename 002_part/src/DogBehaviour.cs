/// <summary>
/// Fights as a zombie.
/// </summary>
public class DogBehaviour : ZombieBehaviour
{
}
