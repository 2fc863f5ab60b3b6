/// <summary>
/// The saw's sound, by the saw's state.
/// </summary>
public class SawSoundController
{
    public enum State
    {
        None,
        Start,
        Loop,
        Release,
    }
}
