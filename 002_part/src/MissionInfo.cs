using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A mission as the config describes it; MissionsStorage.ParseJson2Mission fills it from mission_&lt;id&gt;.
/// </summary>
public class MissionInfo
{
    public MissionInfo()
    {
        SandWavesVariants = new List<int>();
        ExtraCarInfo = new ExtraCar();
    }

    public int Id { get; set; }
    public int SetId { get; set; }
    public bool IsAdditional { get; set; }
    public bool IsEvent { get; set; }
    public bool WithBarricade { get; set; }
    public string BackgroundName { get; set; }
    public string ForegroundName { get; set; }
    public Color? CameraOverlayColor { get; set; }

    /// <summary>
    /// The zombies' base hp.
    /// </summary>
    public uint HP { get; set; }
    public int MissionComplexity { get; set; }
    public int UnlockStars { get; set; }
    public int MissionTimeSeconds { get; set; }
    public int WaterDropInterval { get; set; }
    public int WaterPerDrop { get; set; }

    /// <summary>
    /// Coins and xp of the first win and of the later ones.
    /// </summary>
    public int FirstCoins { get; set; }
    public int NextCoins { get; set; }
    public int FirstXP { get; set; }
    public int NextXP { get; set; }

    /// <summary>
    /// "itemId chance;itemId chance": the items a win may give (see MissionsStorage.PossibleMissionReward).
    /// </summary>
    public string RewardItems { get; set; }
    public string InBattleReward { get; set; }

    public string ZombieStartWave { get; set; }
    public string ZombieMainWave { get; set; }
    public string ZombieFinalWave { get; set; }
    public string SpawnUnderTheRoad { get; set; }
    public string ZombieSpawnDensity { get; set; }
    public bool MainWaveHasBandits { get; private set; }
    public int NoiseLevel { get; set; }
    public string NoiseDeck { get; set; }
    public int SandEffecMinCooldown { get; set; }
    public int SandEffecMaxCooldown { get; set; }
    public List<int> SandWavesVariants { get; private set; }
    public ExtraCar ExtraCarInfo { get; private set; }
    public List<MissionObject> MissionObjects { get; set; }

    public void UpdateMainWaveHasBandits()
    {
        List<DeckItem> deckItems = Spawner.ParseDeckFromString(ZombieMainWave);
        MainWaveHasBandits = deckItems != null && deckItems.Any(item => UnitsManager.IsBandit(item.CreatureType));
    }

    /// <summary>
    /// The coins of a win: the first win's or a later one's.
    /// </summary>
    public QuestReward GetReward(bool firstWin)
    {
        var reward = new QuestReward();
        reward.Currencies[InGameCurrencies.Coins] = firstWin ? FirstCoins : NextCoins;
        return reward;
    }

    /// <summary>
    /// The extra car a mission may have: where it stands, the zombies in it and what opening it gives.
    /// </summary>
    public class ExtraCar
    {
        public string Name { get; set; }
        public Vector3 Position { get; set; }
        public string ExtraWave { get; set; }
        public string ExtraReward { get; set; }
    }

    public class MissionObject
    {
        public string Name { get; private set; }

        /// <summary>
        /// The "missionObjects" value: a list of object names; none when it is absent.
        /// </summary>
        public static List<MissionObject> Parse(object value)
        {
            var result = new List<MissionObject>();
            if (value != null)
            {
                foreach (object name in (List<object>)value)
                {
                    result.Add(new MissionObject { Name = name.ToString() });
                }
            }
            return result;
        }
    }
}
