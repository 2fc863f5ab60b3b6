/*
 * Adds authentication to each PVP request body before it is sent. When a server-issued password is
 * held, it adds Auth.Pass. Begin-fight commands copy the password into savedPassword, and
 * end-fight commands send that copy, so a fight ends with the password it began with even if a
 * GetStatus reply has replaced it. Without a password only GetStatus may proceed, and it
 * authenticates with a Google Play Games id token and nick or a Game Center identity signature.
 * The password and its owner id are saved locally and dropped when a different player signs in;
 * savedPassword is not persisted.
 */
using Leaderboards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SaveGame;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PVPServerPasswordHandler : ISaveable
{
	private static PVPServerPasswordHandler instance = new PVPServerPasswordHandler();

	private string savedPassword;
	private string password;
	private string userId;

	private PVPServerPasswordHandler()
	{
		savedPassword = String.Empty;
		password = String.Empty;
		userId = String.Empty;
	}

	public static PVPServerPasswordHandler Instance
	{ get { return instance; } }

	public string Password
	{
		get
		{
			return password;
		}

		set
		{
			password = value;

			// Null or empty unbinds the password; any other value binds it to the player id that
			// is signed in now.
			if (String.IsNullOrEmpty(value))
			{
				userId = String.Empty;
				Debug.Log("Password cleared.");
			}
			else
			{
				userId = LeaderboardService.Instance.PlayerId;
				Debug.Log("Password updated.");
			}
		}
	}

	public delegate void CompleteCallback(bool success);
	public void HandleCommand(JObject body, CompleteCallback onCompleteCallback)
	{
		Debug.Log("HandleCommand starts.");
		if (body == null)
		{
			Debug.LogError("Body is null.");
			onCompleteCallback(false);
			return;
		}

		JToken tokenCmd = null;
		// A missing or non-string "Cmd" fails the command, since the auth choice depends on its
		// name.
		if (!body.TryGetValue("Cmd", out tokenCmd) || tokenCmd.Type != JTokenType.String)
		{
			Debug.LogError("Cmd is broken.");
			onCompleteCallback(false);
			return;
		}

		string cmd = tokenCmd.ToObject<string>();
		Debug.Log($"Cmd is {cmd}");

		// A stale Auth is removed so that the Add calls below do not meet a duplicate key.
		if (body.TryGetValue("Auth", out tokenCmd))
		{
			Debug.LogWarning("Auth already exists. Removing.");
			body.Remove("Auth");
		}

		if (!String.IsNullOrEmpty(password))
		{
			Debug.Log("Password is not empty.");

			string currentPassword = password;
			// Example: BeginFightUser runs with password A and saves A; GetStatus then stores B;
			// EndFightUser still sends A.
			if (cmd.Equals("EndFightUser") || cmd.Equals("EndFightRoom"))
			{
				currentPassword = savedPassword;
				Debug.Log("The saved password is used.");
			}

			if (cmd.Equals("BeginFightUser") || cmd.Equals("BeginFightRoom"))
			{
				savedPassword = password;
				Debug.Log("Current password saved for using in EndFightUser/EndFightRoom commands.");
			}

			body.Add("Auth", new JObject
			{
				{ "Pass", currentPassword }
			});

			Debug.Log("Command successfully handled");
			onCompleteCallback(true);
		}
		else
		{
			Debug.Log("Password is empty");
			if (cmd.Equals("GetStatus"))
			{
				// On the platform paths HandleCommand returns before the callback, which runs once
				// the token or signature arrives.
				var gpg = LeaderboardService.Instance.Leaderboard as Leaderboards.GooglePlayGames;
				if (gpg != null)
				{
					Debug.Log("Current platform is Android");
					gpg.GetIdToken((token) =>
					{
						if (String.IsNullOrEmpty(token))
						{
							Debug.LogError("Google token is not received.");
							onCompleteCallback(false);
							return;
						}

						if (String.IsNullOrEmpty(gpg.LocalPlayerAlias))
						{
							Debug.LogError("Google player nick is empty");
							WarningMessageManager.Instance.ShowMessage("Google player nick is empty.");
							onCompleteCallback(false);
							return;
						}

						body.Add("Auth", new JObject
						{
							{ "GoogleToken", token },
							{ "Nick", gpg.LocalPlayerAlias }
						});

						onCompleteCallback(true);
					});

					return;
				}

				var gc = LeaderboardService.Instance.Leaderboard as IGameCenter;
				if (gc != null)
				{
					IGameCenter.IdentityVerificationSignatureGeneratedCallbackIos identityVerificationSignatureGeneratedCallback = null;
					// The handler unsubscribes itself on its first call, so it completes this
					// request only once.
					identityVerificationSignatureGeneratedCallback = (success, publicKeyUrl, signatureBase64, saltBase64, timestamp) =>
					{
						gc.IdentityVerificationSignatureGeneratedIos -= identityVerificationSignatureGeneratedCallback;
						if (success)
						{
							Debug.Log("Verification signature successfully generated.");
							// The Auth object carries the app's bundle id, the key URL, signature,
							// salt, timestamp, player id and nick from the Game Center signature.
							body.Add("Auth", new JObject
							{
								{ "Bid", "com.torralio.DeadAheadTactics" },
								{ "Url", publicKeyUrl },
								{ "Sig", signatureBase64 },
								{ "Slt", saltBase64 },
								{ "Ts", timestamp },
								{ "Id", gc.LocalPlayerId },
								{ "Nick", gc.LocalPlayerAlias }
							});

							onCompleteCallback(true);
						}
						else
						{
							Debug.LogError("Verification failed.");
							onCompleteCallback(false);
						}
					};

					gc.IdentityVerificationSignatureGeneratedIos += identityVerificationSignatureGeneratedCallback;
					gc.GenerateIdentityVerificationSignature();
					return;
				}

				Debug.LogError("Unknown platform. Gpg and gc both are null");
				onCompleteCallback(false);
			}
			else
			{
				// Any command other than GetStatus fails while no password is held.
				Debug.LogError("Only \"GetStatus\" command may take empty password.");
				onCompleteCallback(false);
			}
		}
	}

	public void Init()
	{
		LeaderboardService.Instance.AuthenticationChanged += OnAuthenticationChanged;
	}

	private void OnAuthenticationChanged()
	{
		// Credentials are reset only when a sign-in reports a player id that differs, by ordinal
		// comparison, from the one the password was bound to.
		if (LeaderboardService.Instance.IsAuthenticated)
			if (!String.Equals(userId, LeaderboardService.Instance.PlayerId, StringComparison.Ordinal))
			{
				password = String.Empty;
				userId = String.Empty;
			}
	}

	void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
	{
		// Saved with the local saver only; savedPassword is not written.
		saverLocal.SaveItem(GetType().Name + ".password", password);
		saverLocal.SaveItem(GetType().Name + ".userId", userId);
	}

	void ISaveable.CleanupBeforeOnLoad()
	{
		password = String.Empty;
		userId = String.Empty;
	}

	void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
	{
		password = loaderLocal.LoadItem(GetType().Name + ".password", String.Empty);
		userId = loaderLocal.LoadItem(GetType().Name + ".userId", String.Empty);
	}
}
