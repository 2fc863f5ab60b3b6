using DG.Tweening;

public static class TweenUtils
{
    /// <summary>
    /// Kills the tween, completing it first when asked, and clears the reference.
    /// </summary>
    public static void KillAndNull<T>(ref T tween, bool complete = false) where T : Tween
    {
        if (tween != null)
        {
            tween.Kill(complete);
            tween = null;
        }
    }
}
