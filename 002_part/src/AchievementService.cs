/*
 * Keeps a running progress total per achievement in memory, in one shared instance created when
 * the class loads. Post adds to the total and logs the post, PostAll logs every total, and
 * ResetAll empties the totals.
 */
using UnityEngine;

/// <summary>
/// Posts the player's progress on achievements to the platform's game service.
/// </summary>
public class AchievementService
{
    private static readonly AchievementService instance = new AchievementService();

    public static AchievementService Instance
    {
        get { return instance; }
    }

    private readonly System.Collections.Generic.Dictionary<Achievement, int> progress = new System.Collections.Generic.Dictionary<Achievement, int>();

    public void Show()
    {
        Debug.Log("AchievementService.Show");
    }

    public void ResetAll()
    {
        progress.Clear();
    }

    public void Load()
    {
        Debug.Log("AchievementService.Load: " + progress.Count);
    }

    public void PostAll()
    {
        foreach (var pair in progress)
        {
            Debug.Log("AchievementService.Post: " + pair.Key + " " + pair.Value);
        }
    }

    public void Post(Achievement achievement)
    {
        Post(achievement, 1);
    }

    public void Post(Achievement achievement, int progress)
    {
        Debug.Log("AchievementService.Post: " + achievement + " +" + progress);
        // TryGetValue leaves current at 0 for an achievement not yet posted, so posting 1 twice
        // gives a total of 2.
        int current;
        this.progress.TryGetValue(achievement, out current);
        this.progress[achievement] = current + progress;
    }
}
