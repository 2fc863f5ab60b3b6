using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The time boxes' menu; the time boxes are off, so it only closes.
/// </summary>
public class TimeBoxesMenu : WindowMenu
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

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
