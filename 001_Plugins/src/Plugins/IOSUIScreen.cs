/*
 * Reports the screen width and height in pixels from Unity's Screen class, and the editor branch
 * and the device path return the same value.
 */
using UnityEngine;

namespace Plugins
{
    public static class IOSUIScreen
    {
        public static int GetWidth()
        {
            if (Application.isEditor)
            {
                return UnityEngine.Screen.width;
            }
            return UnityEngine.Screen.width;
        }

        public static int GetHeight()
        {
            if (Application.isEditor)
            {
                return UnityEngine.Screen.height;
            }
            return UnityEngine.Screen.height;
        }
    }
}
