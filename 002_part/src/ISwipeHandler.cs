/// <summary>
/// What a content hands its swipes to.
/// </summary>
public interface ISwipeHandler
{
}
