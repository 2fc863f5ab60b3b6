using UnityEngine;

/// <summary>
/// The victory menu's offer of more reward for watching a video. No rewarded video is in the game
/// yet, so the offer never shows.
/// </summary>
public class VictoryVideoRewardPanel : MonoBehaviour
{
    private RewardPanel rewardPanel;

    public bool CanShow
    {
        get { return false; }
    }

    public void Init(RewardPanel rewardPanel)
    {
        this.rewardPanel = rewardPanel;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
