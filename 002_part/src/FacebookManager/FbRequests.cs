namespace FacebookManager
{
    /// <summary>
    /// The player's Facebook requests (gifts and invites from friends).
    /// </summary>
    public static class FbRequests
    {
        /// <summary>
        /// Loads the requests sent to the signed-in player. Nobody signs in to Facebook here, so
        /// there are none to load.
        /// </summary>
        public static void LoadInbox()
        {
        }
    }
}
