/*
 * Holds the mission catalogue read from config and the player's per-mission progress, and turns
 * battle results into stars, rewards and saved state. As a CommonReader it parses each "mission_"
 * config entry into a MissionInfo through ParseJson2Mission and keeps per-mission parallax sprite
 * names. As an ISaveable it rebuilds MissionData records from server save keys and writes them
 * back. Config has to be loaded before OnLoad, because only ids present in Missions get progress
 * records. Battle code reports outcomes through AddMissionWin, AddMissionLoss or AddMissionExit,
 * which update MissionData, raise events and save; PossibleMissionReward and ActualMissionReward
 * turn a mission's reward string into chance-weighted items and then into rolled or replayed
 * drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// All state lives on the single shared instance reached through Instance.
/// </summary>
public class MissionsStorage : CommonReader, ISaveable
{
    /// <summary>
    /// MaxStars is the best result per mission; GetMaxStars multiplies a set's mission count by it.
    /// </summary>
    public const int MaxStars = 3;
    /// <summary>
    /// Bus HP percent borders for stars: at or above 100 gives 3, at or above 30 gives 2, anything
    /// lower gives 1. StarsSecondBorder also caps item chances at 100 and is the exclusive upper
    /// bound of reward rolls.
    /// </summary>
    public const int StarsFirstBorder = 30;
    public const int StarsSecondBorder = 100;

    /// <summary>
    /// Id -> [saved data]
    /// </summary>
    private SortedList<int, MissionData> missionsData;

    /// <summary>
    /// Parallax sprite names per mission id, filled by LoadItems and emptied by ClearLoadedItems;
    /// ids absent here fall back to the default sprites.
    /// </summary>
    private Dictionary<int, MissionParallax> parallaxData = new Dictionary<int, MissionParallax>();
    /// <summary>
    /// Last played mission per set number. OnLoad creates keys 1..8 with -1 until a saved value
    /// replaces it, and LastPlayedMissionId reads and writes the slot of the active set.
    /// </summary>
    private SortedList<int, int> lastPlayedMissionIds;

    /// <summary>
    /// Mission ids from the web config BossMissions parameter, built in OnSaveGameLoaded;
    /// IsBossMission reads it, so it is null until a save game has finished loading.
    /// </summary>
    private List<int> bossMissions;

    #region "Private constructor"

    /// <summary>
    /// The "mission_" prefix matches the key format LoadItem splits on the underscore.
    /// </summary>
    private MissionsStorage() : base("mission_")
    {
        LastMissionResult = MissionResult.None;
    }

    /// <summary>
    /// Created eagerly by the static initializer, so Instance never returns null; Init still has to
    /// be called to hook the save-load event.
    /// </summary>
    private static MissionsStorage instance = new MissionsStorage();

    public static MissionsStorage Instance
    {
        get { return instance; }
    }

    #endregion

    public bool NeedGiveExtraCarReward { get; set; }

    /// <summary>
    /// Reward slot indices chosen in a battle, written by
    /// ActualMissionReward.SaveItemIndicesToGiveAfterMission and persisted as a JSON array; null
    /// when none is stored.
    /// </summary>
    public List<int> ItemIndicesToGiveAfterMission { get; set; }

    /// <summary>
    /// These three ids are set by AddMissionWin, persisted by OnSave and load as 0 when no value
    /// was saved.
    /// </summary>
    public int LastFirstWonMissionId { get; private set; }

    public int LastMaxStarsMissionId { get; private set; }

    public int LastWonMissionId { get; private set; }

    /// <summary>
    /// The getter throws KeyNotFoundException if the active set number was never created in OnLoad;
    /// the setter adds a new key instead.
    /// </summary>
    public int LastPlayedMissionId
    {
        get { return lastPlayedMissionIds[SetManager.Instance.ActiveSet]; }
        set { lastPlayedMissionIds[SetManager.Instance.ActiveSet] = value; }
    }

    /// <summary>
    /// SortedList keeps ids in ascending order, which OnLoad relies on when it walks Keys by index.
    /// </summary>
    public SortedList<int, MissionInfo> Missions { get; private set; }  // id -> [config data]
    public MissionResult LastMissionResult { get; private set; }
    /// <summary>
    /// Holds the mission id after a win and 0 after a loss or exit; persisted with the other ids.
    /// </summary>
    public int MissionIdToGiveReward { get; set; }

    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers does not throw.
    /// </summary>
    public event MissionWonDelegate MissionWon = (a,b,c,d) => {};
    public event MissionAttemptAddedDelegate MissionAttemptAdded = (a) => { };
    public event TotalEarnedStarsChangedDelegate TotalEarnedStarsChanged = (a,b) => { };

    public MissionInfo FirstMission
    {
        // Returns null when the config has no mission with id 1.
        get { return GetMission(1); }
    }

    public IEnumerable<MissionData> AllMissionsData
    {
        get { return missionsData.Values; }
    }

    /// <summary>
    /// Reads an optional key: a missing key yields default(T), which is 0 for the int fields parsed
    /// below, while a present value goes through converterFunc. An InvalidCastException is logged
    /// with the key and rethrown; other converter exceptions such as FormatException pass through
    /// without the log. Both end in the catch of ParseJson2Mission.
    /// </summary>
    private static T ParseConfigValue<T>(IDictionary<string, object> dictionary, string key, Func<object, T> converterFunc)
    {
        try
        {
            object valueObject;
            if (dictionary.TryGetValue(key, out valueObject))
            {
                return converterFunc(valueObject);
            }
        }
        catch (InvalidCastException)
        {
            Debug.LogErrorFormat("MissionsStorage.TryParseConfigValue InvalidCastException for key {0}", key);
            throw;
        }

        return default(T);
    }

    // It is a first place in mission data parsing (usually json)
    // Check dict - maybe field we are going to parse already exist.
    public static bool ParseJson2Mission(MissionInfo info, Dictionary<string, object> dict)
    {
        // Every exception in this block is caught at the end, logged and turned into false, so one
        // bad value rejects the whole mission; fields assigned before the failure stay set on
        // info.
        try
        {
            // Keys read through the indexer are required and throw KeyNotFoundException when
            // absent; keys read with TryGetValue or ParseConfigValue are optional.
            info.IsAdditional = Convert.ToBoolean(dict["isAdditional"]);
            info.BackgroundName = dict["backgroundName"].ToString();
            info.ForegroundName = dict["foregroundName"].ToString();
            info.WithBarricade = Convert.ToBoolean(dict["withBarricade"].ToString());
            info.HP = (uint)Convert.ToInt32(dict["zombieBaseHp"]);
            info.IsEvent = Convert.ToBoolean(dict["isEvent"]);
            // Direct cast, so a non-string value throws InvalidCastException and fails the
            // mission.
            info.InBattleReward = (string) dict["inBattleReward"];
            info.MissionComplexity = ParseConfigValue(dict, "missionComplexity", Convert.ToInt32);
            info.UnlockStars = ParseConfigValue(dict, "unlock_stars", Convert.ToInt32);

            // "water" holds two integers, interval then amount: "5 2" sets WaterDropInterval 5 and
            // WaterPerDrop 2. Any other count keeps the defaults below (interval int.MaxValue, one
            // per drop) and only logs an error, so parsing continues.
            string waterStr = (string) dict["water"];
            string[] waterParsed = waterStr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            info.WaterDropInterval = int.MaxValue;
            info.WaterPerDrop = 1;
            if (waterParsed.Length == 2)
            {
                info.WaterDropInterval = int.Parse(waterParsed[0]);
                info.WaterPerDrop = int.Parse(waterParsed[1]);
            }
            else
            {
                Debug.LogError("parsing water drop failed");
            }

            // "coins" is the first-win amount followed by the repeat amount: "100 20" sets
            // FirstCoins 100 and NextCoins 20. A single number sets only FirstCoins, and an empty
            // string leaves both as they were on info. The xp block below follows the same
            // pattern.
            string coins = (string) dict["coins"];
            if (!string.IsNullOrEmpty(coins))
            {
                string[] arr = coins.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                info.FirstCoins = Convert.ToInt32(arr[0]);
                if (arr.Length > 1)
                    info.NextCoins = Convert.ToInt32(arr[1]);
            }

            // Read through ToString rather than a string cast, so a numeric JSON value is accepted
            // too.
            string xp = dict["xp"].ToString();
            if (!string.IsNullOrEmpty(xp))
            {
                string[] arr = xp.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                info.FirstXP = Convert.ToInt32(arr[0]);
                if (arr.Length > 1)
                    info.NextXP = Convert.ToInt32(arr[1]);
            }

            // A missing rewardItems key becomes an empty string, which PossibleMissionReward later
            // splits into no items.
            object rewardItemsValue;
            if (!dict.TryGetValue("rewardItems", out rewardItemsValue))
                rewardItemsValue = string.Empty;

            info.RewardItems = (string) rewardItemsValue;

            object startWaveValue;
            info.ZombieStartWave = dict.TryGetValue("startWave", out startWaveValue) ? startWaveValue.ToString() : string.Empty;

            object spawnUnderTheRoadValue;
            info.SpawnUnderTheRoad = dict.TryGetValue("spawnUnderTheRoad", out spawnUnderTheRoadValue) ? spawnUnderTheRoadValue.ToString() : string.Empty;

            object mainWaveValue;
            info.ZombieMainWave = dict.TryGetValue("mainWave", out mainWaveValue) ? mainWaveValue.ToString() : string.Empty;
            info.UpdateMainWaveHasBandits();
            // Unboxing through (long) succeeds only when the stored value is a boxed long; any
            // other boxed type throws InvalidCastException and fails the mission. The same applies
            // to noiseLevel below.
            info.MissionTimeSeconds = (int)(long)dict["missionTime"];

            object finalWaveValue;
            info.ZombieFinalWave = dict.TryGetValue("finalWave", out finalWaveValue) ? finalWaveValue.ToString() : string.Empty;
            info.SetId = Convert.ToInt32(dict["set"]);
            info.ZombieSpawnDensity = dict["zombieSpawnDensity"].ToString();
            info.NoiseLevel = (int)(long)dict["noiseLevel"];
            info.NoiseDeck = dict["noiseWave"].ToString();

            // Only the raw strings are read here; they are split into the extra car fields further
            // down, after the sand and colour fields.
            object extraWaveValue, extraRewardValue;
            string extraWaveStr = dict.TryGetValue("extraWave", out extraWaveValue) ? extraWaveValue.ToString() : string.Empty;
            string extraRewardStr = dict.TryGetValue("extraReward", out extraRewardValue) ? extraRewardValue.ToString() : string.Empty;

            // min max cooldown for sand effect
            if (dict.ContainsKey("sandEffectCooldown"))
            {
                // "3 7" gives min 3 and max 7, a single "5" gives both 5, and an absent key or no
                // numbers gives both 0.
                var sandEffectCooldownArr = dict["sandEffectCooldown"].ToString().Split(new[] {" "},
                    StringSplitOptions.RemoveEmptyEntries);
                if (sandEffectCooldownArr.Length > 1)
                {
                    info.SandEffecMinCooldown = Convert.ToInt32(sandEffectCooldownArr[0]);
                    info.SandEffecMaxCooldown = Convert.ToInt32(sandEffectCooldownArr[1]);
                }
                else if (sandEffectCooldownArr.Length > 0)
                    info.SandEffecMinCooldown = info.SandEffecMaxCooldown = Convert.ToInt32(sandEffectCooldownArr[0]);
                else
                    info.SandEffecMinCooldown = info.SandEffecMaxCooldown = 0;
            }
            else
                info.SandEffecMinCooldown = info.SandEffecMaxCooldown = 0;

            // Cleared first so that parsing into the same MissionInfo again does not append to old
            // variants.
            info.SandWavesVariants.Clear();
            if (dict.ContainsKey("sandWavesVariantList"))
            {
                var variantsStr = dict["sandWavesVariantList"].ToString().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var variantStr in variantsStr)
                {
                    info.SandWavesVariants.Add(Convert.ToInt32(variantStr));
                }
            }

            // Reset to null so that a mission without a non-empty colour string has no overlay.
            info.CameraOverlayColor = null;
            object cameraOverlayColorValue = null;
            if (dict.TryGetValue("cameraOverlayColor", out cameraOverlayColorValue) && cameraOverlayColorValue!=null)
            {
                string cameraOverlayColorStr = cameraOverlayColorValue.ToString();
                if (!string.IsNullOrEmpty(cameraOverlayColorStr))
                {
                    info.CameraOverlayColor = Colors.Parse(cameraOverlayColorStr);
                }
            }

            // extra car
            var extraArr = extraWaveStr.Split(new[] { ");" }, StringSplitOptions.RemoveEmptyEntries);
            // Entries are separated by ");" and only the first well-formed one is used. For
            // example, "truck(10 20;a b;c);" splits on the parentheses into "truck" and "10 20;a
            // b;c", then on ';' into a position and two deck parts. That gives Position (10, 0,
            // 20), ExtraWave "a b c " and Name "truck". extraNum rises only on success, so
            // malformed entries are skipped and the next one is tried.
            int extraNum = 0;
            foreach (var extra in extraArr)
            {
                if (extraNum > 0)
                {
                    Debug.LogWarning("Only 1 ExtraCar is allowed on level. Other cars will be skipped");
                    break;
                }

                var nameWaveArr = extra.Split(new[] { '(', ')'}, StringSplitOptions.RemoveEmptyEntries);
                // Exactly a name and a body are required; any other count skips the entry without
                // counting it, so a later entry can still be used.
                if (nameWaveArr.Length != 2)
                {
                    Debug.LogWarning("Extra Car description parsing failed: expected 2 elems, found " + nameWaveArr.Length);
                    continue;
                }

                // position and deck
                Vector3 pos = Vector3.zero;
                string waveDescription = String.Empty;
                string[] extraCarDecsription = nameWaveArr[1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (extraCarDecsription.Length < 1)
                {
                    Debug.LogWarning("Extra car description not found.");
                    continue;
                }

                // A position that is not two numbers also skips the entry.
                bool isOk = ParseExtraCarPosition(extraCarDecsription[0], out pos);
                if (!isOk)
                    continue;

                // The remaining ';' parts are joined with a trailing space after each, so "a b"
                // and "c" become "a b c ".
                for (int i = 1; i < extraCarDecsription.Length; i++)
                    waveDescription += extraCarDecsription[i] + " ";

                info.ExtraCarInfo.ExtraWave = waveDescription;
                info.ExtraCarInfo.Position = pos;
                info.ExtraCarInfo.Name = nameWaveArr[0].Trim();
                extraNum++;
            }

            // extra car reward
            extraArr = extraRewardStr.Split(new[] { ");" }, StringSplitOptions.RemoveEmptyEntries);
            // Rewards use the same ");" and parenthesis splitting: "truck(reward text);" gives the
            // name "truck" and ExtraReward "reward text". Only the first well-formed entry is
            // used.
            extraNum = 0;
            foreach (var extra in extraArr)
            {
                if (extraNum > 0)
                {
                    Debug.LogWarning("Only 1 ExtraCar is allowed on level. Other cars will be skipped");
                    break;
                }

                var nameWaveArr = extra.Split(new[] { '(', ')'}, StringSplitOptions.RemoveEmptyEntries);
                if (nameWaveArr.Length != 2)
                {
                    Debug.LogWarning("Extra Car description parsing failed: expected 2 elems, found " + nameWaveArr.Length);
                    continue;
                }

                string extraName = nameWaveArr[0].Trim();
                string extraReward = nameWaveArr[1];

                // Names are compared ignoring case.
                if (String.Compare(extraName, info.ExtraCarInfo.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    info.ExtraCarInfo.ExtraReward = extraReward;
                else
                {
                    // name of extra car from extra reward and extra wave must match
                    info.ExtraCarInfo.Name = extraName;
                    // The reward entry's name replaces any name taken from extraWave, so
                    // ExtraCarInfo ends up carrying this name.
                    info.ExtraCarInfo.ExtraReward = extraReward;
                }

                extraNum++;
            }

            // parsing mission objects
            object missionObjectsValue = null;
            // A missing key leaves the value null, and that null is passed on to
            // MissionObject.Parse unchanged.
            dict.TryGetValue("missionObjects", out missionObjectsValue);
            info.MissionObjects = MissionInfo.MissionObject.Parse(missionObjectsValue);
        }
        catch (Exception ex)
        {
            Debug.LogError("parseJson2Mission exception: " + ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads "x z" as two integers into the Vector3 x and z, leaving y at 0: "10 20" gives (10, 0,
    /// 20). Any other count logs a warning and returns false with pos at zero. Non-integer text
    /// throws from Convert and ends in the caller's catch.
    /// </summary>
    private static bool ParseExtraCarPosition(string positionDescription, out Vector3 pos)
    {
        Vector3 position = Vector3.zero;
        var coordinates = positionDescription.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
        if (coordinates.Length != 2)
        {
            Debug.LogWarning("Extra car position parsing failed: expected 2 coordinates, found " + coordinates.Length);
            pos = Vector3.zero;
            return false;
        }

        position.x = Convert.ToInt32(coordinates[0]);
        position.z = Convert.ToInt32(coordinates[1]);

        pos = position;
        return true;
    }

    /// <summary>
    /// Must run before the save game loads, since bossMissions is built only by the handler
    /// registered here.
    /// </summary>
    public void Init()
    {
        SaveGameService.Instance.LoadedMultiple += OnSaveGameLoaded;
    }

    private void OnSaveGameLoaded()
    {
        string bossMissionsStr = WebConfigParams.Instance.BossMissions;
        // Split on spaces, with each part parsed as an int; a non-numeric part throws
        // FormatException out of the handler.
        bossMissions = bossMissionsStr.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)
            .ToList();
    }

    /// <summary>
    /// Falls back to the default sprite when the mission has no parallax entry or its entry lacks
    /// this layer.
    /// </summary>
    public string GetMissionParallax(int id, ParallaxLayer layer)
    {
        MissionParallax result;
        if (parallaxData.TryGetValue(id, out result))
        {
            if (result.SpriteNames.ContainsKey(layer))
            {
                return result.SpriteNames[layer];
            }
        }

        return GetDefaultParallax(layer);
    }

    /// <summary>
    /// Layer None, or any value outside the four listed, throws.
    /// </summary>
    public static string GetDefaultParallax(ParallaxLayer layer)
    {
        switch (layer)
        {
            case ParallaxLayer.Sky:
                return "part0";
            case ParallaxLayer.FarForest:
                return "part1";
            case ParallaxLayer.Forest:
                return "part2";
            case ParallaxLayer.Road:
                return "road";
            default:
                throw new Exception("Unexpected layer for get default mission parallax: " + layer);
        }
    }

    #region "CommonReader overrides"

    /// <summary>
    /// Missions gets a fresh list and parallax data is emptied, so later LoadItem calls start from
    /// an empty catalogue.
    /// </summary>
    public override void ClearLoadedItems()
    {
        Missions = new SortedList<int, MissionInfo>();
        parallaxData.Clear();
    }

    /// <summary>
    /// Reads the space-separated ids under "MissionsParallax_List", then looks up keys built from
    /// the prefix and the enum name, such as "MissionsParallax_5_Sky". Layers without a key are
    /// left out and fall back to the defaults. The method always returns false.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        string[] idsStr = dict["MissionsParallax_List"].ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string idStr in idsStr)
        {
            string prefix = "MissionsParallax_" + idStr + "_";
            MissionParallax missionParallax = new MissionParallax();
            foreach (ParallaxLayer layer in Enum.GetValues(typeof(ParallaxLayer)))
            {
                object parallaxName;
                if (dict.TryGetValue(prefix + layer, out parallaxName))
                {
                    missionParallax.SpriteNames[layer] = parallaxName.ToString();
                }
            }

            int id = Convert.ToInt32(idStr);
            // A repeated id in the list throws rather than overwriting the earlier entry.
            if (parallaxData.ContainsKey(id))
            {
                throw new Exception("Config invalid. Duplicated ID in MissionsParallax. ID: " + id);
            }

            parallaxData[id] = missionParallax;
        }

        return false;
    }

    /// <summary>
    /// The id is the text after the first underscore: "mission_12" gives 12. Missions.Add throws on
    /// a repeated id, while a parse failure returns false without adding anything.
    /// </summary>
    public override bool LoadItem(string unparsedKey, object value)
    {
        var missionInfo = new MissionInfo();
        missionInfo.Id = Convert.ToInt32(unparsedKey.Split('_')[1]);

        // value must be a Dictionary<string, object>; any other type throws InvalidCastException
        // here, outside the parser's catch.
        bool isOk = ParseJson2Mission(missionInfo, (Dictionary<string, object>)value);
        if (isOk)
        {
            Missions.Add(missionInfo.Id, missionInfo);
        }
        return isOk;
    }

    #endregion

    #region "ISaveable implementation"

    /// <summary>
    /// Must run before OnLoad, which adds keys 1..8 to lastPlayedMissionIds with Add; a list still
    /// holding those keys would throw.
    /// </summary>
    void ISaveable.CleanupBeforeOnLoad()
    {
        lastPlayedMissionIds = new SortedList<int, int>();
        missionsData = new SortedList<int, MissionData>();
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        string idLst;

        // Mission 1 gets a zero record before anything else, so it exists even with an empty save;
        // saved data for id 1 overwrites it below.
        missionsData[1] = new MissionData(1, 0, 0, 0, new List<string>(), new List<int>());

        LastFirstWonMissionId = loaderServer.LoadItem("Missions.LastFirstWonMissionId", 0);
        LastMaxStarsMissionId = loaderServer.LoadItem("Missions.LastMaxStarsMissionId", 0);
        LastWonMissionId = loaderServer.LoadItem("Missions.LastWonMissionId", 0);
        MissionIdToGiveReward = loaderServer.LoadItem("Missions.MissionIdToGiveReward", 0);
        NeedGiveExtraCarReward = loaderServer.LoadItem("Missions.NeedGiveExtraCarReward", false);
        // Null when the key is missing, and it stays null rather than becoming an empty list.
        JArray loadedIndicesToGiveAfterMission = loaderServer.LoadItem("Missions.ItemIndicesToGiveAfterMission", (JArray)null);
        ItemIndicesToGiveAfterMission = loadedIndicesToGiveAfterMission != null ? loadedIndicesToGiveAfterMission.ToObject<List<int>>() : null;

        string lastPlayedMissionIdStr = loaderServer.LoadItem("Missions.LastPlayedMissionIds", string.Empty);
        for (int i = 1; i <= 8; i++)
        {
            lastPlayedMissionIds.Add(i, -1);
        }

        // Values map by position to set numbers. For example, a saved "4 -1 7" sets sets 1, 2 and
        // 3 to 4, -1 and 7, while sets 4..8 keep -1. A ninth value would add key 9 through the
        // indexer.
        string[] lastPlayedMissionIdsStr = lastPlayedMissionIdStr.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lastPlayedMissionIdsStr.Length; i++)
        {
            lastPlayedMissionIds[i + 1] = Convert.ToInt32(lastPlayedMissionIdsStr[i]);
        }

        // Comma-separated ids of every mission that had a record when last saved; ids no longer in
        // the config are skipped below.
        loaderServer.LoadItem("Missions.IsUnlocked_lst", out idLst, string.Empty);

        IEnumerable<int> ids = idLst.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt32(s));
        foreach (int id in ids)
        {
            if (Missions.ContainsKey(id))
            {
                // Keys absent from the save load as 0 or empty, which matches OnSave writing only
                // non-zero values.
                int stars = loaderServer.LoadItem("Missions.Stars." + id, 0);
                int wins = loaderServer.LoadItem("Missions.Wins." + id + "_acc", 0);
                int attempts = loaderServer.LoadItem("Missions.Attempts." + id + "_acc", 0);

                string carsStr = loaderServer.LoadItem("Missions.OpenedCars." + id + "_lst", string.Empty);
                List<int> givenRewardItems = loaderServer.LoadItem("Missions.GivenRewardItems." + id, new JArray()).ToObject<List<int>>();
                MissionData i = new MissionData(id, stars, wins, attempts, carsStr.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList(), givenRewardItems);
                missionsData[id] = i;
                // A won mission's tile was tapped open, as AddMissionWin records it.
                if (wins > 0)
                {
                    TilesStorage.Instance.CellCollection.AddTappedTileByMissionId(id);
                }
            }
        }

        // Every configured mission without a saved record gets a zero record, so missionsData ends
        // with one entry per configured mission.
        for (int j = 0; j < Missions.Count; j++)
        {
            int id = Missions.Keys[j];
            if (!missionsData.ContainsKey(id))
            {
                MissionData i = new MissionData(id, 0, 0, 0, new List<string>(), new List<int>());
                missionsData[id] = i;
            }
        }

        // The counts can differ only through the forced id 1 record when the config lacks mission
        // 1, because every other id added above is a key of Missions; that case aborts the load.
        if (Missions.Count != missionsData.Count)
        {
            throw new UnityException(string.Format("Missions.Count != missionsData.Count, {0} != {1}", Missions.Count, missionsData.Count));
        }
    }

    /// <summary>
    /// Zero counters and empty lists are not written, and OnLoad's defaults restore them as 0 or
    /// empty.
    /// </summary>
    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("Missions.LastFirstWonMissionId", LastFirstWonMissionId);
        saverServer.SaveItem("Missions.LastMaxStarsMissionId", LastMaxStarsMissionId);
        saverServer.SaveItem("Missions.LastWonMissionId", LastWonMissionId);

        saverServer.SaveItem("Missions.MissionIdToGiveReward", MissionIdToGiveReward);
        saverServer.SaveItem("Missions.NeedGiveExtraCarReward", NeedGiveExtraCarReward);
        saverServer.SaveItem("Missions.ItemIndicesToGiveAfterMission",
            ItemIndicesToGiveAfterMission != null ? JArray.FromObject(ItemIndicesToGiveAfterMission) : null);

        // Values are written in ascending set order without their keys, and OnLoad maps them back
        // by position to sets 1, 2, 3 and so on.
        saverServer.SaveItem("Missions.LastPlayedMissionIds",
            string.Join(" ",
                lastPlayedMissionIds.Select(x => x.Value.ToString()).ToArray()));

        // Write valid Ids for all sets
        string validIdLst = string.Join(",", missionsData.Values.Select<MissionData, string>(i => i.Id.ToString()).ToArray());
        saverServer.SaveItem("Missions.IsUnlocked_lst", validIdLst);

        foreach (KeyValuePair<int, MissionData> i in missionsData)
        {
            var id = i.Key;
            var data = i.Value;

            if (data.Stars != 0)
                saverServer.SaveItem("Missions.Stars." + id, data.Stars);
            if (data.Wins != 0)
                saverServer.SaveItem("Missions.Wins." + id + "_acc", data.Wins);
            if (data.Attempts != 0)
                saverServer.SaveItem("Missions.Attempts." + id + "_acc", data.Attempts);

            if (data.OpenedCars.Count != 0)
                saverServer.SaveItem("Missions.OpenedCars." + id + "_lst", string.Join(",", data.OpenedCars.ToArray()));

            if (data.GivenRewardItems.Count != 0)
                saverServer.SaveItem("Missions.GivenRewardItems." + id, JArray.FromObject(data.GivenRewardItems));
        }
    }

    #endregion

    /// <summary>
    /// With borders 100 and 30, 100 percent gives 3, 50 gives 2 and 29 gives 1. No input produces
    /// zero stars.
    /// </summary>
    private int GetStars(int percent, int secondBorder, int firstBorder)
    {
        if (percent >= secondBorder)
        {
            return 3;
        }

        if (percent >= firstBorder)
        {
            return 2;
        }

        return 1;
    }

    public int GetStarCountForBusHP(HealthPoints busHp, MissionInfo missionInfo)
    {
        // The cast truncates, so 29.9 percent becomes 29 and stays below the 30 border.
        var busHpInPercents = (int)busHp.CurrentInPercent;
        // When the start wave holds a unit that always damages the bus, both borders are 1: any HP
        // of 1 percent or more gives 3 stars, and anything below gives 1.
        if (IsMissionWithGuaranteedBusDamage(missionInfo))
        {
            return GetStars(busHpInPercents, 1, 1);
        }

        return GetStars(busHpInPercents, StarsSecondBorder, StarsFirstBorder);
    }

    /// <summary>
    /// True when the id is in the web-config boss list or any start-wave unit is a boss type. It
    /// needs bossMissions to have been built by OnSaveGameLoaded.
    /// </summary>
    public bool IsBossMission(MissionInfo missionInfo)
    {
        List<DeckItem> deckItems = Spawner.ParseDeckFromString(missionInfo.ZombieStartWave);
        if (bossMissions.Contains(missionInfo.Id))
            return true;
        return deckItems.Any(item => UnitsManager.IsBoss(item.CreatureType));
    }

    /// <summary>
    /// Only the start wave is checked, and a null deck counts as having no such unit.
    /// </summary>
    public bool IsMissionWithGuaranteedBusDamage(MissionInfo missionInfo)
    {
        List<DeckItem> deckItems = Spawner.ParseDeckFromString(missionInfo.ZombieStartWave);

        return deckItems != null && deckItems.Any(item => UnitsManager.IsUnitMakeGuaranteedBusDamage(item.CreatureType));
    }

    /// <summary>
    /// Order matters: the first-win check and the star and total snapshots must be taken before
    /// AddWin raises Wins and Stars. For example, a mission with a 1-star record won with 3 stars
    /// at a total of 10 raises TotalEarnedStarsChanged(10, 12) and then MissionWon(id, 3, 1, 3).
    /// </summary>
    public void AddMissionWin(int missionId, int stars, int busHP)
    {
        LastMissionResult = MissionResult.Win;
        MissionIdToGiveReward = missionId;

        // The indexer throws KeyNotFoundException when missionId has no record.
        if (missionsData[missionId].Wins == 0)
            LastFirstWonMissionId = missionId;

        if (stars == MaxStars)
            LastMaxStarsMissionId = missionId;

        LastWonMissionId = missionId;

        int starsBeforeUpdate = missionsData[missionId].Stars;
        int totalEarnedStarsBeforeUpdate = GetTotalEarnedStars();
        missionsData[missionId].AddWin(stars);
        // MissionAttemptAdded fires on wins as well, because AddWin also counts an attempt.
        MissionAttemptAdded(missionId);
        int starsAfterUpdate = missionsData[missionId].Stars; 

        TilesStorage.Instance.CellCollection.AddTappedTileByMissionId(missionId);

        Analytics.Instance.EndEventLevelAchieved(LastMissionResult, busHP);

        TutorialStorage.Instance.UpdateTutorial("tutorialStartMissin", missionId);

        // A win at or below the best record leaves the total unchanged and raises no total event.
        // The new total is the old one plus the delta rather than a recount.
        if (starsAfterUpdate > starsBeforeUpdate) // If win mission with not-last max star - TotalEarnedStars changed too
        {
            int deltaStars = starsAfterUpdate - starsBeforeUpdate;
            int newTotalEarnedStars = totalEarnedStarsBeforeUpdate + deltaStars;
            TotalEarnedStarsChanged(totalEarnedStarsBeforeUpdate, newTotalEarnedStars);
        }

        MissionWon(missionId, stars, starsBeforeUpdate, starsAfterUpdate);

        if (stars >= MaxStars)
            AchievementService.Instance.Post(Achievement.Win3Stars, 1);

        // The save happens after all handlers above have run, so state they change goes into the
        // same save.
        SaveGameService.Instance.SaveUserData("Mission Won");
    }

    public void AddMissionLoss(int missionId, int busHP)
    {
        AddMissionLossOrExit(missionId, false, busHP);
    }

    public void AddMissionExit(int missionId, int busHP)
    {
        AddMissionLossOrExit(missionId, true, busHP);
    }

    /// <summary>
    /// Counts an attempt without a win, so Stars and Wins keep their values. MissionIdToGiveReward
    /// is set to 0, where a win would set it to the mission id.
    /// </summary>
    private void AddMissionLossOrExit(int missionId, bool isExit, int busHP)
    {
        LastMissionResult = isExit ? MissionResult.Exit : MissionResult.Loss;
        MissionIdToGiveReward = 0;

        missionsData[missionId].AddAttempt();
        MissionAttemptAdded(missionId);

        // The analytics value is the left team's base health percent at this moment.
        Analytics.Instance.EndEventLevelAchieved(LastMissionResult, (int)GameController.Instance.LeftTeam.Base.HealthPoints.CurrentInPercent);

        SaveGameService.Instance.SaveUserData("Mission Loss or Exit");
    }

    /// <summary>
    /// Throws InvalidOperationException for an id with no record, whereas IsMissionCompleted
    /// returns false for one.
    /// </summary>
    public int GetStarCount(int missionIndex)
    {
        MissionData data;
        if (!missionsData.TryGetValue(missionIndex, out data))
        {
            throw new InvalidOperationException("Mission not found: " + missionIndex);
        }
        return data.Stars;
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an id with no record.
    /// </summary>
    public bool IsExtraCarOpened(int missionIndex, string extraCar)
    {
        return missionsData[missionIndex].OpenedCars.Contains(extraCar);
    }

    /// <summary>
    /// SetOpenedCar ignores null or empty names and names already listed.
    /// </summary>
    public void SetExtraCarOpen(int missionIndex, string extraCar)
    {
        missionsData[missionIndex].SetOpenedCar(extraCar);
    }

    public bool IsMissionCompleted(int missionId)
    {
        MissionData data;
        if (missionsData.TryGetValue(missionId, out data))
            return data.Wins > 0;
        else
            return false;
    }

    /// <summary>
    /// Returns null for an unknown id rather than throwing.
    /// </summary>
    public MissionInfo GetMission(int id)
    {
        MissionInfo missionInfo;
        Missions.TryGetValue(id, out missionInfo);
        return missionInfo;
    }

    /// <summary>
    /// With requireExist false, a missing record returns null instead of throwing.
    /// </summary>
    public MissionData GetMissionData(int missionId, bool requireExist = true)
    {
        if (!missionsData.ContainsKey(missionId))
        {
            if (!requireExist)
            {
                return null;
            }

            throw new Exception("Mission Data not found! Mission Id: " + missionId);
        }
        return missionsData[missionId];
    }

    public int GetMissionsWonCount()
    {
        return missionsData.Count(p => p.Value.Wins >= 1);
    }

    /// <summary>
    /// For example, missionCount 3 skips the first two won records, so the result is true only when
    /// at least three exist. Zero or a negative count throws ArgumentException.
    /// </summary>
    public bool WonAtLeastNMissions(int missionCount)
    {
        if (missionCount <= 0)
            throw new ArgumentException("missionCount");

        return missionsData.Where(p => p.Value.Wins >= 1).Skip(missionCount - 1).Any();
    }

    /// <summary>
    /// Locked only while UnlockStars exceeds the current total: UnlockStars 12 is locked at 11
    /// total and open at 12.
    /// </summary>
    public bool IsMissionLockedByStars(MissionInfo missionInfo)
    {
        return missionInfo.UnlockStars > GetTotalEarnedStars();
    }

    /// <summary>
    /// Sums best stars only for missions whose configured set is at or below VisibleSetCount, so
    /// missions in hidden sets add nothing.
    /// </summary>
    public int GetTotalEarnedStars()
    {
        int totalEarnedStars = missionsData.Where(d => GetMission(d.Key).SetId <= SetManager.VisibleSetCount).Sum(p => p.Value.Stars);

        if (!Game.IsProduction)
        {
            // Cheating
            totalEarnedStars += Settings.Instance.LocalSave.CheatStarsDelta;
        }

        return totalEarnedStars;
    }

    /// <summary>
    /// Cheating: adding not earned stars (positive or negative) only for GUI purposes
    /// Does not affect any logic, is not sent to server... only for GUI
    /// </summary>
    public void AddCheatStars(int starsToAdd)
    {
        // The total is read before and after changing the delta so listeners receive both values.
        var oldTotalEarnedStars = GetTotalEarnedStars();
        Settings.Instance.LocalSave.CheatStarsDelta += starsToAdd;
        var newTotalEarnedStars = GetTotalEarnedStars();
        TotalEarnedStarsChanged(oldTotalEarnedStars, newTotalEarnedStars);
    }

    /// <summary>
    /// [0..3*MissionCount] Earned stars in given missions set
    /// </summary>
    public int GetEarnedStars(int set)
    {
        // Throws through GetStarCount if a listed mission has no record.
        int result = 0;
        foreach (int id in TilesStorage.Instance.GetMissions(set))
        {
            result += GetStarCount(id);
        }
        return result;
    }

    /// <summary>
    /// [MissionCount*3] Max stars one may earn in the set
    /// </summary>
    public int GetMaxStars(int set)
    {
        // For example, 12 missions in a set give 36.
        return TilesStorage.Instance.GetMissions(set).Count()*MaxStars;
    }

    /// <summary>
    /// Searches for the first clickable mission which has reward satisfying given filter
    /// </summary>
    [CanBeNull]
    public MissionInfo FindMissionForItemSearch(Predicate<CollectableItem> isItemFromBattleNeeded)
    {
        // Walks ids in the order FindClickableMissionIds returns them and stops at the first
        // mission whose reward list holds a non-null item passing the predicate. Already-given
        // slots and unknown ids are null and never match, and the result is null when nothing
        // matches.
        IEnumerable<int> missionIds = TilesStorage.Instance.FindClickableMissionIds();

        foreach (int missionId in missionIds)
        {
            MissionInfo mission = GetMission(missionId);
            PossibleMissionReward possibleReward = CalcPossibleMissionReward(mission);

            bool gotProperReward = possibleReward.Items.Any(r => r != null && isItemFromBattleNeeded(r.Item));
            if (gotProperReward)
                return mission;
        }

        return null;
    }

    /// <summary>
    /// Among won missions in visible sets, keeps the one paying the largest amount of the currency.
    /// Ties keep the lower id, since missionsData iterates in ascending order. An amount of 0 is
    /// never picked, so the result is null when no won mission pays that currency.
    /// </summary>
    public MissionInfo FindCompletedMissionForLootCurrency(InGameCurrencies currency)
    {
        MissionInfo result = null;
        int resultAmount = 0;
        foreach (var data in missionsData.Values.Where(i => i.Wins >= 1))
        {
            MissionInfo mission = GetMission(data.Id);
            if (mission.SetId > SetManager.VisibleSetCount)
            {
                continue;
            }

            int amount = mission.GetReward(false).Currencies[currency];
            if (amount > resultAmount)
            {
                resultAmount = amount;
                result = mission;
            }
        }
        return result;
    }

    /// <summary>
    /// Already-given items are passed as exclusions and wins raise the chances, so the same mission
    /// yields different possible rewards as progress grows. GetMissionData throws for a mission
    /// without a record.
    /// </summary>
    public PossibleMissionReward CalcPossibleMissionReward(MissionInfo mission)
    {
        MissionData missionData = GetMissionData(mission.Id);
        PossibleMissionReward result = new PossibleMissionReward(mission.RewardItems, missionData.Wins, missionData.GivenRewardItems);
        return result;
    }

    /// <summary>
    /// No indices are passed, so every call rolls fresh drops.
    /// </summary>
    public ActualMissionReward CalcActualMissionReward(MissionInfo mission)
    {
        PossibleMissionReward possibleReward = CalcPossibleMissionReward(mission);
        ActualMissionReward reward = new ActualMissionReward(possibleReward);
        return reward;
    }

    #region "PossibleMissionReward"

    /// <summary>
    /// Items keeps one slot per entry of the reward string, in order, so an index names the same
    /// item here, in ActualMissionReward and in GivenRewardItems.
    /// </summary>
    public class PossibleMissionReward
    {
        /// <summary>
        /// Entries look like "itemA 40;itemB 10": an item id followed by a base chance percent.
        /// Excluded indices and unknown ids become null slots so that later indices do not shift.
        /// An entry without a chance throws ArgumentOutOfRangeException from the list index.
        /// </summary>
        public PossibleMissionReward(string items, int wins = 0, List<int> excludeIndices = null)
        {
            Items = new List<PossibleRewardItem>();
            Currencies = new List<PossibleRewardCurrency>();

            var itemDescriptions = items.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            for (int i = 0; i < itemDescriptions.Count; i++)
            {
                if (excludeIndices != null && excludeIndices.Contains(i))
                {
                    Items.Add(null);
                    continue;
                }

                var itemDescription = itemDescriptions[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                string type = itemDescription[0];
                int configChance = Convert.ToInt32(itemDescription[1]);

                int realChance = IncreaseChanceByWins(configChance, wins, 10);

                if (ItemStorage.Instance.IsValidItemId(type))
                {
                    var item = ItemStorage.Instance.GetAbstractItem(type);
                    var result = new PossibleRewardItem(item, realChance, configChance);
                    Items.Add(result);
                }
                else
                {
                    // An unknown item id keeps its place too.
                    Items.Add(null);
                }
            }
        }

        public List<PossibleRewardItem> Items { get; private set; }
        public List<PossibleRewardCurrency> Currencies { get; private set; }

        /// <summary>
        /// The base is clamped into 0..100, then each win adds increaseByOneWin points, capped at
        /// 100. With a step of 10, a base of 35 and 4 wins give 35 + 40 = 75. With 9 wins, maxWins
        /// is ceil(65 / 10) = 7, so 35 + 70 = 105, which is capped to 100.
        /// </summary>
        private int IncreaseChanceByWins(int configChance, int wins, int increaseByOneWin)
        {
            configChance = Mathf.Clamp(configChance, 0, StarsSecondBorder);
            int maxWins = Mathf.CeilToInt((100f - configChance)/increaseByOneWin);
            int realWins = Mathf.Min(wins, maxWins);
            int result = configChance + increaseByOneWin*realWins;
            if (result > StarsSecondBorder)
            {
                result = StarsSecondBorder;
            }
            return result;
        }

        /// <summary>
        /// RealChance is the win-adjusted chance that the roll uses; ConfigChance keeps the raw
        /// value from the reward string.
        /// </summary>
        public class PossibleRewardItem
        {
            public PossibleRewardItem(CollectableItem item, int realChance, int configChance)
            {
                Item = item;
                RealChance = realChance;
                ConfigChance = configChance;
            }
            public CollectableItem Item { get; private set; }
            public int RealChance { get; private set; }
            public int ConfigChance { get; private set; }
        }

        public class PossibleRewardCurrency
        {
            public PossibleRewardCurrency(InGameCurrencies currency, int amount, int chance)
            {
                Currency = currency;
                Amount = amount;
                Chance = chance;
            }
            public InGameCurrencies Currency { get; private set; }
            public int Amount { get; private set; }
            public int Chance { get; private set; }
        }
    }

    #endregion

    #region MissionData

    /// <summary>
    /// Progress of one mission, keyed by Id in missionsData.
    /// </summary>
    public class MissionData
    {
        public MissionData(int id, int stars, int wins, int attempts, List<string> openedCars, List<int> givenRewardItems)
        {
            Id = id;
            Stars = stars;
            Wins = wins;
            Attempts = attempts;
            OpenedCars = openedCars;
            GivenRewardItems = givenRewardItems;
        }

        public int Id { get; private set; }
        public int Stars { get; private set; }
        public int Wins { get; private set; }
        public int Attempts { get; private set; }
        public List<string> OpenedCars { get; private set; }
        public List<int> GivenRewardItems { get; private set; }

        /// <summary>
        /// Counts the win as an attempt too; a lower star result keeps the old record, so Stars
        /// never decreases.
        /// </summary>
        public void AddWin(int stars)
        {
            ++Attempts;
            ++Wins;

            if (stars > Stars)
                Stars = stars;
        }

        public void AddAttempt()
        {
            ++Attempts;
        }

        /// <summary>
        /// Null, empty or already listed names are ignored, so the list holds no duplicates.
        /// </summary>
        public void SetOpenedCar(string openedCar)
        {
            if (string.IsNullOrEmpty(openedCar))
                return;

            if (!OpenedCars.Contains(openedCar))
                OpenedCars.Add(openedCar);
        }

        /// <summary>
        /// Already listed indices are ignored, so each slot is recorded once.
        /// </summary>
        public void SetGivenRewardItem(int index)
        {
            if (!GivenRewardItems.Contains(index))
            {
                GivenRewardItems.Add(index);
            }
        }
    }

    #endregion

    /// <summary>
    /// oldStarsRecord and newStarsRecord are the best stars before and after the win; they are
    /// equal when the record is not beaten.
    /// </summary>
    public delegate void MissionWonDelegate(int missionId, int stars, int oldStarsRecord, int newStarsRecord);
    public delegate void MissionAttemptAddedDelegate(int missionId);
    public delegate void TotalEarnedStarsChangedDelegate(int oldTotalStars, int newTotalStars);

    public enum MissionResult
    {
        None = 0,
        Win = 1,
        Loss = 2,
        Exit = 3
    }

    public enum ParallaxLayer
    {
        None = 0,
        Sky = 1,       // part0
        FarForest = 2, // part1
        Forest = 3,    // part2
        Road = 4       // road
    }

    public class MissionParallax
    {
        public Dictionary<ParallaxLayer, string> SpriteNames { get; private set; }

        public MissionParallax()
        {
            SpriteNames = new Dictionary<ParallaxLayer, string>();
        }
    }

    #region "ActualMissionReward"

    /// <summary>
    /// One concrete outcome drawn from a PossibleMissionReward. items mirrors the possible slots,
    /// holding the item where it dropped and null elsewhere, so indices stay aligned for the two
    /// index methods below.
    /// </summary>
    public class ActualMissionReward
    {
        private InGameCurrenciesList currencies;
        private List<CollectableItem> items;

        /// <summary>
        /// Set by RegisterRewardItemsGiven; after that, both index methods throw.
        /// </summary>
        private bool isGiven;

        public ActualMissionReward(PossibleMissionReward possibleReward, List<int> indicesToGive = null)
        {
            this.items = new List<CollectableItem>();
            this.currencies = new InGameCurrenciesList();

            // Debug logging happens only outside production, and only when the local setting is
            // on.
            bool needDebug = !Game.IsProduction && Settings.Instance.LocalSave.VictoryMenuDebugRewards;
            if (needDebug)
            {
                VictoryMenuDebugRewards.Clear();
                VictoryMenuDebugRewards.Log("Give reward if chance [0..100] > random [0..99]");
            }

            // Items
            for (int i = 0; i < possibleReward.Items.Count; i++)
            {
                PossibleMissionReward.PossibleRewardItem item = possibleReward.Items[i];
                if (item == null)
                {
                    this.items.Add(null);
                    continue;
                }

                // Without indices, each slot is rolled. With indices, exactly those slots receive
                // their item and no item rolls are made, so a stored selection reproduces the same
                // drops.
                if (indicesToGive == null)
                {
                    int chance = item.RealChance;
                    // Range(int, int) excludes the upper bound, giving 0..99, and the item drops
                    // when chance is greater than the roll. A chance of 30 drops on rolls 0..29,
                    // which is 30 percent; 0 never drops and 100 always does.
                    int random = UnityEngine.Random.Range(0, StarsSecondBorder); // From 0 to 99

                    if (needDebug)
                    {
                        VictoryMenuDebugRewards.Log(string.Format("{0}, chance: {1}, random: {2}", item.Item.Id, chance, random));
                    }

                    if (chance <= random)
                        this.items.Add(null);
                    else
                        this.items.Add(item.Item);
                }
                else
                {
                    if (indicesToGive.Contains(i))
                        this.items.Add(item.Item);
                    else
                        this.items.Add(null);
                }
            }

            // Currencies
            foreach (PossibleMissionReward.PossibleRewardCurrency currency in possibleReward.Currencies)
            {
                // Same rule for currencies: a chance of N succeeds on N of the 100 possible rolls.
                // Currencies are rolled even when indicesToGive is passed.
                if (UnityEngine.Random.Range(0, StarsSecondBorder) < currency.Chance)
                {
                    this.currencies[currency.Currency] = currency.Amount;
                }
            }
        }

        // item -> amount
        public Dictionary<CollectableItem, int> ItemsDictionary
        {
            // Counts repeated items, so the same item in two slots yields an amount of 2.
            get
            {
                var result = new Dictionary<CollectableItem, int>();
                foreach (var item in items.Where(i => i != null))
                {
                    int curVal;
                    result.TryGetValue(item, out curVal);
                    curVal++;
                    result[item] = curVal;
                }
                return result;
            }
        }

        /// <summary>
        /// The QuestReward is built from ItemsDictionary alone.
        /// </summary>
        public QuestReward Reward
        {
            get
            {
                return new QuestReward
                {
                    Items = ItemsDictionary,
                };
            }
        }

        /// <summary>
        /// Stores the positions of dropped slots on the shared instance, and OnSave persists them
        /// from there. For example, drops in slots 0 and 2 of three store [0, 2].
        /// </summary>
        public void SaveItemIndicesToGiveAfterMission(MissionData missionData)
        {
            if (isGiven) throw new InvalidOperationException();

            var result = new List<int>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                {
                    result.Add(i);
                }
            }

            Instance.ItemIndicesToGiveAfterMission = result;
        }

        /// <summary>
        /// Marks each dropped slot as given on missionData, so the next PossibleMissionReward for
        /// that mission turns those slots into null. A second call throws.
        /// </summary>
        public void RegisterRewardItemsGiven(MissionData missionData)
        {
            if (isGiven) throw new InvalidOperationException();
            isGiven = true;

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                {
                    missionData.SetGivenRewardItem(i);
                }
            }
        }
    }

    #endregion
}
