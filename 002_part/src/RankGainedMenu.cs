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

    public override void Show()
    {
        base.Show();
        SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.GainRankOrUnit());
    }

    private void OnCloseClicked()
    {
        RankStorage.Instance.TakeReward();
        RaiseMenuClosed();
    }
}
