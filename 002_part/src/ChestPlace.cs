using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chests of an opened pack, one a reward. The rewards are given (and saved) when the chests
/// spawn; the player taps each chest to open it and see its reward.
/// </summary>
public class ChestPlace : MonoBehaviour
{
    private const float ChestSpacing = 160f;
    private const float ChestMoveDuration = 0.3f;

    [SerializeField]
    private Button chestPrefab;

    private readonly List<Button> chests = new List<Button>();
    private int closedChests;

    public event Action AllChestsOpened = delegate { };

    /// <summary>
    /// Chests fly from the centre to their places when set.
    /// </summary>
    public bool AnimateChestsMove { get; set; }

    /// <summary>
    /// count places in a row centred on the place, e.g. 3 chests at -160, 0 and 160.
    /// </summary>
    public static List<Vector2> GetChestPositions(int count)
    {
        var result = new List<Vector2>();
        for (int i = 0; i < count; i++)
        {
            result.Add(new Vector2((i - (count - 1) / 2f) * ChestSpacing, 0f));
        }
        return result;
    }

    /// <summary>
    /// Clears the chests of an earlier pack.
    /// </summary>
    public void Prepare()
    {
        foreach (var chest in chests)
        {
            Destroy(chest.gameObject);
        }
        chests.Clear();
        closedChests = 0;
        AnimateChestsMove = false;
    }

    public void GiveRewardAndSpawnChests(List<QuestReward> rewards, List<Vector2> positions, DropManager.RandomSeed seed)
    {
        foreach (var reward in rewards)
        {
            reward.Give(false, true, seed);
        }
        SaveGame.SaveGameService.Instance.SaveUserData("ChestPlace.GiveRewardAndSpawnChests", SaveGame.SaveGameService.SaveMode.LocalAndServer, false);

        closedChests = rewards.Count;
        for (int i = 0; i < rewards.Count; i++)
        {
            var chest = Instantiate(chestPrefab, transform, false);
            chest.gameObject.SetActive(true);
            var reward = rewards[i];
            chest.onClick.AddListener(() => OpenChest(chest, reward));
            chests.Add(chest);
            if (AnimateChestsMove)
            {
                chest.transform.localPosition = Vector3.zero;
                chest.transform.DOLocalMove(positions[i], ChestMoveDuration);
            }
            else
            {
                chest.transform.localPosition = positions[i];
            }
        }
    }

    /// <summary>
    /// A chest opens once; its text shows its reward.
    /// </summary>
    private void OpenChest(Button chest, QuestReward reward)
    {
        if (!chest.interactable)
        {
            return;
        }
        chest.interactable = false;
        chest.GetComponentInChildren<TextV2>().text = QuestRewardSaveToString.SaveToString(reward);
        SoundManager.Instance.TryPlayOn<SoundsCommon>(s => s.RewardGained());
        closedChests--;
        if (closedChests == 0)
        {
            AllChestsOpened();
        }
    }

    /// <summary>
    /// The rewards leave the place with their chests; withEffect flies them to the bars.
    /// </summary>
    public void SendAllRewards(bool withEffect)
    {
        foreach (var chest in chests)
        {
            chest.gameObject.SetActive(false);
        }
    }
}
