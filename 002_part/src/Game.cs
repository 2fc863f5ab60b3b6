using System;
using System.Collections.Generic;
using Plugins;
using SaveGame;
using UnityEngine;

/// <summary>
/// The persistent object of the game: it starts the game's services once, runs what other threads
/// hand to the main thread, and tells the game about frames, pauses and quitting; the user data is
/// saved when the app goes to the background and when it quits.
/// </summary>
public class Game : MonoBehaviour
{
    private readonly Queue<Action> mainThreadActions = new Queue<Action>();

    public event Action Updated = delegate { };
    public event Action ApplicationPaused = delegate { };
    public event Action ApplicationResumed = delegate { };
    public event Action ApplicationQuitting = delegate { };
    public event Action<SceneController> SceneControllerChanged = delegate { };

    private SceneController sceneController;

    [SerializeField]
    private LightsStorage lightsStorage;

    public static Game Instance { get; private set; }

    /// <summary>
    /// A release build.
    /// </summary>
    public static bool IsProduction
    {
        get { return !Debug.isDebugBuild; }
    }

    /// <summary>
    /// A development build installed from the store: a test of the release, on its servers.
    /// </summary>
    public static bool IsProductionTesting
    {
        get { return Debug.isDebugBuild && IsAppStore; }
    }

    /// <summary>
    /// A build installed from the store.
    /// </summary>
    public static bool IsAppStore
    {
        get { return Application.installMode == ApplicationInstallMode.Store; }
    }

    /// <summary>
    /// A build changed after it was made.
    /// </summary>
    public static bool IsModified
    {
        get { return !Application.genuine; }
    }

    /// <summary>
    /// The version as the config files name it: its first two numbers ("1.4" of "1.4.2").
    /// </summary>
    public static string ApplicationVersionShort
    {
        get { return string.Join(".", Application.version.Split('.'), 0, Math.Min(2, Application.version.Split('.').Length)); }
    }

    public static string ApplicationVersionLong
    {
        get { return Application.version; }
    }

    /// <summary>
    /// The time now, in ticks, for the logs.
    /// </summary>
    public static long Ticks
    {
        get { return DateTime.Now.Ticks; }
    }

    public bool IsPaused { get; private set; }

    public IOSMyAppController IOSMyAppController { get; private set; }

    public IOSBackgroundTasks IOSBackgroundTasks { get; private set; }

    /// <summary>
    /// The light behind loot of each item type.
    /// </summary>
    public LightsStorage LightsStorage
    {
        get { return lightsStorage; }
    }

    /// <summary>
    /// The loaded scene's controller.
    /// </summary>
    public SceneController SceneController
    {
        get { return sceneController; }
        set
        {
            sceneController = value;
            SceneControllerChanged(value);
        }
    }

    private void Awake()
    {
        // The boot scene can be loaded again; only the first Game lives on.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSMyAppController = new IOSMyAppController(BeginInvokeOnMainThread);
            IOSBackgroundTasks = new IOSBackgroundTasks();
        }

        Amazon.UnityInitializer.AttachToGameObject(gameObject);
        SaveGameService.Instance.Register(Settings.Instance);
        SaveGameService.Instance.Register(PVPServerPasswordHandler.Instance);
        SaveGameService.Instance.Register(MissionsStorage.Instance);
        SaveGameService.Instance.Register(SyncManager.Instance);
        SaveGameService.Instance.Register(AWSCognito.Instance);
        SaveGameService.Instance.Register(RankStorage.Instance);
        SaveGameService.Instance.Register(ItemStorage.Instance);
        SaveGameService.Instance.Register(UnitUpgradeManager.Instance);
        SaveGameService.Instance.Register(MoneyManager.Instance);
        SaveGameService.Instance.Register(UnitsManager.Instance);
        SaveGameService.Instance.Register(Shop.Instance);
        SaveGameService.Instance.Register(SellerManager.Instance);
        SaveGameService.Instance.Register(PVPScheduler.Instance);
        SaveGameService.Instance.Register(WeeklyEventManager.Instance);
        SaveGameService.Instance.Register(SetManager.Instance);
        SaveGameService.Instance.Register(StaminaManager.Instance);
        SaveGameService.Instance.Register(Analytics.Instance);
        SaveGameService.Instance.Register(PVPManager.Instance);
        SaveGameService.Instance.Register(PaintManager.Instance);
        SaveGameService.Instance.Register(CarPartsManager.Instance);
        Settings.Instance.Init();
        SyncManager.Instance.Init();
        PVPServerPasswordHandler.Instance.Init();
        PVPServer.Instance.Init();
        MissionsStorage.Instance.Init();
        PVPScheduler.Instance.Init();
        WeeklyEventManager.Instance.Init();
        // Before any config is applied: their readers fill the reward tables made here.
        Shop.Instance.Init();
        SellerManager.Instance.Init();
        AdBreakManager.Instance.Init(new UnityAds.UnityAdsAndroid(BeginInvokeOnMainThread));
        Analytics.Instance.Init();
        PaintManager.Instance.Init();
    }

    /// <summary>
    /// The boot: the config and the server date load, then the save.
    /// </summary>
    private void Start()
    {
        ConfigAndDateLoader.Instance.BeginLoading(null, null);
    }

    /// <summary>
    /// Runs the action on the main thread in the next frame; callable from any thread.
    /// </summary>
    public void BeginInvokeOnMainThread(Action action)
    {
        lock (mainThreadActions)
        {
            mainThreadActions.Enqueue(action);
        }
    }

    private void Update()
    {
        while (true)
        {
            Action action;
            lock (mainThreadActions)
            {
                if (mainThreadActions.Count == 0)
                {
                    break;
                }
                action = mainThreadActions.Dequeue();
            }
            action();
        }
        Updated();
    }

    private void OnApplicationPause(bool paused)
    {
        IsPaused = paused;
        if (paused)
        {
            SaveGameService.Instance.SaveUserData("Application paused");
            ApplicationPaused();
        }
        else
        {
            ApplicationResumed();
        }
    }

    private void OnApplicationQuit()
    {
        SaveGameService.Instance.SaveUserData("Application quit");
        ApplicationQuitting();
    }
}
