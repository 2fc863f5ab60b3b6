/*
 * Keeps the player name in the server save and a lazily created set of device-local options in the
 * local save. The local options include sound, music, tips, notifications, sync and many debug
 * switches. The local set loads itself from SaveGameService's local loader when it is constructed,
 * so whichever of Init, OnLoad or LocalSave runs first creates it, and later calls reuse that same
 * object. In production builds the debug values are forced to fixed defaults on load and are not
 * written on save. The player name is read from the server loader, with a localized default.
 */
using System;
using SaveGame;

public class Settings : ISaveable
{
    public static readonly Settings Instance = new Settings();

    /// <summary>
    /// Starts with an empty delegate, so setting the name with no subscribers does not throw.
    /// </summary>
    public event Action<string> PlayerNameChanged = delegate { };

    private string playerName;
    private LocalSaveData localSave;

    private Settings()
    {
    }

    public LocalSaveData LocalSave {
        // Creates the local set on first access, so the result is never null.
        get { return LoadLocalSave(); }
    }

    public string PlayerName {
        get { return playerName; }
        // The event fires on every assignment, even when the value is unchanged. OnLoad writes the
        // field directly, so loading fires no event.
        set {
            playerName = value;
            PlayerNameChanged(value);
        }
    }

    public void Init()
    {
        // Forces the local options to load early, before anything reads them.
        LoadLocalSave();
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        // When the local set already exists this call just reuses it, so local values are not read
        // again from loaderLocal.
        LoadLocalSave();

        // Without a saved name, the player gets the localized standard name.
        playerName = loaderServer.LoadItem("Settings.PlayerName", LocalizationManager.Instance.Get("gui.player.standardName"));
    }

    private LocalSaveData LoadLocalSave()
    {
        return localSave ?? (localSave = new LocalSaveData());
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver serverSaver)
    {
        // Goes through the property, so the local set exists even if nothing loaded it before
        // saving.
        LocalSave.OnSave(saverLocal);
        serverSaver.SaveItem("Settings.PlayerName", playerName);
    }

    #region Locals

    public class LocalSaveData
    {
        public LocalSaveData()
        {
            // Reads straight from SaveGameService.Instance.LocalLoader, so that service must be
            // ready before the first instance is created.
            OnLoad(SaveGameService.Instance.LocalLoader);
        }

        public bool DebugSimulation { get; set; }

        public bool IsSavingDisabled { get; set; }

        public bool IsAnalyticsDisabled { get; set; }

        public int FailIAPValidationCounter { get; set; }

        public bool IgnoreRequiredUpdate { get; set; }

        public bool UseProductionConfig { get; set; }

        public string FailedIAPID { get; set; }

        public bool IsMissionPasserOn { get; set; }

        public bool IsTimeFromDeviceOn { get; set; }

        public bool IsSoundOn { get; set; }

        public bool IsMusicOn { get; set; }

        public bool IsTipsEnabled { get; set; }

        public bool IsNotificationsEnabled { get; set; }

        public bool IsSyncOn { get; set; }

        public int LastDebugTabIndex { get; set; }

        public string LastDebugCurrencySelected { get; set; }

        public bool IsDebugVideoZoneOn { get; set; }

        public int CheatStarsDelta { get; set; }

        public bool IsDebugEffectsOn { get; set; }

        public bool IsImmortalBasesOn { get; set; }

        public int LastDebugMissionToStartId { get; set; }

        public bool IsDebugDiscounts { get; set; }

        public DateTime DebugDiscountsTime { get; set; }

        public TimeSpan DebugLocalTimeOffset { get; set; }

        public TimeSpan DebugTimeZoneOffset { get; set; }

        public bool DebugLocalTimeActive { get; set; }

        public string DebugMenuRewardsList { get; set; }

        public bool VictoryMenuDebugRewards { get; set; }

        public bool MillionHP { get; set; }

        public bool IsPremEnabled { get; set; }

        public bool IsSet8Enabled { get; set; }
        public bool DebugUnitStatsEnabled { get; set; }

        public void OnLoad(ILoader loaderLocal)
        {
            // Outside production some defaults differ from the production values: DebugSimulation
            // and IsDebugVideoZoneOn default to true, and the last debug tab and mission ids
            // default to 0 instead of -1.
            DebugSimulation = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.DebugSimulation", true);
            IsSavingDisabled = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsSavingDisabled", false);
            IsAnalyticsDisabled = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsAnalyticsDisabled", false);
            FailIAPValidationCounter = Game.IsProduction ? 0 : loaderLocal.LoadItem("Settings.FailIAPValidationCounter", 0);
            // This is read in every build, unlike the debug values, and is stored only when true
            // (see OnSave).
            IgnoreRequiredUpdate = loaderLocal.LoadItem("Settings.IgnoreRequiredUpdate", false);
            // Production always uses the production config.
            UseProductionConfig = Game.IsProduction ? true : loaderLocal.LoadItem("Settings.UseProductionConfig", false);
            FailedIAPID = Game.IsProduction ? string.Empty : loaderLocal.LoadItem("Settings.FailedIAPID", string.Empty);
            IsMissionPasserOn = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsMissionPasserOn", false);
            IsTimeFromDeviceOn = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsTimeFromDeviceOn", false);
            LastDebugTabIndex = Game.IsProduction ? -1 : loaderLocal.LoadItem("Settings.LastDebugTabIndex", 0);
            // Production gets null here, while other builds default to an empty string.
            LastDebugCurrencySelected = Game.IsProduction ? null : loaderLocal.LoadItem("Settings.LastDebugCurrencySelected", string.Empty);
            IsDebugVideoZoneOn = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsDebugVideoZoneOn", true);
            CheatStarsDelta = Game.IsProduction ? 0 : loaderLocal.LoadItem("Settings.CheatStarsDelta", 0);
            IsDebugEffectsOn = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsDebugEffectsOn", false);
            IsImmortalBasesOn = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsImmortalBasesOn", false);
            LastDebugMissionToStartId = Game.IsProduction ? -1 : loaderLocal.LoadItem("Settings.LastDebugMissionToStartId", 0);
            IsDebugDiscounts = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsDebugDiscounts", false);
            DebugDiscountsTime = Game.IsProduction ? DateTime.MinValue : loaderLocal.LoadItem("Settings.DebugDiscountsTime", DateTime.MinValue);
            DebugLocalTimeOffset = Game.IsProduction ? TimeSpan.Zero : loaderLocal.LoadItem("Settings.DebugLocalTimeOffset", TimeSpan.Zero);
            DebugTimeZoneOffset = Game.IsProduction ? TimeSpan.Zero : loaderLocal.LoadItem("Settings.DebugTimeZoneOffset", TimeSpan.Zero);
            DebugLocalTimeActive = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.DebugLocalTimeActive", false);
            DebugMenuRewardsList = Game.IsProduction ? null : loaderLocal.LoadItem("Settings.DebugMenuRewardsList", string.Empty);
            VictoryMenuDebugRewards = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.VictoryMenuDebugRewards", false);
            MillionHP = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.MillionHP", false);
            IsPremEnabled = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsPremEnabled", false);
            IsSet8Enabled = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.IsSet8Enabled", false);
            DebugUnitStatsEnabled = Game.IsProduction ? false : loaderLocal.LoadItem("Settings.DebugUnitStatsEnabled", false);

            // The debug clock is switched on as soon as the options load. Production forces the
            // flag to false, so this never happens there.
            if (DebugLocalTimeActive)
                TimeManager.ActivateDebug();

            IsSoundOn = loaderLocal.LoadItem("Settings.IsSoundOn", true);
            IsMusicOn = loaderLocal.LoadItem("Settings.IsMusicOn", true);

            IsTipsEnabled = loaderLocal.LoadItem("Settings.IsTipsEnabled", true);
            IsNotificationsEnabled = loaderLocal.LoadItem("Settings.IsNotificationsEnabled", true);
            // A "SyncOff" PlayerPrefs key works once outside production. It turns sync off and
            // deletes the key, and the next OnSave stores IsSyncOn as false.
            if (!Game.IsProduction && UnityEngine.PlayerPrefs.HasKey("SyncOff")) {
                IsSyncOn = false;
                UnityEngine.PlayerPrefs.DeleteKey("SyncOff");
                UnityEngine.PlayerPrefs.Save();
            }
            else {
                IsSyncOn = loaderLocal.LoadItem("Settings.IsSyncOn", true);
            }
        }

        public void OnSave(ISaver saverLocal)
        {
            // Debug values are written only outside production; production overwrites them with
            // fixed values on load anyway.
            if (!Game.IsProduction) {
                saverLocal.SaveItem("Settings.DebugSimulation", DebugSimulation);
                saverLocal.SaveItem("Settings.IsSavingDisabled", IsSavingDisabled);
                saverLocal.SaveItem("Settings.IsAnalyticsDisabled", IsAnalyticsDisabled);
                saverLocal.SaveItem("Settings.FailIAPValidationCounter", FailIAPValidationCounter);
                saverLocal.SaveItem("Settings.UseProductionConfig", UseProductionConfig);
                saverLocal.SaveItem("Settings.FailedIAPID", FailedIAPID);
                saverLocal.SaveItem("Settings.IsMissionPasserOn", IsMissionPasserOn);
                saverLocal.SaveItem("Settings.IsTimeFromDeviceOn", IsTimeFromDeviceOn);
                saverLocal.SaveItem("Settings.LastDebugTabIndex", LastDebugTabIndex);
                saverLocal.SaveItem("Settings.LastDebugCurrencySelected", LastDebugCurrencySelected);
                saverLocal.SaveItem("Settings.IsDebugVideoZoneOn", IsDebugVideoZoneOn);
                saverLocal.SaveItem("Settings.CheatStarsDelta", CheatStarsDelta);
                saverLocal.SaveItem("Settings.IsDebugEffectsOn", IsDebugEffectsOn);
                saverLocal.SaveItem("Settings.IsImmortalBasesOn", IsImmortalBasesOn);
                saverLocal.SaveItem("Settings.LastDebugMissionToStartId", LastDebugMissionToStartId);
                saverLocal.SaveItem("Settings.IsDebugDiscounts", IsDebugDiscounts);
                saverLocal.SaveItem("Settings.DebugDiscountsTime", DebugDiscountsTime);
                saverLocal.SaveItem("Settings.DebugLocalTimeOffset", DebugLocalTimeOffset);
                saverLocal.SaveItem("Settings.DebugTimeZoneOffset", DebugTimeZoneOffset);
                saverLocal.SaveItem("Settings.DebugLocalTimeActive", DebugLocalTimeActive);
                saverLocal.SaveItem("Settings.DebugMenuRewardsList", DebugMenuRewardsList);
                saverLocal.SaveItem("Settings.VictoryMenuDebugRewards", VictoryMenuDebugRewards);
                saverLocal.SaveItem("Settings.MillionHP", MillionHP);
                saverLocal.SaveItem("Settings.IsPremEnabled", IsPremEnabled);
                saverLocal.SaveItem("Settings.IsSet8Enabled", IsSet8Enabled);
                saverLocal.SaveItem("Settings.DebugUnitStatsEnabled", DebugUnitStatsEnabled);
            }

            // These user preferences are saved in every build.
            saverLocal.SaveItem("Settings.IsSoundOn", IsSoundOn);
            saverLocal.SaveItem("Settings.IsMusicOn", IsMusicOn);
            saverLocal.SaveItem("Settings.IsTipsEnabled", IsTipsEnabled);
            saverLocal.SaveItem("Settings.IsNotificationsEnabled", IsNotificationsEnabled);
            saverLocal.SaveItem("Settings.IsSyncOn", IsSyncOn);

            // Written only when true; the save is written whole, so a false value leaves no entry and
            // loads as false.
            if (IgnoreRequiredUpdate)
                saverLocal.SaveItem("Settings.IgnoreRequiredUpdate", IgnoreRequiredUpdate);
        }
    }
    
    #endregion
}
