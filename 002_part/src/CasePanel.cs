/*
 * Shows one shop box type. Init sets the type, title, title colour and large sprite, and on its
 * first call builds the reward panel with guaranteed rewards plus random common items. The open
 * button and pack-count badge follow the shop's unopened-pack count through an event subscription
 * that exists only while the panel is enabled and has a type. The info toggle spawns a balloon
 * with box info and reports the click to the owner through ToggleInfoClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class CasePanel : MonoBehaviour {
    [SerializeField]
    private GreenButton buttonOpen;
    [SerializeField]
    private TextV2 textButtonOpen;
    [SerializeField]
    private Image imageCase;
    [SerializeField]
    private Image imageNotifHasPacks;
    [SerializeField]
    private TextV2 textPacksCount;
    [SerializeField]
    private TextV2 textTitle;
    [SerializeField]
    private TextV2 textContains;
    [SerializeField]
    private PrefabInstance rewardPanelInstance;
    [SerializeField]
    private SpriteHolder spriteHolderShopBoxesBig;

    private RewardPanel rewardPanel;

    private bool isSubbed;

    private BalloonMessage balloonMessage;

    /// <summary>
    /// Count acts as "no type yet"; Sub refuses to subscribe while boxType holds it.
    /// </summary>
    private Shop.Box boxType = Shop.Box.Count;

    public Image ImageBox { get { return imageCase; } }

    public Action ButtonOpenClicked
    {
        get;
        set;
    }

    public Action<CasePanel> ToggleInfoClicked
    {
        get;
        set;
    }

    public Shop.Box BoxType
    {
        get { return this.boxType; }
    }

    private void Awake()
    {
        // The listener reads the property at click time, so the handler can be assigned after
        // Awake.
        buttonOpen.onClick.AddListener(() => ButtonOpenClicked());

        textButtonOpen.text = LocalizationManager.Instance.Get("gui.btn.open");
        textContains.text = LocalizationManager.Instance.Get("contains");
    }

    /// <summary>
    /// Unsub runs before the type changes so the old subscription is removed, and Sub runs after to
    /// refresh the count for the new type. The reward panel is built only on the first call, so
    /// later calls keep its contents.
    /// </summary>
    public void Init(Shop.Box boxType)
    {
        Unsub();

        this.boxType = boxType;

        Sub();

        textTitle.text = LocalizationManager.Instance.Get("shopbox." + boxType.ToString().ToLowerInvariant());
        // The legendary box title is yellow; every other box title is white.
        textTitle.color = boxType == Shop.Box.LegBox ? new Color32(255, 242, 0, 255) : new Color32(255, 255, 255, 255);

        if (rewardPanel == null)
        {
            rewardPanel = rewardPanelInstance.GetInstance<RewardPanel>();
            InitRewardPanel(boxType, rewardPanel, true);
            rewardPanel.ToggleInfoClicked += OnToggleInfoClicked;
        }

        imageCase.sprite = spriteHolderShopBoxesBig.GetSprite("box_" + boxType);
        imageCase.SetNativeSize();
    }

    void OnEnable()
    {
        Sub();
    }

    void OnDisable()
    {
        Unsub();
        CloseAllBalloons();
    }

    private void OnAssistantPacksCountChanged()
    {
        UpdateOpenButton();
    }

    /// <summary>
    /// Needs a type and an enabled component. isSubbed prevents a double subscription when both
    /// OnEnable and Init call this, and the button is refreshed as soon as the subscription is
    /// made.
    /// </summary>
    private void Sub()
    {
        if (boxType == Shop.Box.Count || !enabled)
            return;

        if (!isSubbed)
        {
            isSubbed = true;
            Shop.Instance.AssistantPacksCountChanged += OnAssistantPacksCountChanged;
            OnAssistantPacksCountChanged();
        }
    }

    private void Unsub()
    {
        if (isSubbed)
        {
            Shop.Instance.AssistantPacksCountChanged -= OnAssistantPacksCountChanged;
            isSubbed = false;
        }
    }

    /// <summary>
    /// With zero packs, the button's MaterialGroupReplacer is enabled, the badge is hidden and the
    /// glow is off; any positive count reverses all three.
    /// </summary>
    private void UpdateOpenButton()
    {
        int count = Shop.Instance.GetUnopenedAssistantPacksCount(this.boxType);

        bool hasPacks = count > 0;

        buttonOpen.GetComponent<MaterialGroupReplacer>().enabled = !hasPacks;
        imageNotifHasPacks.gameObject.SetActive(hasPacks);

        textPacksCount.text = count.ToString();

        buttonOpen.RequireGlow = hasPacks;
    }

    /// <summary>
    /// A balloon opens only when none exists and the toggle turns on; closing the balloon turns the
    /// toggle back off. The balloon ignores layout and is moved under the panel's grandparent,
    /// keeping its world position. The owner is notified only when the toggle turns on.
    /// </summary>
    private void OnToggleInfoClicked(Toggle toggle)
    {
        if ((balloonMessage == null) && toggle.isOn)
        {
            string textKey = "shop.boxInfo." + boxType.ToString();
            string text = LocalizationManager.Instance.Get(textKey);

            this.balloonMessage = MapController.Instance.BalloonMsgManager.SpawnBalloon(text, rewardPanel.ToggleInfo.transform, Corners.CornerType.bottom, true, 3f);
            this.balloonMessage.Closed += () =>
            {
                if ((rewardPanel != null) && (rewardPanel.ToggleInfo != null))
                {
                    rewardPanel.ToggleInfo.isOn = false;
                }
            };

            this.balloonMessage.GetOrAddComponent<LayoutElement>().ignoreLayout = true;
            this.balloonMessage.transform.SetParent(transform.parent.parent, true);
        }
        else if ((balloonMessage != null) && !toggle.isOn)
        {
            CloseAllBalloons();
        }

        if (toggle.isOn)
        {
            ToggleInfoClicked(this);
        }
    }

    public void CloseAllBalloons()
    {
        if (balloonMessage != null)
        {
            balloonMessage.Close();
            balloonMessage = null;
        }
    }

    /// <summary>
    /// Each guaranteed element uses up one chest from the pack count, and the chests left over
    /// become one random element of common items. For example, 5 chests with 2 guaranteed leaves 3
    /// random common items. When there are at least as many guaranteed elements as chests, no
    /// random part is added.
    /// </summary>
    private void InitRewardPanel(Shop.Box boxType, RewardPanel panel, bool showInfoButton)
    {
        var possibleRewards = Shop.Instance.GetBoxRewards(boxType);
        int chestCount = Shop.Instance.GetChestCountInBoxPack(boxType);

        var guaranteedPack = new QuestReward();
        foreach (var guaranteedElement in possibleRewards.Data.Where(d => d.Guaranteed))
        {
            guaranteedPack += guaranteedElement.Reward;
            chestCount--;
        }

        var chestPack = new QuestReward();
        if (chestCount > 0)
        {
            var randomElement = new QuestReward.RandomElement()
            {
                Count = chestCount,
                ItemCategory = QuestReward.RandomElement.Category.Item,
                AvailableTypes = new HashSet<ItemType>()
                {
                    ItemType.CommonItem
                }
            };
            randomElement.AddTo(chestPack.RandomItems);
        }

        QuestReward res = guaranteedPack + chestPack;

        panel.Set(res);
    }
}
