using System;
using Facebook.Unity;

namespace FacebookManager
{
    /// <summary>
    /// The player's Facebook sign-in, taken from the Facebook SDK's session. Until the player signs
    /// in, the state stays Uninitialized and the user's fields stay null.
    /// </summary>
    public static class FbLogin
    {
        public enum LoginState
        {
            Uninitialized,
            LoggedIn
        }

        public static event Action<LoginState> SessionStateChanged = delegate { };

        public static LoginState State { get; private set; }

        public static string AccessToken { get; private set; }

        public static string UserId { get; private set; }

        public static string UserName { get; private set; }

        public static string UserPictureUrl { get; private set; }

        /// <summary>
        /// Takes the SDK's signed-in user, if any.
        /// </summary>
        public static void LogIn()
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }
            AccessToken = FB.AccessToken;
            UserId = FB.UserId;
            UserName = FB.UserName;
            UserPictureUrl = FbPicturesStorage.GetPictureUrl(UserId);
            State = LoginState.LoggedIn;
            SessionStateChanged(State);
        }

        /// <summary>
        /// Answers whether the save may sync: a signed-in player's token is valid, and without a
        /// Facebook session there is no token to be invalid (Game Center or Google players sync).
        /// </summary>
        public static void CheckFBAccessTokenValidity(Action<bool> callback)
        {
            callback(State != LoginState.LoggedIn || !string.IsNullOrEmpty(AccessToken));
        }
    }
}
