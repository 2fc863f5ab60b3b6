/// <summary>
/// An effect that takes its options once, when the effects storage loads.
/// </summary>
public interface IAoeEffectInitializer : IAoeEffectSubscriber
{
    void AoeEffectInit(AoeOptions<Aoe.EffectOption> options);
}
