using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player that PVP has opened.
/// </summary>
public class PVPAvailableMenu : WindowMenu
{
    [SerializeField]
    private Button closeButton;

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    /// <summary>
    /// The menu shows once for each availability state.
    /// </summary>
    public void Init()
    {
        PVPManager.Instance.OnPVPAvailableMenuShowed();
        SaveGame.SaveGameService.Instance.SaveUserData("PVP available menu showed");
    }

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
