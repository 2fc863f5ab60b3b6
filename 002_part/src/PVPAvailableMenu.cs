using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player that PVP has opened. Its views come with PVP.
/// </summary>
public class PVPAvailableMenu : CommonMenu
{
    [SerializeField]
    private Button closeButton;

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public void Init()
    {
    }

    public override void Hide()
    {
        base.Hide();
        gameObject.SetActive(false);
        RaiseHideFinished();
    }

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
