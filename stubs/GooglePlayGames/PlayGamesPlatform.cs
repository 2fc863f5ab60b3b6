// Stand-in for the Google Play Games SDK for Unity: no Google sign-in here. A player is signed in
// only after a test or the host calls SignInPlayer; then Authenticate succeeds and GetIdToken
// answers a token for that player.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

		string availableId;
		string availableName;
		bool authenticated;

		/// <summary>Stand-in only: the Google account on the device, which Authenticate then signs in.</summary>
		public void SignInPlayer(string id, string displayName)
		{
			availableId = id;
			availableName = displayName;
		}

		public void Authenticate(Action<bool> callback)
		{
			authenticated = availableId != null;
			callback(authenticated);
		}

		public bool IsAuthenticated() { return authenticated; }

		public void SignOut() { authenticated = false; }

		public string GetUserId() { return authenticated ? availableId : null; }

		public string GetUserDisplayName() { return authenticated ? availableName : null; }

		public void GetIdToken(Action<string> callback) { callback(authenticated ? "gpg-token-" + availableId : null); }
	}
}
