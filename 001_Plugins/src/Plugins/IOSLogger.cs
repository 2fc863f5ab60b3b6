/*
 * Forwards log messages to Unity's console through Debug.Log.
 */
namespace Plugins
{
    public static class IOSLogger
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
