/*
 * Shows the league reward in a reward panel without its info toggle, with the previous, current
 * and max league as text, and plays a sound on promotion. SetData stores the reward that the claim
 * button gives, so it runs before a claim.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PVPMenu's league reward: the reward for the league left and the league the player is in now;
/// claiming gives it.
/// </summary>
public class RewardView : MonoBehaviour
{
    [SerializeField]
    private PrefabInstance rewardPanelInstance;
    [SerializeField]
    private TextV2 leagueText;
    [SerializeField]
    private Button claimButton;

    private QuestReward reward;

    private void Awake()
    {
        claimButton.onClick.AddListener(() =>
        {
            reward.Give(true, true, DropManager.RandomSeed.Common);
            // The mediator is looked up among the parents at click time.
            GetComponentInParent<IViewMediator>().RewardClaimed();
        });
    }

    public void Show(float duration = 0f)
    {
        gameObject.SetActive(true);
    }

    public void Hide(float duration = 0f)
    {
        gameObject.SetActive(false);
    }

    public void SetData(QuestReward reward, int previousLeague, int currentLeague, int maxLeague)
    {
        this.reward = reward;
        // The two flags set animated on and hide the info toggle.
        rewardPanelInstance.GetInstance<RewardPanel>().Set(reward, true, false);
        leagueText.text = string.Format("{0} / {1} / {2}", previousLeague, currentLeague, maxLeague);
        // Example: going from league 2 to 3 plays the sound; staying at 3 or dropping does not.
        if (currentLeague > previousLeague)
        {
            SoundManager.Instance.TryPlayOn<SoundsMap>(m => m.PVPNextLeague());
        }
    }
}
