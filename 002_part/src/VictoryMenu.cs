/*
 * Runs the campaign victory screen. Init works out the star count from the human base's health and
 * may add a link hint. Show builds the full reward from the mission, the extra-car bonus and the
 * battle loot, then starts a coroutine timeline: stars drop one by one with sound and shake, the
 * reward panel fades in and counts up, and an optional video-reward panel and the OK button
 * follow. Show can run only once per instance, because a second call finds currentReward already
 * set and throws.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VictoryMenu : CommonMenu
{
    [SerializeField]
    RectTransform content;

    [SerializeField]
    RawImage fade;

    [SerializeField]
    List<GameObject> stars;

    [SerializeField]
    TextV2 textSafe;

    [SerializeField]
    TextV2 textVictory;

    [SerializeField]
    TextV2 textLevelName;

    [SerializeField]
    CanvasGroup panelReward; 

    [SerializeField]
    Button buttonOk;
    
    [SerializeField]
    TextV2 textButtonOk;

    [SerializeField]
    PrefabInstance rewardPanelInstance;

    [SerializeField]
    PrefabInstance missionComplexityText;

    [SerializeField]
    TextV2 textAward;

    [SerializeField]
    VictoryVideoRewardPanel victoryVideoRewardPanel;

    [SerializeField] private VictoryMenuDebugRewards debugRewardsPrefab;

    [SerializeField] private RectTransform linkHintHolder;
    [SerializeField] private LinkHint linkMenuPrefab;

    private int starCount;

    private RewardPanel rewardPanel;

    /// <summary>
    /// Items of the combined reward, handed to PutItemMenu when the info toggle is switched on.
    /// </summary>
    private Dictionary<CollectableItem, int> items;

    private QuestReward currentReward;
    private Vector3 menuInitialPosition;
    private ShakeAnimation shakeAnimation;


    protected override void Awake()
    {
        base.Awake();
        
        buttonOk.onClick.AddListener(OnButtonOkClicked);

        menuInitialPosition = content.localPosition;

        // The debug reward text object is created only outside production and only when the local
        // debug setting is on.
        if (!Game.IsProduction && Settings.Instance.LocalSave.VictoryMenuDebugRewards)
        {
            Instantiate(debugRewardsPrefab, transform, false);
        }

    }

    public void Init()
    {
        // Must run before Show, because CoAnimations reveals exactly this many stars, indexing
        // stars[i]; the count must not exceed the stars list.
        starCount = MissionsStorage.Instance.GetStarCountForBusHP(GameController.Instance.HumanBase.HealthPoints, GameController.Settings.Mission);

        var hint = TipsManager.Instance.GetNextLinkHint(LinkHint.HintCategory.victory);

        if(hint != null)
        {
            var link = Instantiate(linkMenuPrefab, linkHintHolder, false);
            link.Init(hint.HintDataType);
        }
    }

    public override void Show()
    {
        base.ShowTime = 0.6f;
        base.Show();

        GameController.Instance.UnitRegister.UnregisterUnit(GameController.Instance.LeftTeam.Base);

        int firepointLeft = (int)GameController.Instance.LeftTeam.Base.HealthPoints.CurrentInPercent;

        textVictory.text = LocalizationManager.Instance.Get("gui.menu.victory");
        textSafe.text = string.Format(LocalizationManager.Instance.Get("gui.menu.victory.save"), firepointLeft);

        textAward.text = LocalizationManager.Instance.Get("quest.reward");

        var mission = GameController.Settings.Mission;
        var data = MissionsStorage.Instance.GetMissionData(mission.Id, true);

        QuestReward reward;

        // firstWin is true only when the stored win count is exactly 1, and it selects the
        // first-win reward.
        bool firstWin = data.Wins == 1;

        reward = mission.GetReward(firstWin);

        textLevelName.text = LocalizationManager.Instance.Get("mission.id" + mission.Id);

        missionComplexityText.GetInstance<MissionComplexityText>().InitForMission(mission, MissionComplexityText.Format.BattleMenus);

        if (currentReward != null)
        {
            throw new System.Exception();
        }

        currentReward = reward;
        
        if (ExtraCarsManager.Instance.NeedExtraCarReward)
        {
            MissionsStorage.Instance.NeedGiveExtraCarReward = true;

            var exReward = QuestReward.Parse(mission.ExtraCarInfo.ExtraReward);

            // QuestReward supports +=, so the extra-car and loot rewards merge into the one reward
            // shown on the panel.
            currentReward += exReward;
        }

        var rewardItems = GameController.Instance.BattleLoot.ActualMissionItemsReward;

        currentReward += rewardItems.Reward;

        rewardItems.SaveItemIndicesToGiveAfterMission(data);

        if (rewardPanel == null)
        {
            rewardPanel = rewardPanelInstance.GetInstance<RewardPanel>();
        }

        rewardPanel.Set(currentReward, true);
        // Subscribed only here, and Show runs once per instance, so the handler is attached once.
        rewardPanel.ToggleInfoClicked += OnToggleBoxesInfoClicked;

        items = currentReward.Items;

        victoryVideoRewardPanel.Init(rewardPanel);
        textButtonOk.text = LocalizationManager.Instance.Get("gui.btn.ok");
        HideElements();
        StartCoroutine(CoAnimations());
    }

    public override void Hide()
    {
        base.Hide();
        gameObject.SetActive(false);
        RaiseHideFinished();
    }

    void HideElements()
    {
        foreach (var star in stars)
        {
            star.SetActive(false);
        }

        panelReward.alpha = 0;
        victoryVideoRewardPanel.gameObject.SetActive(false);
        buttonOk.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example with 3 stars: the first star waits 0.8 s, and each star takes 0.4 s (sound at +0.1,
    /// appear and shake at +0.2, then a 0.2 pause). The stars finish at 2.0 s, and the reward panel
    /// fades in at 2.4 s.
    /// </summary>
    IEnumerator CoAnimations()
    {
        fade.color = new Color(0, 0, 0, 0);
        fade.DOFade(0.6f, base.ShowTime);

        yield return new WaitForSeconds(0.8f);

        for (int i = 0; i < starCount; i++)
        {
            yield return new WaitForSeconds(.1f);
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.Star());
            yield return new WaitForSeconds(.1f);
            stars[i].SetActive(true);
            OnStarLanded();

            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.4f);

        panelReward.DOFade(1, 0.2f);

        rewardPanel.AnimateNumbers(OnRewardPanelAnimationCompleted);
    }

    void OnStarLanded()
    {
        if (shakeAnimation == null)
        {
            shakeAnimation = new ShakeAnimation();
        }

        shakeAnimation.Shake(content, menuInitialPosition, 1);
        GameController.Instance.CameraController.ShakeOnBulletShot();
    }

    void OnRewardPanelAnimationCompleted()
    {
        StartCoroutine(CoOnRewardPanelAnimationCompleted());
    }

    /// <summary>
    /// Waits 0.5 s, shows the video panel plus another 0.5 s if it can, then fades OK in over 0.2
    /// s; the button needs a CanvasGroup.
    /// </summary>
    IEnumerator CoOnRewardPanelAnimationCompleted()
    {
        yield return new WaitForSeconds(0.5f);

        if (victoryVideoRewardPanel.CanShow)
        {
            victoryVideoRewardPanel.Show();
            yield return new WaitForSeconds(0.5f);
        }

        buttonOk.gameObject.SetActive(true);
        CanvasGroup buttonGroup = buttonOk.GetComponent<CanvasGroup>();
        buttonGroup.alpha = 0;
        buttonGroup.DOFade(1, 0.2f);
    }

    void OnButtonOkClicked()
    {
        Lock();
        
        GameController.Instance.ExitFromBattle();
    }

    void OnToggleBoxesInfoClicked(Toggle toggle)
    {
        if (rewardPanel == null)
        {
            throw new System.Exception("ToggleBoxesClicked, but reward panel = null at VictoryMenu");
        }

        if (!toggle.isOn)
        {
            return;
        }

        MenuManager.Instance.Present<PutItemMenu>(m =>
        {
            var toggleRectTr = (RectTransform)toggle.transform;

            // The arrow sits at the toggle's position in the item menu's local space, moved right
            // by half its width, so a 120-wide toggle shifts it 60 units.
            var arrowPosition = m.transform.InverseTransformPoint(toggle.transform.position) + toggleRectTr.sizeDelta.x / 2f * Vector3.right;

            var options = new PutItemMenuOptions();
            options.SetItems(items, m.ItemsHolder);
            options.ArrowPosition = arrowPosition;
            m.Init(options);
            m.MenuClosed += OnBoxesInfoMenuClosed;
        });
    }

    void OnBoxesInfoMenuClosed(CommonMenu menu, CloseOptions options)
    {
        ((PutItemMenu)menu).MenuClosed -= OnBoxesInfoMenuClosed;
        // Turning the toggle off lets the next click switch it on and open the menu again; the
        // handler is removed first, so it runs once per opened menu.
        rewardPanel.ToggleInfo.isOn = false;
    }

}
