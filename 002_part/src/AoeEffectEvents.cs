/// <summary>
/// Base of the hardcoded effects: hands the AoE object's events to the overrides.
/// </summary>
public abstract class AoeEffectEvents : IAoeEffectInitializer
{
    /// <summary>
    /// Set by AoeEffectInit and null until that call, so overrides should not read it before.
    /// </summary>
    protected AoeOptions<Aoe.EffectOption> Options { get; private set; }

    public void AoeEffectInit(AoeOptions<Aoe.EffectOption> options)
    {
        Options = options;
    }

    /// <summary>
    /// Hooks all five overridable handlers to this AoE's events; calling it twice for one AoE would
    /// run each handler twice.
    /// </summary>
    public void Subscribe(AoeObject aoe)
    {
        aoe.Inited += OnInit;
        aoe.TargetsUpdated += OnTargetsUpdated;
        aoe.TargetAppeared += OnTargetAppeared;
        aoe.EventRaised += OnEventRaised;
        aoe.Destroyed += OnDestroy;
    }

    protected virtual void OnInit(AoeObject aoe)
    {
    }

    protected virtual void OnTargetsUpdated(AoeObject aoe, bool firstTime)
    {
    }

    /// <summary>
    /// firstTime is true only when the unit enters this AoE for the first time, false when it comes
    /// back.
    /// </summary>
    protected virtual void OnTargetAppeared(AoeObject aoe, ICommonBehaviour unit, bool firstTime)
    {
    }

    protected virtual void OnEventRaised(AoeObject aoe, Aoe.Event eventType)
    {
    }

    protected virtual void OnDestroy(AoeObject aoe)
    {
    }
}
