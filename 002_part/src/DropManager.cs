using System;
using UnityEngine;

public static class DropManager
{
    /// <summary>
    /// One of count entries, each picked with a chance in proportion to its weight.
    /// </summary>
    public static T GenerateDrop<T>(int count, Func<int, T> item, Func<int, int> weight)
    {
        int total = 0;
        for (int i = 0; i < count; i++)
        {
            total += weight(i);
        }

        int random = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < count; i++)
        {
            random -= weight(i);
            if (random < 0)
            {
                return item(i);
            }
        }
        return item(count - 1);
    }
}
