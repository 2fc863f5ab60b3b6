using System;

namespace Leaderboards
{
    /// <summary>
    /// Base of the platforms' game services (Game Center, Google Play Games).
    /// </summary>
    public abstract class ILeaderboard
    {
        public abstract bool IsAuthenticated { get; }

        public abstract string LocalPlayerId { get; }

        public abstract string LocalPlayerAlias { get; }

        /// <summary>
        /// Signs the player in, showing the platform's login; the callback gets whether it worked.
        /// </summary>
        public abstract void Authenticate(Action<bool> callback);

        public virtual void Logout()
        {
        }
    }
}
