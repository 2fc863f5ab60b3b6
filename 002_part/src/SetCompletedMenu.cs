using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every mission of the map's set has all its stars.
/// </summary>
public class SetCompletedMenu : WindowMenu
{
    [SerializeField]
    private Button closeButton;

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public override void Show()
    {
        base.Show();
        SetManager.Instance.OnSetCompletedMenuShowed(SetManager.Instance.ActiveSet);
    }

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
