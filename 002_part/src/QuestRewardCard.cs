using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop card: the pack's image, what it gives, its price and the buy button. Its refresher
/// fills it and buys the pack.
/// </summary>
public class QuestRewardCard : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private TextV2 textReward;
    [SerializeField]
    private TextV2 textPrice;
    [SerializeField]
    private CostNameplate costNameplate;
    [SerializeField]
    private Button buttonBuy;

    public Image Image
    {
        get { return image; }
    }

    public TextV2 TextReward
    {
        get { return textReward; }
    }

    /// <summary>
    /// The store price of a pack sold for money.
    /// </summary>
    public TextV2 TextPrice
    {
        get { return textPrice; }
    }

    /// <summary>
    /// The price of a pack sold for currency.
    /// </summary>
    public CostNameplate CostNameplate
    {
        get { return costNameplate; }
    }

    public void Init(ShopCardRefresher refresher)
    {
        buttonBuy.onClick.AddListener(refresher.Buy);
    }

    /// <summary>
    /// The card jumps up and back to catch the eye.
    /// </summary>
    public void DoJumpAnimation()
    {
        var y = transform.localPosition.y;
        DOTween.Sequence()
            .Append(transform.DOLocalMoveY(y + 40f, 0.15f).SetEase(Ease.OutQuad))
            .Append(transform.DOLocalMoveY(y, 0.15f).SetEase(Ease.InQuad));
    }
}
