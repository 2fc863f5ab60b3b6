/// <summary>
/// An effect that acts on the AoE objects of the templates that list it.
/// </summary>
public interface IAoeEffectSubscriber
{
    void Subscribe(AoeObject aoe);
}
