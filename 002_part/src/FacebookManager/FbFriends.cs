using System;
using System.Collections.Generic;
using Facebook.Unity;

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

        /// <summary>
        /// Raised when the list starts (true) and ends (false) loading.
        /// </summary>
        public static event Action<bool> FriendListLoadingStateChanged = delegate { };

        public static IEnumerable<FbFriend> Friends
        {
            get { return friends; }
        }

        public static bool HasFriendList { get; private set; }

        public static bool IsLoadingFriendList { get; private set; }

        /// <summary>
        /// Loads the signed-in player's friends from Facebook; does nothing while nobody is signed in.
        /// </summary>
        public static void LoadFriendList()
        {
            if (FbLogin.State != FbLogin.LoginState.LoggedIn)
            {
                return;
            }
            IsLoadingFriendList = true;
            FriendListLoadingStateChanged(true);
            friends.Clear();
            foreach (var friend in FB.Friends)
            {
                friends.Add(new FbFriend(friend.Value, friend.Key, FbPicturesStorage.GetPictureUrl(friend.Key)));
            }
            IsLoadingFriendList = false;
            FriendListLoadingStateChanged(false);
            HasFriendList = true;
            FriendListStateChanged(true);
        }
    }
}
