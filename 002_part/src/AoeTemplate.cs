using System.Collections.Generic;

/// <summary>
/// A kind of AoE: its options and the effects every AoE object of it gets.
/// </summary>
public class AoeTemplate
{
    public AoeOptions<Aoe.TemplateOption> Options { get; private set; }
    public List<IAoeEffectSubscriber> Subscribers { get; private set; }

    public void CreateTemplate(List<IAoeEffectSubscriber> subscribers, AoeOptions<Aoe.TemplateOption> options)
    {
        Subscribers = subscribers;
        Options = options;
    }
}
