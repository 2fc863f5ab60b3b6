/*
 * Sends PVP commands as JSON POST requests to a single server and hands the parsed reply to typed
 * callbacks. Each public method builds a body, usually with a "Data" object, and passes it to
 * DoRequest, which adds "Cmd" and "Ver" and records the running command. Request then asks
 * PVPServerPasswordHandler to attach "Auth" before a coroutine on Game.Instance posts the body.
 * Each reply callback reads only the fields present and leaves defaults (null, or -1 for integers)
 * when a field is missing or the request failed. The shared request field lets an authentication
 * change abort the request in flight.
 */
using Leaderboards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class PVPServer
{
	/// <summary>
	/// Sent as "Ver" in every request body.
	/// </summary>
	private const int ServerVersion = 4;
	private const string ServerUrlProd = "https://pvp-api.example/prod/a";
	private const string ServerUrlTest = "https://pvp-api.example/test/a";

	private static PVPServer instance = new PVPServer();

	UnityWebRequest request;

	PVPServer()
	{
		request = null;
	}

	public static PVPServer Instance
	{ get { return instance; } }

	enum CommandType
	{
		None = 0,
		GetStatus = 1,
		BeginFightUser = 2,
		EndFightUser = 3,
		BeginFightRoom = 4,
		EndFightRoom = 5
	}
	CommandType currentCommand;

	public void Init()
	{
		LeaderboardService.Instance.AuthenticationChanged += OnAuthenticationChanged;
	}

	public delegate void GetStatusCallback(Room room, byte[] deck, int statusCode, StatusData statusData);
	public delegate void BeginFightUserCallback(Room room, byte[] deck, byte[] bus);
	public delegate void EndFightUserCallback(Room room);
	public delegate void BeginFightRoomCallback(string[] userIds, string[] nicks, byte[][] decks, byte[][] buses, int[] defeated, int instaPromoteWins);
	public delegate void EndFightRoomCallback(Room room, int statusCode);

	/// <summary>
	/// Production and production-testing builds both use the production address.
	/// </summary>
	string GetServerUrl()
	{
		if (Game.IsProduction || Game.IsProductionTesting)
			return ServerUrlProd;
		return ServerUrlTest;
	}

	void OnAuthenticationChanged()
	{
		// When a player signs in, the in-flight request is aborted so its reply is not used for
		// the new identity.
		if (LeaderboardService.Instance.IsAuthenticated && request != null)
		{
			request.Abort();
			request = null;
		}
	}

	public void GetStatus(GetStatusCallback callback)
	{
		JObject dataResult = new JObject();
		JObject dataData = new JObject();
		dataData.Add("Coins", MoneyManager.Instance.Coins);
		dataData.Add("Rk", RankStorage.Instance.PlayerLevel);
		dataData.Add("Ses", Analytics.Instance.SessionCount);
		// Deck and bus are sent only when the manager asks for them and the deck is non-empty. The
		// flag is cleared while the body is built, so a failed request does not by itself cause a
		// resend.
		if (PVPManager.Instance.NeedSendDeck && PVPManager.Instance.PVPDeck != null && PVPManager.Instance.PVPDeck.Count > 0)
		{
			PVPManager.Instance.NeedSendDeck = false;
			dataData.Add("Deck", PVPManager.Instance.GetDeckInfoForPVPServer());
			dataData.Add("Bus", BusManager.Instance.GetBusInfoForPVPServer());
		}
		dataResult.Add("Data", dataData);

		Action<JObject> requestCallback = (response) =>
		{
			JToken token = null;
			Room room = null;
			byte[] deck = null;
			// -1 marks a missing status or no reply at all.
			int statusCode = -1;
			StatusData statusData = null;
			if (response != null)
			{
				if (response.TryGetValue("Room", out token))
					room = Room.FromJson((JObject)token);
				if (response.TryGetValue("Deck", out token))
					deck = token.ToObject<byte[]>();
				if (response.TryGetValue("Status", out token))
					statusCode = token.ToObject<int>();
				if (response.TryGetValue("StatusData", out token))
					statusData = StatusData.FromJson((JObject)token);
				// A "Pass" in the status reply becomes the stored password, and the handler's
				// setter binds it to the current player id.
				if (response.TryGetValue("Pass", out token))
					PVPServerPasswordHandler.Instance.Password = token.ToObject<string>();
			}
			callback(room, deck, statusCode, statusData);
		};

		DoRequest(CommandType.GetStatus, dataResult, requestCallback);
	}

	public void BeginFightUser(string rivalGcid, BeginFightUserCallback callback)
	{
		JObject data = new JObject
		{
			{ "Data", new JObject
				{
					{ "UserId", rivalGcid }
				}
			}
		};

		Action<JObject> requestCallback = (response) =>
		{
			JToken token = null;
			Room room = null;
			byte[] deck = null;
			byte[] bus = null;
			if (response != null)
			{
				if (response.TryGetValue("Room", out token))
					room = Room.FromJson((JObject)token);
				if (response.TryGetValue("Deck", out token))
					deck = token.ToObject<byte[]>();
				if (response.TryGetValue("Bus", out token))
					bus = token.ToObject<byte[]>();
			}
			callback(room, deck, bus);
		};

		DoRequest(CommandType.BeginFightUser, data, requestCallback);
	}

	public void EndFightUser(string rivalGcid, EndFightUserCallback callback)
	{
		JObject data = new JObject
		{
			{ "Data", new JObject
				{
					{ "UserId", rivalGcid }
				}
			}
		};

		Action<JObject> requestCallback = (response) =>
		{
			JToken token = null;
			Room room = null;
			if (response != null)
			{
				if (response.TryGetValue("Room", out token))
					room = Room.FromJson((JObject)token);
			}
			callback(room);
		};

		DoRequest(CommandType.EndFightUser, data, requestCallback);
	}

	public void BeginFightRoom(BeginFightRoomCallback callback)
	{
		// No "Data" object is sent, so the body holds only the fields DoRequest and the password
		// handler add.
		JObject data = new JObject();

		Action<JObject> requestCallback = (response) =>
		{
			JToken token = null;
			string[] userIds = null;
			string[] nicks = null;
			byte[][] decks = null;
			byte[][] buses = null;
			int[] defeated = null;
			// -1 when the reply has no InstaPromoteWins.
			int instaPromoteWins = -1;
			if (response != null)
			{
				if (response.TryGetValue("UserIds", out token))
					userIds = token.ToObject<string[]>();
				if (response.TryGetValue("Nicks", out token))
					nicks = token.ToObject<string[]>();
				if (response.TryGetValue("Decks", out token))
					decks = token.ToObject<byte[][]>();
				if (response.TryGetValue("Defeated", out token))
					defeated = token.ToObject<int[]>();
				if (response.TryGetValue("InstaPromoteWins", out token))
					instaPromoteWins = token.ToObject<int>();
				if (response.TryGetValue("Buses", out token))
					buses = token.ToObject<byte[][]>();
			}
			callback(userIds, nicks, decks, buses, defeated, instaPromoteWins);
		};

		DoRequest(CommandType.BeginFightRoom, data, requestCallback);
	}
	public void EndFightRoom(string[] defeated, Action<Room, int> callback)
	{
		// The defeated ids are sent as a JSON array of strings under Data.Defeated.
		JObject data = new JObject
		{
			{ "Data", new JObject
				{
					{ "Defeated", new JArray(defeated) }
				}
			}
		};

		Action<JObject> requestCallback = (response) =>
		{
			JToken token = null;
			Room room = null;
			int statusCode = -1;
			if (response != null)
			{
				if (response.TryGetValue("Room", out token))
					room = Room.FromJson((JObject)token);
				if (response.TryGetValue("Status", out token))
					statusCode = token.ToObject<int>();
			}
			callback(room, statusCode);
		};

		DoRequest(CommandType.EndFightRoom, data, requestCallback);
	}

	private void DoRequest(CommandType cmd, JObject body, Action<JObject> callback)
	{
		// Only the latest command is remembered. A repeated GetStatus answers null at once, a
		// repeat of any other command throws, and a different command is let through and replaces
		// currentCommand. Example: BeginFightUser is running and GetStatus starts; when
		// BeginFightUser returns, currentCommand is GetStatus, so it is not reset.
		if (currentCommand == cmd)
		{
			if (cmd == CommandType.GetStatus)
			{
				callback(null);
				return;
			}
			else
				throw new Exception("already executing command " + cmd);
		}
		currentCommand = cmd;
		// "Cmd" must be in the body before Request, because the password handler reads it to
		// choose authentication and fails without it.
		body.Add("Cmd", cmd.ToString());
		body.Add("Ver", ServerVersion);
		Request(body, (obj) =>
		{
			// Reset before the callback so the callback can start the same command again without
			// hitting the duplicate guard; a command started since keeps the guard.
			if (currentCommand == cmd)
				currentCommand = CommandType.None;
			callback(obj);
		});
	}

	private void Request(JObject body, Action<JObject> callback)
	{
		// Authentication may finish asynchronously; if it fails, the callback gets null and
		// nothing is sent.
		PVPServerPasswordHandler.Instance.HandleCommand(body, (success) =>
		{
			if (success)
				Game.Instance.StartCoroutine(CoRequest(body, callback));
			else
				callback(null);
		});
	}

	private IEnumerator CoRequest(JObject body, Action<JObject> callback)
	{
		JObject reply = null;
		try
		{
			// The shared field is set so OnAuthenticationChanged can abort this request, while
			// "sent" keeps a reference of its own.
			using (var sent = request = new UnityWebRequest(GetServerUrl(), "POST"))
			{
				// The body is serialized without indentation and encoded as UTF-8 with no
				// byte-order mark.
				request.uploadHandler = new UploadHandlerRaw(new UTF8Encoding(false).GetBytes(body.ToString(Formatting.None)));
				request.uploadHandler.contentType = "text/plain";
				request.downloadHandler = new DownloadHandlerBuffer();
				yield return request.SendWebRequest();
				// The reply is read from this command's own request, as another command may have taken the
				// field meanwhile, before it is disposed; a failed or aborted request gives null.
				if (!sent.isNetworkError && !sent.isHttpError)
					reply = JObject.Parse(sent.downloadHandler.text);
			}
		}
		finally
		{
			// The shared field is cleared once the request has finished and been disposed.
			request = null;
		}

		// The callback runs outside the try block, after the request is disposed.
		callback(reply);
	}
}
