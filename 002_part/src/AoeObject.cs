/*
 * Runs one timed area effect. Init reads the template's options, lets each subscriber hook its
 * events and raises Inited. Update then ages the object each frame, rescans the unit register
 * every update delay when tracking is on, and destroys the object once its lifetime is reached. A
 * rescan rebuilds the list of living units inside the rectangle, raises TargetAppeared for each
 * newcomer and then TargetsUpdated. Destroyed fires from Unity's OnDestroy, whether the lifetime
 * or other code destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One area effect on the road: a rectangle of the template's half-size around XYZ (x along the
/// road, z across it). It finds the units inside every TargetsUpdateDelay, tells its effects, and
/// is destroyed when its lifetime ends.
/// </summary>
public class AoeObject : MonoBehaviour
{
    private static readonly TimeSpan DefaultTargetsUpdateDelay = TimeSpan.FromSeconds(0.5);

    private readonly List<ICommonBehaviour> targetsInArea = new List<ICommonBehaviour>();
    /// <summary>
    /// Every unit ever found inside, so TargetAppeared can tell a first entry from a return after
    /// leaving.
    /// </summary>
    private readonly HashSet<ICommonBehaviour> everInArea = new HashSet<ICommonBehaviour>();
    private Vector2 halfSize;
    private float lifeTime;
    private float updateDelay;
    private bool trackingUnits;
    private float age;
    /// <summary>
    /// Starts at 0, so with tracking on the first scan happens on the first frame after Init.
    /// </summary>
    private float nextUpdate;
    private bool updatedOnce;

    public event Action<AoeObject> Inited = delegate { };
    public event Action<AoeObject, bool> TargetsUpdated = delegate { };
    public event Action<AoeObject, ICommonBehaviour, bool> TargetAppeared = delegate { };
    public event Action<AoeObject, Aoe.Event> EventRaised = delegate { };
    public event Action<AoeObject> Destroyed = delegate { };

    public Vector3 XYZ { get; set; }
    public AoeTemplate Template { get; private set; }

    public List<ICommonBehaviour> TargetsInArea
    {
        get { return targetsInArea; }
    }

    /// <summary>
    /// Edges of the rectangle; e.g. XYZ.x 100 with a half-size x of 18 gives Left 82 and Right 118.
    /// </summary>
    public float Left { get { return XYZ.x - halfSize.x; } }
    public float Right { get { return XYZ.x + halfSize.x; } }
    public float Front { get { return XYZ.z - halfSize.y; } }
    public float Back { get { return XYZ.z + halfSize.y; } }

    public void Init(AoeTemplate template)
    {
        Template = template;
        transform.position = XYZ;
        // A missing or mistyped option gives its default: zero half-size, zero lifetime (gone on
        // the first frame), 0.5 s scans, no tracking.
        template.Options.TryGetOption(Aoe.TemplateOption.HalfSize, out halfSize, Vector2.zero);
        TimeSpan span;
        template.Options.TryGetOption(Aoe.TemplateOption.LifeTime, out span, TimeSpan.Zero);
        lifeTime = (float)span.TotalSeconds;
        template.Options.TryGetOption(Aoe.TemplateOption.TargetsUpdateDelay, out span, DefaultTargetsUpdateDelay);
        updateDelay = (float)span.TotalSeconds;
        template.Options.TryGetOption(Aoe.TemplateOption.TrackingUnits, out trackingUnits, false);
        foreach (IAoeEffectSubscriber subscriber in template.Subscribers)
        {
            subscriber.Subscribe(this);
        }
        Inited(this);
    }

    public void RaiseEvent(Aoe.Event eventType)
    {
        EventRaised(this, eventType);
    }

    public bool Contains(Vector3 point)
    {
        return point.x >= Left && point.x <= Right && point.z >= Front && point.z <= Back;
    }

    private void Update()
    {
        // Before Init the object does nothing, and it does not even age.
        if (Template == null)
        {
            return;
        }
        age += Time.deltaTime;
        if (trackingUnits && age >= nextUpdate)
        {
            nextUpdate = age + updateDelay;
            UpdateTargets();
        }
        if (age >= lifeTime)
        {
            Destroy(gameObject);
        }
    }

    private void UpdateTargets()
    {
        List<ICommonBehaviour> before = new List<ICommonBehaviour>(targetsInArea);
        targetsInArea.Clear();
        foreach (ICommonBehaviour unit in GameController.Instance.UnitRegister.Units)
        {
            if (!unit.IsDead && Contains(unit.XYZ))
            {
                targetsInArea.Add(unit);
            }
        }
        foreach (ICommonBehaviour unit in targetsInArea)
        {
            if (!before.Contains(unit))
            {
                // HashSet.Add returns true only on the unit's first entry ever.
                TargetAppeared(this, unit, everInArea.Add(unit));
            }
        }
        TargetsUpdated(this, !updatedOnce);
        updatedOnce = true;
    }

    private void OnDestroy()
    {
        Destroyed(this);
    }
}
