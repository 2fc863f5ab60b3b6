using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;
using SaveGame;
using UnityEngine;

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
        /// The config names no fuel for a friend's gift.
        /// </summary>
        private const int FuelPerRequest = 1;

        private const string SentDaysKey = "FbRequests.SentDays";

        /// <summary>
        /// The day each friend was last sent a request, a dictionary a mode, kept in PlayerPrefs.
        /// </summary>
        private static readonly Dictionary<RequestMode, Dictionary<string, DateTime>> sentDays = JsonConvert.DeserializeObject<Dictionary<RequestMode, Dictionary<string, DateTime>>>(
            PlayerPrefs.GetString(SentDaysKey, "{ \"AskFuel\": {}, \"SendFuel\": {} }"));

        private static DateTime Today
        {
            get { return ConfigAndDateLoader.Instance.NTPBasedDateNotPausable.Date; }
        }

        /// <summary>
        /// Reads the requests friends sent the signed-in player: each SendFuel request gives its fuel.
        /// The requests read are deleted.
        /// </summary>
        public static void LoadInbox()
        {
            if (FbLogin.State != FbLogin.LoginState.LoggedIn)
            {
                return;
            }
            FB.GetAppRequests(requests =>
            {
                foreach (FB.Request request in requests)
                {
                    if (request.Data == RequestMode.SendFuel.ToString())
                    {
                        StaminaManager.Instance.Add(FuelPerRequest);
                    }
                    FB.DeleteAppRequest(request);
                }
                if (requests.Count > 0)
                {
                    SaveGameService.Instance.SaveUserData("FbRequests.LoadInbox");
                }
            });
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
                    PlayerPrefs.SetString(SentDaysKey, JsonConvert.SerializeObject(sentDays));
                    PlayerPrefs.Save();
                }
                callback(sent);
            });
        }
    }
}
