/*
 * Throws ArgumentOutOfRangeException unless value lies between min and max, both bounds inclusive.
 */
using System;

public static class ThrowUtils
{
    public static void ThrowIfNotBetween<T>(T min, T max, T value, string message) where T : IComparable<T>
    {
        if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
        {
            throw new ArgumentOutOfRangeException(message);
        }
    }
}
