using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace FacebookManager
{
    /// <summary>
    /// The player's Facebook requests: fuel asked of friends or sent to them (one a friend a day in
    /// each mode), and the requests friends sent.
    /// </summary>
    public static class FbRequests
    {
        public enum RequestMode
        {
            AskFuel,
            SendFuel
        }

        public const string AppInviteLink = "https://fb.me/YOUR_APP_LINK_ID";

        /// <summary>
        /// The day each friend was last sent a request, a dictionary a mode.
        /// </summary>
        private static readonly Dictionary<RequestMode, Dictionary<string, DateTime>> sentDays = new Dictionary<RequestMode, Dictionary<string, DateTime>>
        {
            { RequestMode.AskFuel, new Dictionary<string, DateTime>() },
            { RequestMode.SendFuel, new Dictionary<string, DateTime>() }
        };

        private static DateTime Today
        {
            get { return ConfigAndDateLoader.Instance.NTPBasedDateNotPausable.Date; }
        }

        /// <summary>
        /// Loads the requests sent to the signed-in player. Nobody signs in to Facebook here, so
        /// there are none to load.
        /// </summary>
        public static void LoadInbox()
        {
        }

        /// <summary>
        /// The friends not yet sent a request of this mode today.
        /// </summary>
        public static IEnumerable<FbFriend> GetPermittedFriends(RequestMode mode)
        {
            DateTime day;
            return FbFriends.Friends.Where(f => !sentDays[mode].TryGetValue(f.Id, out day) || day != Today).ToList();
        }

        /// <summary>
        /// Opens Facebook's request dialog for the friends; callback gets whether it was sent.
        /// </summary>
        public static void SendRequest(RequestMode mode, IEnumerable<FbFriend> friends, Action<bool> callback)
        {
            List<FbFriend> to = friends.ToList();
            string message = LocalizationManager.Instance.Get(mode == RequestMode.AskFuel ? "menu.askfuel.askfuel" : "menu.askfuel.sendfuel");
            FB.AppRequest(message, to.Select(f => f.Id), mode.ToString(), sent =>
            {
                if (sent)
                {
                    foreach (FbFriend friend in to)
                    {
                        sentDays[mode][friend.Id] = Today;
                    }
                }
                callback(sent);
            });
        }
    }
}
