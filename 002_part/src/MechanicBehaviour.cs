/// <summary>
/// Fights as a melee human.
/// </summary>
public class MechanicBehaviour : HumanBehaviour
{
}
