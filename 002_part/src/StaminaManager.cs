/// <summary>
/// The player's fuel.
/// </summary>
public class StaminaManager
{
    private static StaminaManager instance = new StaminaManager();

    public static StaminaManager Instance
    {
        get { return instance; }
    }

    public int Stamina { get; private set; }
}
