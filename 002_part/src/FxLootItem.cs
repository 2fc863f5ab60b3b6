/*
 * Represents a loot box that opens once, whether from a click, a timeout or a PvP battle ending.
 * The animator is disabled in Awake and advanced by hand in FixedUpdate, so the box animates on
 * the physics clock. Init stores the reward according to its runtime type and picks a glow sprite.
 * OpenTheBox can hand over the reward, then plays the pickup animation. Its animation events hide
 * the button, spawn the earned-item icon and finally fade the box, raise Opened and destroy it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FxLootItem : MonoBehaviour
{
	[SerializeField]
	Button button;
	[SerializeField]
	SpriteRenderer icon;
	[SerializeField]
	Animator animator;
    [SerializeField] AnimationEventHandler animationHandler;
    [SerializeField] FxEarnedItem earnedItemIcon;

    [SerializeField]
    SpriteRenderer lighting;

	float timeToAutoPick = 2f;

	PaintManager.Paint paint = PaintManager.Paint.none;
	CollectableItem item;
	CarPartId carPart;
	InGameCurrencies currency = InGameCurrencies.None;
	float started;
	bool giveItemOnOpen;
	bool isAlreadyOpened;
    int itemCount;
    int handlerCount;

	public event Action Opened = () => { };

	void Awake()
	{
	    isAlreadyOpened = false;
        started = Time.fixedTime;
		// With the animator disabled, "start_items" is only queued here; FixedUpdate's manual
		// Update calls make it advance.
		animator.enabled = false;
		animator.Play("start_items", 0, 0f);
	}

	void Start()
	{
		button.onClick.AddListener(OpenTheBox);
	}

	public void Init(object item, int itemCount, float timeToAutoPick, bool giveItemOnOpen)
	{
	    this.itemCount = itemCount;
		this.timeToAutoPick = timeToAutoPick;
		this.giveItemOnOpen = giveItemOnOpen;

		// Only one of item, carPart or paint is set; any other type leaves all three at their
		// defaults.
		if (item is CollectableItem)
		{
			this.item = (CollectableItem)item;
		}
		else if (item is CarPartId)
		{
			carPart = (CarPartId)item;
		}
		else if (item is PaintManager.Paint)
		{
			paint = (PaintManager.Paint)item;
		}

        // Paints and car parts without info keep the CommonItem glow.
        ItemType itemType = ItemType.CommonItem;

		if (this.item != null)
		{
            itemType = this.item.Type;
		}
		else if (carPart != CarPartId.None)
		{
		    CarPartsManager.CarPartInfo carPartInfo = CarPartsManager.Instance.GetCarPartInfo(carPart, true);

            if (carPartInfo != null)
                itemType = carPartInfo.Type;
		}

	    lighting.sprite = Game.Instance.LightsStorage.Get(itemType);

		if (GameController.Settings.Mode == GameController.Mode.PvP)
		{
			GameController.Instance.BattleEnded += OnBattleEnded;
		}
	}

	void OnBattleEnded()
	{
		// Unsubscribes first, so the handler runs once per box.
		GameController.Instance.BattleEnded -= OnBattleEnded;
		OpenTheBox();
	}

	void FixedUpdate()
	{
		animator.Update(Time.fixedDeltaTime);
		if (Time.fixedTime >= started + timeToAutoPick)
		{
			OpenTheBox();
		}
	}

	public void OpenTheBox()
	{
		// Clicks, the timeout check in every FixedUpdate and battle end all call here, so this
		// flag makes the rest run once.
		if (isAlreadyOpened)
		{
			return;
		}
		isAlreadyOpened = true;
		if (giveItemOnOpen)
		{
			var questReward = new QuestReward();
			questReward.Items[item] = itemCount;

			questReward.Give(
				open: false,
				showEffect: true, 
				randomSeed: DropManager.RandomSeed.Common
			);
		}
		animator.Play("start_items_pickup");
        // The handler is attached after the pickup animation starts, so only that animation's
        // events reach OnAnimationEvent.
        animationHandler.AnimationEvent = new AnimationEventHandler.AnimationEventDelegate(OnAnimationEvent);
    }

    void OnAnimationEvent()
    {
        handlerCount++;

        // Events 1 and 2 go to OnItemPickupTriggered; every later event starts the fade, so a
        // third event triggers it.
        if (handlerCount <= 2)
            OnItemPickupTriggered(handlerCount);
        else
            OnItemPickupCompleted();
    }

    // если надо делать обработку для определенных animation event-ов, то
    // увеличиваем handlerCount внутри обработчика а дальше делаем if
    void OnItemPickupTriggered(int handlerCount)
    {
        // The first event hides the button; the second spawns the earned-item icon 56 units above
        // the box icon, nudged 0.01 nearer on z.
        if (handlerCount == 1)
        {
            button.gameObject.SetActive(false);
        }
        else
        {
            var fxItem = Instantiate(earnedItemIcon);
            var position = icon.transform.position;
			position.y += 56;
			position.z += -0.01f;
            fxItem.transform.position = position;
            fxItem.ItemName = GetItemName();
            fxItem.ItemCount = itemCount;
            fxItem.CrackLifeTime = 700;
            fxItem.HidingLifeTime = 300;

			SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.DoLoot());
        }        
    }

    string GetItemName()
    {
        // Checked in order item, carPart, paint, currency; the first one set gives the name.
        if (item != null)
            return item.Id;

        if (carPart != CarPartId.None)
            return carPart.ToString();

        if (paint != PaintManager.Paint.none)
            return PaintManager.SpriteName(paint);

        if (currency != InGameCurrencies.None)
            return currency.ToString().ToLowerInvariant();

        Debug.LogError("FxLootItem: cant get sprite, loot type undefined", this);

        return string.Empty;
    }

    void OnItemPickupCompleted()
    {
        DOTween.To(() => icon.color, c => icon.color = c, new Color32(255, 255, 255, 0), 0.3f)
            .OnComplete(OnFadeCompleted);
    }

	void OnFadeCompleted()
	{
		// Opened is raised before destruction, so listeners can still read this object.
		Opened();
        Destroy(gameObject);
    }
}
