/// <summary>
/// Fights as a melee human.
/// </summary>
public class MedicBehaviour : HumanBehaviour
{
}
