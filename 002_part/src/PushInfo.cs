/// <summary>
/// How a unit's hit pushes its target back.
/// </summary>
public class PushInfo
{
}
