using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player of the new version and of the packs it gives back.
/// </summary>
public class NewUpdateMenu : WindowMenu
{
    [SerializeField]
    private Button closeButton;

    private bool isPayingUser;

    private int packsToRefund;

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public void Init(bool isPayingUser, int packsToRefund)
    {
        this.isPayingUser = isPayingUser;
        this.packsToRefund = packsToRefund;
    }

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
