using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu of cards that swipes through Essences: the current content shows EssenceId, the left and
/// right contents its neighbours. A swipe to the next card makes the right content the current one
/// (and the previous to the left); the contents then swap sides and InitContent sets them up again.
/// </summary>
public abstract class UpgradeableMenu<T> : WindowMenu, ISwipeHandler
{
    [SerializeField]
    private UpgradeableContent<T> leftContent;

    [SerializeField]
    private UpgradeableContent<T> currentContent;

    [SerializeField]
    private UpgradeableContent<T> rightContent;

    [SerializeField]
    private Button closeButton;

    private readonly List<T> essences = new List<T>();

    public T EssenceId { get; protected set; }

    public ReservedItems<T> ReservedItems { get; protected set; }

    public bool SwipeDeny { get; protected set; }

    protected List<T> Essences
    {
        get { return essences; }
    }

    protected UpgradeableContent<T> CurrentUpgradeableContent
    {
        get { return currentContent; }
    }

    protected UpgradeableContent<T> LeftUpgradeableContent
    {
        get { return leftContent; }
    }

    protected UpgradeableContent<T> RightUpgradeableContent
    {
        get { return rightContent; }
    }

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(RaiseMenuClosed);
    }

    protected abstract void InitContent();

    /// <summary>
    /// The current content takes EssenceId; every content hands its swipes to this menu.
    /// </summary>
    protected void RefreshContent()
    {
        currentContent.EssenceId = EssenceId;
        leftContent.SwipeHandler = this;
        currentContent.SwipeHandler = this;
        rightContent.SwipeHandler = this;
    }

    /// <summary>
    /// Nothing happens past the first or the last essence.
    /// </summary>
    public void OnSwipe(bool toNext)
    {
        int index = essences.FindIndex(e => e.Equals(EssenceId));
        if (toNext ? index >= essences.Count - 1 : index <= 0)
        {
            return;
        }
        var current = currentContent;
        if (toNext)
        {
            currentContent = rightContent;
            rightContent = leftContent;
            leftContent = current;
        }
        else
        {
            currentContent = leftContent;
            leftContent = rightContent;
            rightContent = current;
        }
        InitContent();
    }
}
