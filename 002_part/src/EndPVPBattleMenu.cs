/*
 * Shows the PvP end-of-battle screen for two cases: a one-on-one user fight and a room fight
 * against several rivals. Each init method first hides or blanks the widgets, gives any reward and
 * reports the result to PVPManager. It then builds a DOTween sequence that reveals the text, the
 * reward panel and finally the OK button in timed steps. Localized strings are read once in Awake
 * and reused as templates by both init paths, and the OK button leaves the battle through
 * GameController.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndPVPBattleMenu : CommonMenu
{
    [SerializeField]
    TextV2 mainText;
    [SerializeField]
    TextV2 dogTagsAmountText;
    [SerializeField]
    TextV2 rewardText;
    [SerializeField]
    TextV2 defeateText;
    [SerializeField]
    TextV2 buttonOkText;
    [SerializeField]
    RectTransform dogTagPlace;
    [SerializeField]
    PrefabInstance rewardPanelInstance;
    [SerializeField]
    Button buttonOk;
    [SerializeField]
    RawImage fade;
    [SerializeField]
    CanvasGroup panelReward;
    /// <summary>
    /// Taken from rewardPanelInstance in Awake; both init methods call Set and AnimateNumbers on
    /// it, so they need Awake to have run first.
    /// </summary>
    private RewardPanel rewardPanel;

    private string victoryTextTemplate = string.Empty;
    private string loserTextTemplate = string.Empty;
    private string winsTextTemplate = string.Empty;

    /// <summary>
    /// Passed to EndFightUser; OnDestroy sets its Cancel flag and drops the reference, so its
    /// lifetime is tied to this menu.
    /// </summary>
    private PVPManager.CancellationToken token = new PVPManager.CancellationToken();

    protected override void Awake()
    {
        base.Awake();
        rewardPanel = rewardPanelInstance.GetInstance<RewardPanel>();
        buttonOk.onClick.AddListener(OnButtonOkClicked);

        rewardText.text = LocalizationManager.Instance.Get("gui.menu.pvp.endBattle.Reward");
        defeateText.text = LocalizationManager.Instance.Get("gui.menu.pvp.endBattle.Defeat");
        buttonOkText.text = LocalizationManager.Instance.Get("gui.menu.pvp.endBatte.Ok");

        victoryTextTemplate = LocalizationManager.Instance.Get("gui.menu.pvp.endBattle.Victory");
        loserTextTemplate = LocalizationManager.Instance.Get("gui.menu.pvp.endBattle.Loser");
        winsTextTemplate = LocalizationManager.Instance.Get("gui.menu.pvp.endBattle.Wins");
    }

    private void OnDestroy()
    {
        token.Cancel = true;
        token = null;
    }

    /// <summary>
    /// Only LeftTeamWon counts as a win, and every other state takes the loss branch, which gives
    /// no reward and reports nothing to PVPManager.
    /// </summary>
    public void UserFightInit(GameController.BattleStateEnum battleState, int league)
    {
        if (battleState == GameController.BattleStateEnum.LeftTeamWon)
        {
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.Star());
            defeateText.gameObject.SetActive(false);
            rewardText.gameObject.SetActive(false);
            rewardPanelInstance.gameObject.SetActive(false);
            panelReward.alpha = 0;
            buttonOk.gameObject.SetActive(false);

            mainText.text = $"{victoryTextTemplate}!";
            // A user fight shows exactly one dog tag, matching the single league reward fetched
            // below.
            dogTagsAmountText.text = "1";

            var reward = PVPRewards.Instance.GetReward(PVPRewards.RewardType.EndBattleReward, league);

            reward.Give(true);
            this.rewardPanel.Set(reward, true);
            // Only Enemies[0] is reported, so the first listed enemy is treated as the opponent.
            PVPManager.Instance.EndFightUser(GameController.Settings.PVPSettings.Enemies[0].UserId, token, () => { });
            // Timeline: at 1.0 s the reward label and panel appear and numbers start counting.
            // Join starts the 0.2 s panel fade together with that callback, so the fade ends at
            // 1.2 s and the OK button shows at about 1.7 s.
            DOTween.Sequence()
                .AppendInterval(1.0f)
                .AppendCallback(() =>
                {
                    this.rewardText.gameObject.SetActive(true);
                    rewardPanelInstance.gameObject.SetActive(true);
                    this.rewardPanel.AnimateNumbers();
                })
                .Join(panelReward.DOFade(1, 0.2f))
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    this.buttonOk.gameObject.SetActive(true);
                });
        }
        else
        {
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayBattleLose());
            mainText.gameObject.SetActive(false);
            this.rewardText.gameObject.SetActive(false);
            rewardPanelInstance.gameObject.SetActive(false);
            panelReward.alpha = 0;
            buttonOk.gameObject.SetActive(false);
            dogTagPlace.gameObject.SetActive(false);

            DOTween.Sequence()
                .AppendInterval(1.0f)
                .AppendCallback(() =>
                {
                    this.buttonOk.gameObject.SetActive(true);
                });
        }
    }

    /// <summary>
    /// Picks one of three outcomes: nobody defeated gives the loss screen; rivals defeated but all
    /// already in oldDefeated gives a win count with no dog tags; otherwise dog tags and summed
    /// rewards.
    /// </summary>
    public void RoomFightInit(List<string> oldDefeated, List<string> newDefeated, bool lastRivalDefeated, int league)
    {
        // Counts entries of newDefeated missing from oldDefeated, so old {A, B} and new {A, B, C,
        // D} gives 2. A repeated entry in newDefeated is counted each time it appears.
        int dogtagCount = 0;
        foreach (var each in newDefeated)
        {
            if (!oldDefeated.Contains(each))
            {
                dogtagCount++;
            }
        }

        // 153 of 255 is alpha 0.6, the target of the fades below. When the last rival fell, the
        // overlay starts fully dark and the fade changes nothing; otherwise it starts clear and
        // darkens over 0.6 s.
        fade.color = new Color32(0, 0, 0, (byte)(lastRivalDefeated ? 153 : 0));
        if (newDefeated.Count == 0)
        {
            dogTagPlace.gameObject.SetActive(false);
            mainText.gameObject.SetActive(false);
            this.rewardText.gameObject.SetActive(false);
            rewardPanelInstance.gameObject.SetActive(false);
            panelReward.alpha = 0;
            buttonOk.gameObject.SetActive(false);
            defeateText.text = loserTextTemplate;
            defeateText.gameObject.SetActive(false);
            DOTween.Sequence()
                .Append(fade.DOFade(0.6f, 0.6f))
                .AppendCallback(() =>
                {
                    defeateText.gameObject.SetActive(true);
                    SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayBattleLose());
                })
                .AppendInterval(1)
                .AppendCallback(() =>
                {
                    this.buttonOk.gameObject.SetActive(true);
                });
        }
        else if (dogtagCount == 0)
        {
            dogTagPlace.gameObject.SetActive(false);
            defeateText.gameObject.SetActive(false);
            this.rewardText.gameObject.SetActive(false);
            rewardPanelInstance.gameObject.SetActive(false);
            panelReward.alpha = 0;
            buttonOk.gameObject.SetActive(false);
            mainText.gameObject.SetActive(false);
            // Shows the total number defeated, not only the new ones, and stays hidden until the
            // overlay fade ends.
            mainText.text = $"{winsTextTemplate}: {newDefeated.Count}";
            PVPManager.Instance.EndFightRoom(newDefeated.ToArray());
            DOTween.Sequence()
                .Append(fade.DOFade(0.6f, 0.6f))
                .AppendCallback(() =>
                {
                    mainText.gameObject.SetActive(true);
                    SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PVPStarWithoutWin());
                })
                .AppendInterval(1)
                .AppendCallback(() =>
                {
                    this.buttonOk.gameObject.SetActive(true);
                });
        }
        else
        {
            defeateText.gameObject.SetActive(false);
            this.rewardText.gameObject.SetActive(false);
            rewardPanelInstance.gameObject.SetActive(false);
            panelReward.alpha = 0;
            buttonOk.gameObject.SetActive(false);
            mainText.gameObject.SetActive(false);
            mainText.text = $"{winsTextTemplate}: {newDefeated.Count}";
            dogTagsAmountText.text = dogtagCount.ToString();
            dogTagPlace.gameObject.SetActive(false);

            // Rewards add up once per new dog tag: with dogtagCount 3 the league reward is fetched
            // three times, summed with +=, then given once.
            var reward = new QuestReward();
            for(var i = 0; i < dogtagCount; i++)
            {
                var battleReward = PVPRewards.Instance.GetReward(PVPRewards.RewardType.EndBattleReward, league);

                reward += battleReward;
            }
            
            reward.Give(true);

            this.rewardPanel.Set(reward, true);
            PVPManager.Instance.EndFightRoom(newDefeated.ToArray());
            // Timeline: the overlay darkens from 0 to 0.6 s, the dog tags and win count appear at
            // 0.6 s, the reward panel fades in from 1.6 to 1.8 s, and OK shows at 2.3 s.
            Sequence sequence = DOTween.Sequence()
                .Append(fade.DOFade(0.6f, 0.6f))
                .AppendCallback(() =>
                {
                    dogTagPlace.gameObject.SetActive(true);
                    mainText.gameObject.SetActive(true);
                })
                .AppendInterval(1)
                .AppendCallback(() =>
                {
                    this.rewardText.gameObject.SetActive(true);
                    rewardPanelInstance.gameObject.SetActive(true);
                    this.rewardPanel.AnimateNumbers();
                })
                .Join(panelReward.DOFade(1, 0.2f))
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    this.buttonOk.gameObject.SetActive(true);
                });
            // Inserted at an absolute 0.4 s, so the star sound plays while the overlay is still
            // fading.
            sequence.InsertCallback(0.4f, () => SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.Star()));
        }
    }

    void OnButtonOkClicked()
    {
        GameController.Instance.ExitFromBattle();
    }
}
