/// <summary>
/// Where each creature's feet are in its sprite.
/// </summary>
public static class CreaturesOffsets
{
    public static void GetFootOffsetY(CreatureTemplate.CreatureType creatureType, out float y, out float z)
    {
        y = 0f;
        z = 0f;
    }
}
