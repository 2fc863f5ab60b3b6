/// <summary>
/// What a content hands its swipes to.
/// </summary>
public interface ISwipeHandler
{
    /// <summary>
    /// toNext: a swipe to the next essence, else to the previous one.
    /// </summary>
    void OnSwipe(bool toNext);
}
