/*
 * Plays the opening of a shop box and hands out its reward chests. Init sets the box type, which
 * must happen before Show because that type also picks the animator state, the reward seed and the
 * chest count. Show resets the flags, turns off the main map camera and runs a tween in which the
 * closed case rises, drops, grows and the background fades in. When the tween ends, an animated
 * open case takes its place. That animation's event posts the achievement, saves, spawns an
 * explosion, uses up one unopened pack and spawns the chests. The close button works only after
 * chestPlace reports that all chests are open. Closing turns the camera back on, sends the rewards
 * and fades the menu out before raising MenuClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AssistantPackOpenMenu : CommonMenu {

    private const float FadeDuration = 0.25f;
    [SerializeField] private Image background;
    [SerializeField] private Image backgroundGradient;
    [SerializeField] private Image imageClosedCase;
    [SerializeField] private Animator animatorOpenedCase;
    [SerializeField] private PrefabInstance chestPlaceInstance;
    [SerializeField] private FlyingMoneyExplosion prefabExplosion;
    [SerializeField] private SpriteHolder spriteHolderShopBoxesBig;

    /// <summary>
    /// Captured once in Awake, so every Show starts the case from the same spot.
    /// </summary>
    private Vector3 imageCaseInitialPos;
    private bool allChestsOpened;
    private bool isClosingMenu;
    private AnimationEventHandler animatorOpenedCaseHandler;
    private ChestPlace chestPlace;
    private Shop.Box boxType;

    protected override void Awake() {
        base.Awake();
        FullscreenCloseButtonClicked.AddListener(OnFullscreenCloseButtonClicked);
        imageCaseInitialPos = imageClosedCase.transform.localPosition;
        animatorOpenedCaseHandler = animatorOpenedCase.GetComponent<AnimationEventHandler>();
        chestPlace = chestPlaceInstance.GetInstance<ChestPlace>();
    }

    public override void Show() {
        base.Show();
        // Needed because DoCloseMenu fades this CanvasGroup to zero.
        GetComponent<CanvasGroup>().alpha = 1f;
        allChestsOpened = false;
        isClosingMenu = false;
        MapController.Instance.ToggleMainCamera(false);
        Animate();
    }

    /// <summary>
    /// Hides at once, with no animation, and reports the hide as finished straight away.
    /// </summary>
    public override void Hide() {
        base.Hide();
        gameObject.SetActive(false);
        RaiseHideFinished();
    }

    private void OnEnable() {
        chestPlace.AllChestsOpened += OnAllChestsOpened;
        animatorOpenedCaseHandler.AnimationEvent += OnOpenCaseAnimationFinished;
    }

    private void OnDisable() {
        if (chestPlace != null) {
            chestPlace.AllChestsOpened -= OnAllChestsOpened;
        }
        animatorOpenedCaseHandler.AnimationEvent -= OnOpenCaseAnimationFinished;
    }

    public void Init(Shop.Box boxType) {
        this.boxType = boxType;
        imageClosedCase.sprite = spriteHolderShopBoxesBig.GetSprite("box_" + boxType);
        imageClosedCase.SetNativeSize();
    }

    private void Animate() {
        background.color = Colors.TransparantWhite;
        backgroundGradient.color = Colors.TransparantWhite;
        imageClosedCase.gameObject.SetActive(true);
        imageClosedCase.transform.localPosition = imageCaseInitialPos;
        imageClosedCase.transform.localScale = Vector3.one;
        animatorOpenedCase.gameObject.SetActive(false);
        animatorOpenedCase.GetComponent<Image>().color = Color.white;

        // The high frame rate is popped under the same key in OnKill. DOTween kills a finished
        // tween by default, so the pop also runs after normal completion.
        FpsManager.Instance.PushHighFps(GetType().Name + "_Animate");
        // Timing: the case rises for 0.25s, then drops for 0.2s to 80 units above the open case,
        // ending at 0.45s. Scaling to 2x and the horizontal move run in parallel for 0.45s from 0.
        // The fall sound plays at 0.4s.
        DOTween.Sequence()
            .Append(imageClosedCase.transform.DOLocalMoveY(imageCaseInitialPos.y + 120f, FadeDuration).SetEase(Ease.OutQuad))
            .Append(imageClosedCase.transform.DOLocalMoveY(animatorOpenedCase.transform.localPosition.y + 80f, 0.2f).SetEase(Ease.InQuad)).InsertCallback(0.400f, PlaySoundChestFall)
            .Insert(0f, imageClosedCase.transform.DOScale(2f, 0.45f))
            .Insert(0f, imageClosedCase.transform.DOLocalMoveX(animatorOpenedCase.transform.localPosition.x, 0.45f))
            .Insert(0f, background.DOFade(1f, FadeDuration))
            .Insert(0f, backgroundGradient.DOFade(1f, FadeDuration))
            .OnComplete(OnSequenceCompleted)
            .OnKill(() => {
                FpsManager.Instance.PopFps(GetType().Name + "_Animate");
            });
    }

    private void PlaySoundChestFall() {
        SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.PlayChestFall());
    }

    private void OnSequenceCompleted() {
        imageClosedCase.gameObject.SetActive(false);
        animatorOpenedCase.gameObject.SetActive(true);
        // The state name is built from the box type, for example "CaseOpen_LegBox", and plays from
        // its start on layer 0.
        animatorOpenedCase.Play("CaseOpen_" + boxType, 0, 0f);
    }

    private void OnOpenCaseAnimationFinished() {
        AchievementService.Instance.Post(Achievement.OpenMilitaryPack, 1);
        SaveGame.SaveGameService.Instance.SaveUserData("AssistantPackOpenMenu.CoPlayAnimations", SaveGame.SaveGameService.SaveMode.LocalAndServer, false);
        PlayExplosion();
        StartCoroutine(CoAnimateChestPlace());
        StartCoroutine(CoFadeCase());
    }

    private void PlayExplosion() {
        FlyingMoneyExplosion explosion = Instantiate(prefabExplosion);
        explosion.gameObject.SetActive(true);
        explosion.transform.SetParent(transform, false);
        explosion.transform.localPosition = new Vector3(0, -110f, 0);
    }

    /// <summary>
    /// Only these two box types have a seed; any other type throws.
    /// </summary>
    private DropManager.RandomSeed GetBoxSeed() {
        switch (boxType) {
            case Shop.Box.Shop_Box1:
                return DropManager.RandomSeed.PackRewards;
                case Shop.Box.LegBox:
                return DropManager.RandomSeed.LegBoxRewards;
            default:
                throw new Exception();
        }
    }

    private IEnumerator CoAnimateChestPlace() {
        yield return new WaitForSeconds(0.1f);
        // With no unopened pack of this type left, no chests are spawned and the pack count stays
        // as it is. Otherwise one pack is used up before its rewards are rolled.
        if (Shop.Instance.GetUnopenedAssistantPacksCount(boxType) > 0) {
            Shop.Instance.AddUnopenedPack(boxType, -1);
            chestPlace.gameObject.SetActive(true);
            DropManager.RandomSeed seed = GetBoxSeed();
            PossibleRewards rewards = Shop.Instance.GetBoxRewards(boxType);
            int chestCount = Shop.Instance.GetChestCountInBoxPack(boxType);
            // chestCount reward configs are rolled with the box's seed, then resolved into
            // concrete rewards using the same seed.
            List<PossibleRewards.ConfigData> rewardConfigs = rewards.GenerateList(chestCount, seed);
            List<QuestReward> finalRewards = rewards.Resolve(rewardConfigs, seed);
            chestPlace.Prepare();
            chestPlace.AnimateChestsMove = true;
            chestPlace.GiveRewardAndSpawnChests(finalRewards, ChestPlace.GetChestPositions(chestCount), seed);
        }
    }

    private IEnumerator CoFadeCase() {
        yield return new WaitForSeconds(0.3f);
        animatorOpenedCase.GetComponent<Image>().DOFade(0.4f, 0.3f);
    }

    private void OnAllChestsOpened() {
        allChestsOpened = true;
    }

    private void OnFullscreenCloseButtonClicked() {
        if (allChestsOpened) {
            DoCloseMenu();
        }
    }

    private void DoCloseMenu() {
        // Stops repeated close clicks during the fade from sending the rewards again.
        if (isClosingMenu) {
            return;
        }
        isClosingMenu = true;

        MapController.Instance.ToggleMainCamera(true);
        chestPlace.SendAllRewards(false);
        // The delay grows with the chest count: four chests give a 0.6s wait and then a 0.25s
        // fade.
        GetComponent<CanvasGroup>().DOFade(0, FadeDuration).SetDelay(0.15f * Shop.Instance.GetChestCountInBoxPack(boxType))
            .OnComplete(RaiseMenuClosed);
    }
}
