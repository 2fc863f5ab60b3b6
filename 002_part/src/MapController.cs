using UnityEngine;

/// <summary>
/// The map scene's controller.
/// </summary>
public class MapController : SceneController
{
    /// <summary>
    /// Set by the first map scene of the app's run.
    /// </summary>
    private static bool wasStarted;

    [SerializeField]
    private Camera blackCamera;

    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    private Canvas canvasHUD;

    [SerializeField]
    private Canvas canvasDebug;

    [SerializeField]
    private Transform mapGUI;

    [SerializeField]
    private MapViewer mapViewer;

    [SerializeField]
    private MapPresenter presenter;

    [SerializeField]
    private BalloonMsgManager balloonMsgManager;

    public static MapController Instance { get; private set; }

    /// <summary>
    /// The first map of the app's run, the one shown after the boot.
    /// </summary>
    public bool IsFirstStart { get; private set; }

    /// <summary>
    /// Covers the screen while the map is not ready.
    /// </summary>
    public Camera BlackCamera
    {
        get { return blackCamera; }
    }

    public Camera MainCamera
    {
        get { return mainCamera; }
    }

    public Canvas CanvasHUD
    {
        get { return canvasHUD; }
    }

    public Canvas CanvasDebug
    {
        get { return canvasDebug; }
    }

    /// <summary>
    /// The parent of the map's tile views.
    /// </summary>
    public Transform MapGUI
    {
        get { return mapGUI; }
    }

    public MapViewer MapViewer
    {
        get { return mapViewer; }
    }

    public MapPresenter Presenter
    {
        get { return presenter; }
    }

    public BalloonMsgManager BalloonMsgManager
    {
        get { return balloonMsgManager; }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        IsFirstStart = !wasStarted;
        wasStarted = true;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// A fullscreen menu turns the map's camera off while it shows.
    /// </summary>
    public void ShowLoadScreen()
    {
        blackCamera.enabled = true;
        SceneSwitcher.Instance.LoadScene("Map", null, true);
    }

    public void ToggleMainCamera(bool on)
    {
        mainCamera.enabled = on;
    }

    /// <summary>
    /// Leaves the map for a PVP battle against the rivals' decks.
    /// </summary>
    public void LoadPvP(PVPBattleSettings settings)
    {
        Debug.Log("MapController.LoadPvP: " + settings.CurrentMode + ", league " + settings.CurrentLeague);
        GameController.Settings = new GameController.BattleSettings { Mission = MissionsStorage.Instance.GetMission(PVPManager.PVPMissionId), Mode = GameController.Mode.PvP, PVPSettings = settings };
        SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.PVPStartButton());
        SceneSwitcher.Instance.LoadScene("Battle", null, false);
    }

    /// <summary>
    /// Leaves the map for the mission's battle.
    /// </summary>
    public void LoadBattle(MissionInfo mission)
    {
        Debug.Log("MapController.LoadBattle: mission " + mission.Id);
        GameController.Settings = new GameController.BattleSettings { Mission = mission, Mode = GameController.Mode.Campaign };
        SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.StartMission());
        SceneSwitcher.Instance.LoadScene("Battle", null, false);
    }
}
