/*
 * Loads game configuration into a fixed set of reader singletons, trying sources in order: the
 * online config (primary or an AB-testing variant), then a backup saved from an earlier download,
 * then the bundled default asset. ApplyConfig starts CoMain as a Unity coroutine on Game.Instance.
 * CoMain drives the nested retrieval coroutines by stepping their enumerators and reports the
 * outcome through a callback, while GetProgress can be polled meanwhile. Every source ends in
 * ApplyRetrievedConfig, which clears all readers and feeds them the retrieved dictionary. After a
 * successful online apply, MakeBackup writes the downloaded config to persistent storage for later
 * fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;

public class WebConfigLoader
{
    /// <summary>
    /// Status of the whole apply; only None or Failed lets ApplyConfig start another attempt.
    /// </summary>
    public enum LoadOperation
    {
        None,
        InProgress,
        Success,
        Failed
    }
    /// <summary>
    /// No byte-order mark is written, and throwOnInvalidBytes makes encoding throw on invalid
    /// character data instead of substituting it.
    /// </summary>
    public static readonly UTF8Encoding UTF8NoBOM =
        new UTF8Encoding(
            encoderShouldEmitUTF8Identifier: false,
            throwOnInvalidBytes: true);

    /// <summary>
    /// Download timeouts: the uncrypted source gets 40 seconds and the crypted one 10.
    /// </summary>
    private static readonly TimeSpan ConfigTimeoutUncrypted = TimeSpan.FromSeconds(40);
    private static readonly TimeSpan ConfigTimeoutCrypted = TimeSpan.FromSeconds(10);

    public const string ConfigUrlUncrypted = "http://testcfg.configserver.example:8080/dat";
    private const string ConfigUrlCrypted = "http://config.configserver.example/DAZW/Android/{0}.cfg";

    /// <summary>
    /// Passed to Crypt.CryptStream when writing the production config file.
    /// </summary>
    public const uint XorKey = 60689136u;

    private static WebConfigLoader instance = new WebConfigLoader();

    /// <summary>
    /// Array order is the order in which readers are cleared, loaded and post-loaded.
    /// </summary>
    private CommonReader[] readers;

    /// <summary>
    /// Set only while an online retrieval runs, so GetProgress can read its live progress.
    /// </summary>
    private WebConfig.ConfigRetriever activeRetrieverWithProgress;
    /// <summary>
    /// Once set, the failure alert is never shown again for the life of this singleton, even across
    /// later ApplyConfig calls.
    /// </summary>
    private bool didShowAlert;
    /// <summary>
    /// Highest progress reported so far, so GetProgress never drops while one retriever is active.
    /// </summary>
    private float maxProgress;
    private LoadOperation configApplyStatus;

    private WebConfigLoader()
    {
        readers = new CommonReader[]
        {
            MissionsStorage.Instance,
            UnitsManager.Instance,
            BattleParams.Instance,
            WebConfigParams.Instance,
            ItemStorage.Instance,
            RankStorage.Instance,
            UnitUpgradeManager.Instance,
            BattleItemUpgradeManager.Instance,
            Shop.Instance,
            TipsManager.Instance,
            CarPartsManager.Instance,
            SellerManager.Instance,
            SetManager.Instance,
            XRayManager.Instance,
            BuffManager.Instance,
            BusCharacteristicsStorage.Instance,
            SellerLimits.Instance,
            TimeBoxes.Instance,
            TilesStorage.Instance,
            WeeklyEventManager.Instance,
            DiscountsManager.Instance,
            RouletteManager.Instance,
            WeeklyEventRewardsDataReader.Instance,
            WeeklyEventBarricadeLevelsDataReader.Instance,
            KTPlayManager.Instance,
            PersonalWeeklyEventRewardsMgr.Instance,
            PVPRewards.Instance
        };
    }

    public static WebConfigLoader Instance
    {
        get
        {
            return instance;
        }
    }

    private string BackupConfigFileUncrypted
    {
        get
        {
            return string.Format("primarydata.{0}.json", Game.ApplicationVersionShort);
        }
    }

    private string BackupConfigFileCrypted
    {
        get
        {
            return string.Format("primarydata.{0}.cfg", Game.ApplicationVersionShort);
        }
    }

    private string BackupConfigFileABTesting
    {
        get
        {
            return string.Format("primarydata.{0}({1}).cfg", Game.ApplicationVersionShort, WebConfigABTest.Instance.ConfigName);
        }
    }

    /// <summary>
    /// Production builds, or a local setting, select the crypted source, backup file and timeout.
    /// The bundled default exists only in uncrypted form.
    /// </summary>
    private bool IsUsingCryptedConfig()
    {
        return Game.IsProduction || Settings.Instance.LocalSave.UseProductionConfig;
    }

    /// <summary>
    /// Ignored while a run is in progress or after success; a None or Failed status starts a new
    /// run and resets progress.
    /// </summary>
    public void ApplyConfig(ConfigApplyingFinishedDelegate onConfigApplyingFinished)
    {
        if (configApplyStatus == LoadOperation.InProgress || configApplyStatus == LoadOperation.Success)
        {
            return;
        }

        configApplyStatus = LoadOperation.InProgress;
        maxProgress = 0f;
        Game.Instance.StartCoroutine(CoMain(onConfigApplyingFinished));
    }

    /// <summary>
    /// Nested coroutines run by stepping their enumerators and re-yielding each Current, so the
    /// whole chain stays inside this one Unity coroutine. Results come back through lambdas that
    /// set the captured didApply, since iterators cannot have out parameters.
    /// </summary>
    private IEnumerator CoMain(ConfigApplyingFinishedDelegate onConfigApplyingFinished)
    {
        var didApply = false; // whether some config was successfully applied

        // With uncrypted config, the bundled default is applied first as a check only. didApply is
        // not set, and a later successful source overwrites the readers.
        if (!IsUsingCryptedConfig())
        {
            if (!ReadAndApplyDefaultConfig(ignoreABTesting: true))
            {
                Debug.LogWarning(
                    "Default config check failed. " +
                    "Ensure that 'Assets/Resources/primarydata.json' file is up to date!");
            }
        }

        // WSA skips downloading and goes straight to the backup and default fallbacks.
        if (!Utils.Platform.IsWSA)
        {
            IEnumerator e;
            if (WebConfigABTest.Instance.IsABTestingActive)
            {
                e = CoRetrieveAndApplyABConfig(b => didApply = b);
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
            }
            else
            {
                e = CoRetrieveAndApplyPrimaryOnlineConfig(b => didApply = b);
                while (e.MoveNext())
                {
                    yield return e.Current;
                }
                // The AB config URL is requested only after a successful primary apply. If that
                // request activates AB testing, the AB config is retrieved and applied over the
                // primary one.
                if (didApply && WebConfigABTest.Instance.NeedRequestABConfigUrl)
                {
                    e = WebConfigABTest.Instance.CoRequestABTestingConfigUrl();
                    while (e.MoveNext())
                    {
                        yield return e.Current;
                    }
                    if (WebConfigABTest.Instance.IsABTestingActive)
                    {
                        // Reset so the result reflects the AB attempt. If that attempt fails, the
                        // AB backup and then the default are tried even though the primary config
                        // was applied earlier, and the run can end as Failed.
                        didApply = false;
                        e = CoRetrieveAndApplyABConfig(b => didApply = b);
                        while (e.MoveNext())
                        {
                            yield return e.Current;
                        }
                    }
                }
            }
        }

        // With AB testing active, the AB backup file is read; otherwise the crypted or uncrypted
        // backup chosen by IsUsingCryptedConfig.
        if (!didApply && ReadAndApplyBackupConfig(WebConfigABTest.Instance.IsABTestingActive))
        {
            Debug.LogFormat(
                "Applied BACKUP {0}config",
                WebConfigABTest.Instance.IsABTestingActive ? "AB testing " : string.Empty);
            didApply = true;
        }

        // The default refuses crypted config and active AB testing, so in those cases the run
        // fails when both online and backup fail.
        if (!didApply && ReadAndApplyDefaultConfig(ignoreABTesting: false))
        {
            Debug.Log("Applied DEFAULT config");
            didApply = true;
        }

        // Waits one frame, so the status and the callback are always set at least a frame after
        // CoMain starts.
        yield return null;
        configApplyStatus = didApply ? LoadOperation.Success : LoadOperation.Failed;
        // The status is set before the callback, so GetProgress already returns 1 on success when
        // the callback runs.
        onConfigApplyingFinished(didApply);
    }

    /// <summary>
    /// Saves a backup only when applying succeeded; onComplete reports whether the config was
    /// applied.
    /// </summary>
    private IEnumerator CoRetrieveAndApplyPrimaryOnlineConfig(Action<bool> onComplete)
    {
        var isOnlineConfigRetrieved = false;
        WebConfig.ConfigRetriever onlineRetriever = null;
        var e = CoRetrieveOnlineConfig(isABTesting: false, onComplete: (b, r) =>
        {
            isOnlineConfigRetrieved = b;
            onlineRetriever = r;
        });
        while (e.MoveNext())
        {
            yield return e.Current;
        }
        if (!isOnlineConfigRetrieved)
        {
            Debug.LogWarning("Failed to retrieve online config");
            onComplete(false);
            yield break;
        }

        if (ApplyRetrievedConfig(onlineRetriever))
        {
            Debug.Log("Applied ONLINE config");
            MakeBackup(onlineRetriever, isABTestingRetriever: false);
            onComplete(true);
        }
        else
        {
            Debug.Log("Failed to apply online config");
            onComplete(false);
        }
    }

    /// <summary>
    /// Same flow as the primary path, but with the AB retriever and the AB backup file name.
    /// </summary>
    private IEnumerator CoRetrieveAndApplyABConfig(Action<bool> onComplete)
    {
        var isABConfigRetrieved = false;
        WebConfig.ConfigRetriever retriever = null;
        var e = CoRetrieveOnlineConfig(isABTesting: true, onComplete: (b, r) =>
        {
            isABConfigRetrieved = b;
            retriever = r;
        });
        while (e.MoveNext())
        {
            yield return e.Current;
        }
        if (!isABConfigRetrieved)
        {
            Debug.LogWarning("Failed to retrieve AB testing config");
            onComplete(false);
            yield break;
        }

        if (ApplyRetrievedConfig(retriever))
        {
            Debug.Log("Applied AB testing config");
            MakeBackup(retriever, isABTestingRetriever: true);
            onComplete(true);
        }
        else
        {
            Debug.Log("Failed to apply AB testing config");
            onComplete(false);
        }
    }

    /// <summary>
    /// A debug define skips the download and reports failure with a null retriever. Otherwise the
    /// retriever is passed back on both success and failure.
    /// </summary>
    private IEnumerator CoRetrieveOnlineConfig(bool isABTesting, Action<bool, WebConfig.ConfigRetriever> onComplete)
    {
        if (DebugDefines.SkipWebConfigDownload)
        {
            onComplete(false, null);
            yield break;
        }

        var primaryRetriever = isABTesting
            ? CreateABTestingWebRetriever()
            : CreatePrimaryWebRetriever();
        activeRetrieverWithProgress = primaryRetriever;
        maxProgress = 0f;
        var isCompleted = false;
        var retrieveResult = WebConfig.ConfigRetriever.RetrieveResult.Failed;
        primaryRetriever.Retrieve(
            r =>
            {
                isCompleted = true;
                retrieveResult = r;
            });
        // Polls once per frame and ends only after the Retrieve callback sets isCompleted.
        while (!isCompleted)
        {
            yield return null;
        }
        // Only a Failed result raises the alert. It is skipped on app-store builds and after its
        // first showing, and the coroutine waits until the user dismisses it.
        if (retrieveResult == WebConfig.ConfigRetriever.RetrieveResult.Failed
            && !Game.IsAppStore && !didShowAlert)
        {
            var clicked = false;
            didShowAlert = true;
            var cb = new NativeAlertCallback(
                b =>
                {
                    clicked = true;
                });
            NativeAlert.Instance.Show("#Failed to retrieve online config", cb, null, null, false);
            while (!clicked)
            {
                yield return null;
            }
        }
        // Cleared so GetProgress falls back to the last maxProgress.
        activeRetrieverWithProgress = null;
        onComplete(retrieveResult == WebConfig.ConfigRetriever.RetrieveResult.Success, primaryRetriever);
    }

    private WebConfig.ConfigRetriever CreatePrimaryWebRetriever()
    {
        string url;
        TimeSpan timeout;
        bool isCrypted;
        if (IsUsingCryptedConfig())
        {
            // The app's short version is put into the crypted URL, so each app version downloads
            // its own config file.
            url = string.Format(ConfigUrlCrypted, Game.ApplicationVersionShort);
            timeout = ConfigTimeoutCrypted;
            isCrypted = true;
        }
        else
        {
            url = ConfigUrlUncrypted;
            timeout = ConfigTimeoutUncrypted;
            isCrypted = false;
        }
        var options = WebConfig.Options.FromWebUrl(url, timeout, isCrypted);
        return WebConfig.ConfigRetriever.Create(options);
    }

    /// <summary>
    /// AB configs are always crypted and use a fixed 10-second timeout.
    /// </summary>
    private WebConfig.ConfigRetriever CreateABTestingWebRetriever()
    {
        var url = WebConfigABTest.Instance.Url;
        var timeout = TimeSpan.FromSeconds(10);
        var isCrypted = true;
        var options = WebConfig.Options.FromWebUrl(url, timeout, isCrypted);
        return WebConfig.ConfigRetriever.Create(options);
    }

    /// <summary>
    /// Returns 1 after success, otherwise the highest progress seen. If the retriever reports 0.6
    /// and then 0.4, the second call still returns 0.6. CoRetrieveOnlineConfig resets the maximum
    /// to 0 when it starts a new retriever, so the value can drop between the primary and AB
    /// downloads.
    /// </summary>
    public float GetProgress()
    {
        if (configApplyStatus == LoadOperation.Success)
        {
            return 1f;
        }

        if (activeRetrieverWithProgress != null)
        {
            return maxProgress = Math.Max(activeRetrieverWithProgress.Progress, maxProgress);
        }
        else
        {
            return maxProgress;
        }
    }

    private bool ReadAndApplyBackupConfig(bool isABTestingActive)
    {
        string configFileName;
        bool isCrypted;
        if (isABTestingActive)
        {
            isCrypted = true;
            configFileName = BackupConfigFileABTesting;
        }
        else
        {
            isCrypted = IsUsingCryptedConfig();
            configFileName = isCrypted
                ? BackupConfigFileCrypted
                : BackupConfigFileUncrypted;
        }

        // WSA reads from streaming assets, which ship with the app; other platforms read from
        // persistent data, where MakeBackup writes.
        var pathBase = Utils.Platform.IsWSA
            ? Application.streamingAssetsPath
            : Application.persistentDataPath;
        var path = Path.Combine(pathBase, configFileName);
        var retriever = WebConfig.ConfigRetriever.Create(WebConfig.Options.FromFilePath(path, isCrypted));
        var retrieveResult = WebConfig.ConfigRetriever.RetrieveResult.Failed;
        // The result is read right after Retrieve returns, so only a callback made during the call
        // counts; without one, retrieveResult stays Failed.
        retriever.Retrieve(r => retrieveResult = r);
        // A missing file is the normal first-run case and is logged without a warning.
        if (retrieveResult == WebConfig.ConfigRetriever.RetrieveResult.NotFound)
        {
            Debug.Log("Backup config has not been downloaded yet for app version " + Game.ApplicationVersionShort);
            return false;
        }
        if (retrieveResult != WebConfig.ConfigRetriever.RetrieveResult.Success)
        {
            Debug.LogWarning("Failed to retrieve backup config.");
            return false;
        }
        if (ApplyRetrievedConfig(retriever))
        {
            return true;
        }
        Debug.LogWarning("Failed to apply backup config.");
        return false;
    }

    private bool ReadAndApplyDefaultConfig(bool ignoreABTesting)
    {
        if (IsUsingCryptedConfig())
        {
            Debug.Log("There is no default crypted config.");
            return false;
        }
        if (!ignoreABTesting && WebConfigABTest.Instance.IsABTestingActive)
        {
            Debug.Log("Not using default config when AB testing.");
            return false;
        }

        // Reads the bundled asset named primarydata.
        var retriever = WebConfig.ConfigRetriever.Create(WebConfig.Options.FromAssetPath("primarydata"));
        var retrieveResult = WebConfig.ConfigRetriever.RetrieveResult.Failed;
        retriever.Retrieve(r => retrieveResult = r);
        if (retrieveResult != WebConfig.ConfigRetriever.RetrieveResult.Success)
        {
            Debug.LogWarning("Failed to retrieve default config.");
            return false;
        }
        if (ApplyRetrievedConfig(retriever))
        {
            return true;
        }
        Debug.LogWarning("Failed to apply default config.");
        return false;
    }

    /// <summary>
    /// Returns false without touching the readers when the dictionary is null. Otherwise every
    /// reader is cleared before any load, so a later failure leaves readers cleared or partly
    /// loaded.
    /// </summary>
    private bool ApplyRetrievedConfig(WebConfig.ConfigRetriever retriever)
    {
        var dict = retriever.Dictionary;
        if (dict == null)
        {
            return false;
        }

        foreach (var reader in readers)
        {
            reader.ClearLoadedItems();
        }

        var loaded = new List<CommonReader>();
        var notLoaded = new List<CommonReader>();
        // An exception from any reader ends the apply at once; a false return instead sends that
        // reader to the per-key fallback below.
        foreach (var reader in readers)
        {
            try
            {
                if (!reader.LoadItems(dict))
                {
                    notLoaded.Add(reader);
                }
                else
                {
                    loaded.Add(reader);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("ParseConfigFromJson, reader.LoadItems exception: " + e);
                return false;
            }
        }

        foreach (var item in dict)
        {
            // The prefix runs through the first underscore, so "battleparam_moraleOn" gives
            // "battleparam_". A key without an underscore gives IndexOf -1, so the prefix is empty
            // and matches only a reader whose ItemPrefix is empty.
            var prefix = item.Key.Substring(0, item.Key.IndexOf('_') + 1);
            // Matching ignores case, and keys belonging to readers that loaded in bulk are
            // skipped.
            var reader = notLoaded.Find(r => string.Equals(r.ItemPrefix, prefix, StringComparison.OrdinalIgnoreCase));
            if (reader != null)
            {
                bool loadSuccess;
                try
                {
                    loadSuccess = reader.LoadItem(item.Key, item.Value);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("ParseConfigFromJson, reader.LoadItem exception: " + e);
                    return false;
                }
                
                // A single key that a fallback reader rejects fails the whole apply.
                if (!loadSuccess)
                {
                    Debug.LogWarning("did not load " + item.Key);
                    return false;
                }
            }
        }

        // PostLoadItems runs, in array order and after all keys are loaded, only for readers whose
        // bulk LoadItems succeeded. Readers filled key by key are not post-loaded.
        foreach (var reader in loaded)
        {
            try
            {
                reader.PostLoadItems();
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("PostLoadItems exception in {0}: {1}", reader, e);
                return false;
            }
        }

        return true;
    }

    private void MakeBackup(WebConfig.ConfigRetriever retriever, bool isABTestingRetriever)
    {
        // Called only after an online retrieval; the cast throws InvalidCastException for any
        // retriever that is not a ConfigRetrieverWeb.
        var webRetriever = (WebConfig.ConfigRetrieverWeb)retriever;

        // AB downloads are always crypted, so their raw bytes are stored as they are under the AB
        // file name.
        if (isABTestingRetriever)
        {
            MakeCryptedBackup(webRetriever.WWWBytes, isABTesting: true);
            return;
        }

        // An uncrypted download is kept as readable JSON and also written out as a compressed,
        // crypted file for production.
        if (!retriever.CurrentOptions.IsCrypted)
        {
            MakeUncryptedBackup(retriever.Json);
            EncryptAndSaveConfigForProduction(webRetriever);
            return;
        }

        MakeCryptedBackup(webRetriever.WWWBytes, isABTesting: false);
    }

    /// <summary>
    /// FileMode.Create overwrites any earlier backup. Failures are logged, not thrown, so the
    /// config already applied stays in effect.
    /// </summary>
    private void MakeUncryptedBackup(JObject json)
    {
        try
        {
            var path = Path.Combine(Application.persistentDataPath, BackupConfigFileUncrypted);
            using (Stream stream = File.Open(path, FileMode.Create))
            {
                using (TextWriter tw = new StreamWriter(stream, UTF8NoBOM))
                using (JsonWriter writer = new JsonTextWriter(tw) { Formatting = Formatting.Indented })
                {
                    json.WriteTo(writer);
                    writer.Flush();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("MakeUncryptedBackup failed: " + e.Message);
        }
    }

    private void MakeCryptedBackup(byte[] cryptedBytes, bool isABTesting)
    {
        try
        {
            // The downloaded bytes are written unchanged, since they arrived in crypted form.
            var inputStream = new MemoryStream(cryptedBytes);
            var path = Path.Combine(
                Application.persistentDataPath,
                isABTesting ? BackupConfigFileABTesting : BackupConfigFileCrypted);
            using (Stream stream = File.Open(path, FileMode.Create))
            {
                inputStream.WriteTo(stream);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("MakeCryptedBackup failed: " + e.Message);
        }
    }

    private void EncryptAndSaveConfigForProduction(WebConfig.ConfigRetrieverWeb retriever)
    {
        // This check sits outside the try, so the exception reaches the caller; MakeBackup calls
        // this method only for uncrypted retrievers.
        if (retriever.CurrentOptions.IsCrypted)
        {
            throw new InvalidOperationException("retriever.CurrentOptions.IsCrypted");
        }
        try
        {
            // The file is named after the short version, the same pattern the crypted URL uses,
            // and is stored in persistent data.
            var configName = string.Format("{0}.cfg", Game.ApplicationVersionShort);
            var path = Path.Combine(Application.persistentDataPath, configName);
            using (Stream stream = File.Open(path, FileMode.Create))
            {
                // Data flows from the JSON writer to UTF-8 text, then GZip, then CryptStream, then
                // the file, so the JSON is compressed first and the compressed bytes are crypted.
                // Disposal runs inner to outer, so the GZip stream finishes before the crypt
                // stream is disposed.
                using (Stream cryptStream = new Crypt.CryptStream(stream, Crypt.CryptMode.Crypt, XorKey))
                using (var zipStream = new GZipOutputStream(cryptStream))
                using (TextWriter tw = new StreamWriter(zipStream, UTF8NoBOM))
                using (JsonWriter writer = new JsonTextWriter(tw) { Formatting = Formatting.None })
                {
                    // Stops the GZip stream from closing cryptStream when it is disposed, since
                    // cryptStream is disposed by its own using. Level 9 is the highest
                    // compression.
                    zipStream.IsStreamOwner = false;
                    zipStream.SetLevel(9);
                    retriever.Json.WriteTo(writer);
                }
                // Length is read after the inner writers are disposed and flushed, so it counts
                // all written bytes.
                Debug.Log(string.Format("EncryptAndSaveConfigForProduction, written file {0} ({1} bytes)", configName, stream.Length));
            }
        }
        catch (Exception e)
        {
            Debug.LogError("EncryptAndSaveConfigForProduction failed: " + e.Message);
        }
    }

    /// <summary>
    /// Receives whether any config source was applied.
    /// </summary>
    public delegate void ConfigApplyingFinishedDelegate(bool isSuccess);
}
