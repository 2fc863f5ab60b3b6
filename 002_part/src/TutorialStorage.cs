using System.Collections.Generic;

/// <summary>
/// The tutorials' progress: for each tutorial, the mission that last moved it on.
/// </summary>
public class TutorialStorage
{
    private static readonly TutorialStorage instance = new TutorialStorage();

    private readonly Dictionary<string, int> missionByTutorial = new Dictionary<string, int>();

    public static TutorialStorage Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Every tutorial counts as done.
    /// </summary>
    private bool allPassed;

    public void PassAll()
    {
        allPassed = true;
    }

    public void UpdateTutorial(string tutorialName, int missionId)
    {
        missionByTutorial[tutorialName] = missionId;
    }
}
