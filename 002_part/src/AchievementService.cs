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

    public void Post(Achievement achievement)
    {
        Post(achievement, 1);
    }

    public void Post(Achievement achievement, int progress)
    {
        Debug.Log("AchievementService.Post: " + achievement + " +" + progress);
    }
}
