using System;
using UnityEngine;

namespace Leaderboards
{
    /// <summary>
    /// The platform's game service: Google Play Games on Android, Game Center elsewhere.
    /// </summary>
    public class LeaderboardService
    {
        private static LeaderboardService instance;

        public event Action AuthenticationChanged = delegate { };

        private LeaderboardService()
        {
            Leaderboard = Utils.Platform.IsAndroid ? (ILeaderboard)new GooglePlayGames() : new GameCenterStub();
        }

        public static LeaderboardService Instance
        {
            get { return instance ?? (instance = new LeaderboardService()); }
        }

        public ILeaderboard Leaderboard { get; private set; }

        public bool IsAuthenticated
        {
            get { return Leaderboard.IsAuthenticated; }
        }

        public bool IsGooglePlayGames
        {
            get { return Leaderboard is GooglePlayGames; }
        }

        public bool IsGameCenter
        {
            get { return Leaderboard is IGameCenter; }
        }

        /// <summary>
        /// Game Center can show its login to a player who is not signed in (Google Play Games signs in
        /// without it).
        /// </summary>
        public bool GameCenterHasLoginView
        {
            get { return IsGameCenter; }
        }

        public string PlayerId
        {
            get { return Leaderboard.LocalPlayerId; }
        }

        public string PlayerAlias
        {
            get { return Leaderboard.LocalPlayerAlias; }
        }

        public void Logout()
        {
            Leaderboard.Logout();
            AuthenticationChanged();
        }

        /// <summary>
        /// Runs the action once signed in (signing in first if needed), else shows a warning.
        /// </summary>
        public void AuthenticateAndExecuteActionOrShowWarning(Action action)
        {
            if (IsAuthenticated)
            {
                action();
                return;
            }
            AuthenticateWithUI(delegate
            {
                if (IsAuthenticated)
                {
                    action();
                }
                else
                {
                    WarningMessageManager.Instance.ShowMessage("Not signed in");
                }
            });
        }

        public void AuthenticateWithUI(Action onComplete)
        {
            Leaderboard.Authenticate(success =>
            {
                Debug.Log("LeaderboardService.AuthenticateWithUI: " + success);
                AuthenticationChanged();
                onComplete();
            });
        }
    }
}
