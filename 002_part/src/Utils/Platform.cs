/*
 * Reports which platform the game runs on by comparing Unity's Application.platform with
 * RuntimePlatform values.
 */
using UnityEngine;

namespace Utils
{
    public static class Platform
    {
        public static bool IsAndroid
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        /// <summary>
        /// A Windows Store build.
        /// </summary>
        public static bool IsWSA
        {
            get { return Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM; }
        }

        public static bool IsWindows
        {
            // True in the Windows editor and a Windows player; Windows Store builds count only
            // under IsWSA.
            get { return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor; }
        }
    }
}
