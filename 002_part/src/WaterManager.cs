using UnityEngine;

/// <summary>
/// A team's battle resources: courage (Water), which grows over time, and Rage, which enemies'
/// deaths can bring. Units are paid from them.
/// </summary>
public class WaterManager : MonoBehaviour
{
    public enum Resource
    {
        None = 0,
        Water,
        Rage
    }

    [SerializeField] private int maxWater = 100;
    [SerializeField] private int maxRage = 100;

    private float waterPerSecond;
    private float waterGained;

    public ResourceValue Water { get; private set; }
    public ResourceValue Rage { get; private set; }

    /// <summary>
    /// One resource, kept within 0 and MaxValue.
    /// </summary>
    public class ResourceValue
    {
        private int resource;

        public ResourceValue(int maxValue, int resource)
        {
            MaxValue = maxValue;
            Resource = resource;
        }

        public int MaxValue { get; private set; }

        public int Resource
        {
            get { return resource; }
            set { resource = Mathf.Clamp(value, 0, MaxValue); }
        }
    }

    public void Init(int waterGainPer10Seconds, int startWater, int startRage)
    {
        waterPerSecond = waterGainPer10Seconds / 10f;
        Water = new ResourceValue(maxWater, startWater);
        Rage = new ResourceValue(maxRage, startRage);
    }

    public bool HasResources(CreatureTemplate.CostInfo cost)
    {
        return Get(cost.Resource).Resource >= cost.Amount;
    }

    public void SpendResources(CreatureTemplate.CostInfo cost)
    {
        Get(cost.Resource).Resource -= cost.Amount;
    }

    public void AddResources(CreatureTemplate.CostInfo cost)
    {
        Get(cost.Resource).Resource += cost.Amount;
    }

    /// <summary>
    /// A killed enemy brings the bonus Rage with the config's chance (in percent).
    /// </summary>
    public void EnemyKilled()
    {
        if (Random.Range(0, 100) < BattleParams.Instance.BonusZombieRageChance)
        {
            AddResources(new CreatureTemplate.CostInfo(0, BattleParams.Instance.BonusZombieRage));
        }
    }

    private ResourceValue Get(Resource resource)
    {
        return resource == Resource.Water ? Water : Rage;
    }

    /// <summary>
    /// Water grows by whole points as the seconds pass.
    /// </summary>
    private void Update()
    {
        if (Water == null)
        {
            return;
        }
        waterGained += waterPerSecond * Time.deltaTime;
        int points = (int)waterGained;
        if (points > 0)
        {
            waterGained -= points;
            Water.Resource += points;
        }
    }
}
