/*
 * Pauses the battle and offers resume, exit-to-menu and retry buttons, with the retry buttons
 * handled by a RetryButtonsController. Show sets the pause flag, caps the frame rate through
 * FpsManager and fills the labels according to game mode. Hide clears the flag, removes the cap
 * and raises the hide event. Exiting locks the menu and runs a mode-specific coroutine that
 * records campaign progress or PvP results, then waits one frame before leaving the battle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class PauseMenu : CommonMenu
{
    [SerializeField, FormerlySerializedAs("_textLevelName")] private TextV2 textLevelName;

    [SerializeField, FormerlySerializedAs("_textLevelNumber")] private TextV2 textPaused;

    [SerializeField, FormerlySerializedAs("_buttonMenu")] private Button buttonMenu;

    [SerializeField, FormerlySerializedAs("_buttonResume")] private Button buttonResume;

    [SerializeField] private TextV2 buttonMenuText;
    [SerializeField] private TextV2 buttonResumeText;

    [SerializeField] private PrefabInstance missionComplexityText;

    [SerializeField] private PrefabInstance retryStaminaButtonHolder;
    [SerializeField] private PrefabInstance retryVideoButtonHolder;

    private RetryStaminaButton retryStaminaButton;
    private RetryVideoButton retryVideoButton;

    /// <summary>
    /// Built in Awake and subscribed in OnEnable, which Unity calls after Awake, so the controller
    /// exists before Subscribe runs.
    /// </summary>
    private RetryButtonsController retryButtonsController;

    private bool isCampaign;
    
    protected override void Awake()
    {
        base.Awake();
        buttonMenu.onClick.AddListener(OnButtonMenuClicked);
        buttonResume.onClick.AddListener(OnButtonResumeClicked);

        retryStaminaButton = retryStaminaButtonHolder.GetInstance<RetryStaminaButton>();
        retryVideoButton = retryVideoButtonHolder.GetInstance<RetryVideoButton>();
        
        retryButtonsController = new RetryButtonsController(retryStaminaButton, retryVideoButton, this);
        
        MissionInfo mission = GameController.Settings.Mission;
        
        // Side missions (IsAdditional) use the side-battle stamina cost from web config; all other
        // missions use the normal battle cost.
        int stamina = mission.IsAdditional
            ? WebConfigParams.Instance.StaminaSpendSideBattle
            : WebConfigParams.Instance.StaminaSpendBattle;

        isCampaign = GameController.Settings.Mode == GameController.Mode.Campaign;
     
        this.retryButtonsController.Init(stamina, isCampaign);
    }
    
    private void OnEnable()
    {
        retryButtonsController.Subscribe();
    }

    private void OnDisable()
    {
        retryButtonsController.Unsubscribe();
    }

    public override void Show()
    {
        base.Show();
        // Pushed under this class's name; Hide and OnDestroy pop the same key.
        FpsManager.Instance.PushFps(nameof(PauseMenu), 30);

        SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.MenuShow());
        GameController.Instance.IsBattlePaused = true;

        var mission = GameController.Settings.Mission;
        var missionId = mission.Id;

        textPaused.text = LocalizationManager.Instance.Get("gui.menu.pause.title");
        buttonMenuText.text = LocalizationManager.Instance.Get("gui.btn.menu");
        buttonResumeText.text = LocalizationManager.Instance.Get("gui.btn.resume");
        
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            this.missionComplexityText.gameObject.SetActive(false);
            // In PvP the title uses the fixed key "mission.id194" formatted with the current
            // league, and the complexity label is hidden.
            textLevelName.text = string.Format(LocalizationManager.Instance.Get("mission.id" + 194),GameController.Settings.PVPSettings.CurrentLeague);
        }
        else
        {
            textLevelName.text = LocalizationManager.Instance.Get("mission.id" + missionId);
            missionComplexityText.GetInstance<MissionComplexityText>().InitForMission(mission, MissionComplexityText.Format.BattleMenus);
        }
        

        retryButtonsController.UpdateButtons();

        // The fuel bar is shown only for non-event campaign missions, but Hide removes it for any
        // campaign mission unless the exit process has started.
        if (isCampaign && !GameController.Settings.Mission.IsEvent)
        {
            MenuManager.Instance.ShowBar(MenuManager.Bar.FuelBar);
        }
    }

    public override void Hide()
    {
        base.Hide();
        FpsManager.Instance.PopFps(nameof(PauseMenu));
        SoundManager.Instance.TryPlayOn<SoundsCommon>(m => m.MenuShow());
        GameController.Instance.IsBattlePaused = false;
        gameObject.SetActive(false);
        
        
        if (isCampaign && !GameController.Instance.ExitProcessStarted)
        {
            MenuManager.Instance.DisableBar(MenuManager.Bar.FuelBar);
        }

        RaiseHideFinished();
    }

    private void OnButtonMenuClicked()
    {
        // The menu is locked while the exit coroutine runs; Mode None starts no coroutine.
        Lock();
        

        switch (GameController.Settings.Mode)
        {
            case GameController.Mode.Campaign:
                StartCoroutine(CoExitFromCampaign());
                break;
            case GameController.Mode.PvP:
                StartCoroutine(CoExitFromPVP());
                break;
            case GameController.Mode.None:
                break;
        }

    }

    private IEnumerator CoExit()
    {
        // Waits one frame after the click before leaving the battle.
        yield return null;
        GameController.Instance.ExitFromBattle();
    }

    private IEnumerator CoExitFromPVP()
    {
        // Room results are sent only when at least one battle was won, using the newly defeated
        // user ids.
        var isAnyBattleWin = GameController.Settings.PVPSettings.WonBattles.Count >= 1;
        var isRoom = GameController.Settings.PVPSettings.CurrentMode == PVPBattleSettings.BattleMode.Room;
        
        if(isRoom && isAnyBattleWin) 
            PVPManager.Instance.EndFightRoom(GameController.Settings.PVPSettings.NewDefeatedUserIds.ToArray());

        yield return CoExit();
    }

    private IEnumerator CoExitFromCampaign()
    {
        // The base health percent is cast to int, so 57.9 is stored as 57.
        MissionsStorage.Instance.AddMissionExit(GameController.Settings.Mission.Id,
            (int) GameController.Instance.LeftTeam.Base.HealthPoints.CurrentInPercent);

        yield return CoExit();
    }

    private void OnButtonResumeClicked()
    {
        // Resume only raises MenuClosed; the pause flag is cleared in Hide, not here.
        RaiseMenuClosed();
    }

    private void OnDestroy()
    {
        // Pops the same FPS key on destroy, which covers the menu being destroyed without Hide.
        FpsManager.Instance.PopFps(nameof(PauseMenu));
    }
}
