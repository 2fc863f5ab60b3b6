/// <summary>
/// The battle field is seen from the side: a point farther up the road (higher z) is drawn higher.
/// </summary>
public static class ApplySpriteOffsetY
{
    public static float Get(float z)
    {
        return z;
    }
}
