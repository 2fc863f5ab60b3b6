/*
 * Awake makes the close button close the menu; Init moves the arrow to the given local position
 * and adds one text view for each item.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup of items with their counts, its arrow pointing at what opened it.
/// </summary>
public class PutItemMenu : WindowMenu
{
    [SerializeField] private RectTransform itemsHolder;
    [SerializeField] private RectTransform arrow;
    [SerializeField] private TextV2 itemPrefab;
    [SerializeField] private Button closeButton;

    public RectTransform ItemsHolder
    {
        get { return itemsHolder; }
    }

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(RaiseMenuClosed);
    }

    public void Init(PutItemMenuOptions options)
    {
        arrow.localPosition = options.ArrowPosition;
        foreach (var item in options.Items)
        {
            // Views go under the options' holder, not under itemsHolder; a count of 3 reads as the
            // localized name followed by " x3".
            var text = Instantiate(itemPrefab, options.ItemsHolder, false);
            text.text = LocalizationManager.Instance.Get("item." + item.Key.Id) + " x" + item.Value;
        }
    }
}
