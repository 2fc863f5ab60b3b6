using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's team. Its units' views come with the team's issue.
/// </summary>
public class TeamMenu : CommonMenu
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
