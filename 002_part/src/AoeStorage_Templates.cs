/*
 * Builds the AoE templates and spawns AoE objects from them. Awake makes a private copy of the
 * effects storage. Load must run first: it fills the effects table, then asks each hardcoded
 * template loader for its lifetime, half-size, unit tracking and effect list, and resolves those
 * effects into subscribers. Spawn creates a new GameObject with an AoeObject and initialises it
 * from the template.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AoeStorage_Templates : MonoBehaviour
{

    [SerializeField]
    private AoeStorage_Effects effectsPrfab;
    private AoeStorage_Effects effects;

    private Dictionary<Aoe.Template, AoeTemplate> templates;

    private List<IHardcodedTemplateLoader> hardcodedLoaders;

    private void Awake()
    {
        // Works on a child instance of the effects storage, so Load's changes do not touch the
        // serialized prefab.
        effects = Instantiate(effectsPrfab);
        effects.transform.SetParent(gameObject.transform, false);
    }

    private void Clear()
    {
        effects.Clear();
        templates = new Dictionary<Aoe.Template, AoeTemplate>();
        hardcodedLoaders = new List<IHardcodedTemplateLoader>();
    }

    /// <summary>
    /// Effects must be loaded before the templates, because GetSubscribers throws for any effect
    /// type not yet in the effects table.
    /// </summary>
    public void Load(IFireZonesTracker fireZonesTracker)
    {
        Clear();
        effects.Load(fireZonesTracker);

        hardcodedLoaders.Add(new AoeTemplateMolotovExplosion());
        hardcodedLoaders.Add(new AoeTemplateRedBarrelExplosion());
        hardcodedLoaders.Add(new AoeTemplateSmallFireExplosion());
        hardcodedLoaders.Add(new AoeTemplateNecromancerZone());
        hardcodedLoaders.Add(new AoeTemplateFirefighterExplosion());
        hardcodedLoaders.Add(new AoeTemplateSimpleDust());
        hardcodedLoaders.Add(new AoeTemplateFreeze());
        hardcodedLoaders.Add(new AoeTemplateGrenaderGrenadeExplosion());
        hardcodedLoaders.Add(new AoeTemplateBarrelExplZeroLvl());

        LoadHardcodeTemplates();
    }
    
    private void LoadHardcodeTemplates()
    {
        foreach (IHardcodedTemplateLoader templateHardcodeProvider in hardcodedLoaders)
        {
            AoeTemplate template = new AoeTemplate();
            AoeOptions<Aoe.TemplateOption> options = new AoeOptions<Aoe.TemplateOption>();
            options[Aoe.TemplateOption.LifeTime] = templateHardcodeProvider.GetLifeTime();
            options[Aoe.TemplateOption.HalfSize] = templateHardcodeProvider.GetHalfSize();
            options[Aoe.TemplateOption.TrackingUnits] = templateHardcodeProvider.IsTrakingUnits();
            List<Aoe.Effect> effectsList = new List<Aoe.Effect>();
            // A loader may also write template options here; the Freeze template adds its visual
            // times this way.
            templateHardcodeProvider.AddEffects(effectsList, options);
            template.CreateTemplate(GetSubscribers(effectsList), options);
            // Adding throws if two loaders return the same template value.
            templates.Add(templateHardcodeProvider.GetTemplate(), template);
        }
    }

    private List<IAoeEffectSubscriber> GetSubscribers(List<Aoe.Effect> effectsTypes)
    {
        return effectsTypes.Select(c => effects.GetSubscriber(c)).ToList();
    }

    /// <summary>
    /// Throws if the template was not loaded, for example None. The new object keeps its world
    /// position when it is parented.
    /// </summary>
    public AoeObject Spawn(Aoe.Template template, Vector3 xyz)
    {
        GameObject go = new GameObject("AOE_" + template.ToString());
        AoeObject aoeObj = go.AddComponent<AoeObject>();
        aoeObj.transform.SetParent(GameController.Instance.AoeTemplates.transform, true);
        aoeObj.XYZ = xyz;
        aoeObj.Init(templates[template]);

        return aoeObj;
    }
}
