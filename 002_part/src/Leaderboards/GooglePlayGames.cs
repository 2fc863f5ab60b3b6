/*
 * Forwards sign-in, sign-out and the player's id and display name to the SDK's shared
 * PlayGamesPlatform instance. GetIdToken also stores each token it receives in IdToken before
 * passing it on, so other code can read the last token without asking the SDK again.
 */
using System;
using GooglePlayGames;

namespace Leaderboards
{
    /// <summary>
    /// Google Play Games on Android, through the Play Games SDK.
    /// </summary>
    public class GooglePlayGames : ILeaderboard
    {
        public override bool IsAuthenticated
        {
            get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
        }

        public override string LocalPlayerId
        {
            get { return PlayGamesPlatform.Instance.GetUserId(); }
        }

        public override string LocalPlayerAlias
        {
            get { return PlayGamesPlatform.Instance.GetUserDisplayName(); }
        }

        /// <summary>
        /// The last id token received, null before GetIdToken answered.
        /// </summary>
        public string IdToken { get; private set; }

        public override void Authenticate(Action<bool> callback)
        {
            // The caller's callback goes straight to the SDK, so its bool is the SDK's own sign-in
            // result.
            PlayGamesPlatform.Instance.Authenticate(callback);
        }

        public override void Logout()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        public void GetIdToken(Action<string> callback)
        {
            PlayGamesPlatform.Instance.GetIdToken(token =>
            {
                // Set before the callback runs, so the callback already sees this token in
                // IdToken.
                IdToken = token;
                callback(token);
            });
        }
    }
}
