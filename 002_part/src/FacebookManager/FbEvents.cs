using System.Collections.Generic;
using Facebook.Unity;

namespace FacebookManager
{
    /// <summary>
    /// The game's events for Facebook's app events.
    /// </summary>
    public static class FbEvents
    {
        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            FB.LogAppEvent(name, null, parameters);
        }
    }
}
