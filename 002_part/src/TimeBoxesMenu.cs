using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The time boxes. Their views come with the time boxes' issue.
/// </summary>
public class TimeBoxesMenu : CommonMenu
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
