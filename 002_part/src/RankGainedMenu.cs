using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player reached a new rank; closing it takes the rank's reward.
/// </summary>
public class RankGainedMenu : WindowMenu
{
    [SerializeField]
    private Button closeButton;

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    private void OnCloseClicked()
    {
        RankStorage.Instance.TakeReward();
        RaiseMenuClosed();
    }
}
