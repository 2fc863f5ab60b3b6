using System;
using System.Collections.Generic;

namespace FacebookManager
{
    /// <summary>
    /// The signed-in player's friend list; empty while nobody is signed in.
    /// </summary>
    public static class FbFriends
    {
        private static readonly List<FbFriend> friends = new List<FbFriend>();

        /// <summary>
        /// Raised when the friend list appears (true) or goes away (false).
        /// </summary>
        public static event Action<bool> FriendListStateChanged = delegate { };

        public static IEnumerable<FbFriend> Friends
        {
            get { return friends; }
        }
    }
}
