// Stand-in for the game's PVP league server, on 127.0.0.1 only: one league room of the player and
// the rivals it is given (ids, nicks, medals, decks and buses as the game packs them). Each POSTed
// command (JSON: Cmd, Ver, Data, Auth) is answered with a reply built from it: GetStatus hands a
// new player (no Auth.Pass) its password, keeps the deck sent and reports the room; the fights
// answer with the rivals' decks and record the medals won; beating the whole room promotes the
// player to the next league (status 3 with the new league's room). A command with a wrong
// password is refused (403). Started by the host and tests, reached through StandInSettings.Hosts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class PvpServer : LoopbackServer
	{
		public class Rival
		{
			public string Id;
			public string Nick;
			public int Medals;
			/// <summary>Six bytes a unit: type, rank, health, attack, luck, position.</summary>
			public byte[] Deck;
			/// <summary>The paint, then (part, slot) pairs.</summary>
			public byte[] Bus = new byte[0];
			public bool Beaten;
			public bool BeatPlayer;
		}

		readonly object league = new object();

		public readonly List<Rival> Rivals = new List<Rival>();

		/// <summary>Every command received, as sent.</summary>
		public readonly ConcurrentQueue<JObject> Requests = new ConcurrentQueue<JObject>();

		public int League = 1;
		public int MaxLeague = 10;
		public DateTime Ends = DateTime.UtcNow.Date.AddDays(3);

		/// <summary>
		/// The league event the next GetStatus reports once (1, 2, 3 or 4); a player without a deck
		/// gets 0 (make one), else -1 (nothing) is left out of the reply.
		/// </summary>
		public int Status = -1;

		/// <summary>Answers every command with HTTP 500.</summary>
		public bool Failing;

		public string Password = "pvp-pass-1";
		public string PlayerId = "player";
		public string PlayerNick = "Player";
		public int PlayerMedals;

		/// <summary>The player's deck as GetStatus returns it: type and position a unit.</summary>
		public byte[] PlayerDeck;

		public Rival AddRival(string id, string nick, int medals, byte[] deck, byte[] bus = null)
		{
			var rival = new Rival { Id = id, Nick = nick, Medals = medals, Deck = deck, Bus = bus ?? new byte[0] };
			lock (league) Rivals.Add(rival);
			return rival;
		}

		protected override void Respond(HttpListenerContext context)
		{
			try
			{
				Reply(context);
			}
			catch (Exception)
			{
				// A body it can't answer, or the server was closed: the connection is dropped.
				context.Response.Abort();
			}
		}

		void Reply(HttpListenerContext context)
		{
			var response = context.Response;
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			JObject reply = null;
			if (!Failing)
			{
				var request = JObject.Parse(body);
				Requests.Enqueue(request);
				lock (league) reply = Answer(request);
			}
			response.StatusCode = Failing ? 500 : reply == null ? 403 : 200;
			if (reply != null)
			{
				var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			response.Close();
		}

		JObject Answer(JObject request)
		{
			var cmd = (string)request["Cmd"];
			var data = request["Data"] as JObject ?? new JObject();
			var pass = (string)request.SelectToken("Auth.Pass");
			var reply = new JObject();
			if (pass == null && cmd == "GetStatus" && request.SelectToken("Auth.Nick") != null)
			{
				// A new player, known by its platform identity.
				PlayerId = (string)request.SelectToken("Auth.Id") ?? PlayerId;
				PlayerNick = (string)request.SelectToken("Auth.Nick");
				reply["Pass"] = Password;
			}
			else if (pass != Password)
			{
				return null;
			}
			switch (cmd)
			{
				case "GetStatus":
					var deck = data["Deck"] as JArray;
					if (deck != null)
					{
						var full = deck.ToObject<byte[]>();
						PlayerDeck = Enumerable.Range(0, full.Length / 6).SelectMany(i => new[] { full[i * 6], full[i * 6 + 5] }).ToArray();
					}
					var status = PlayerDeck == null ? 0 : Status;
					Status = -1;
					reply["Room"] = Room();
					if (PlayerDeck != null) reply["Deck"] = new JArray(PlayerDeck.Select(b => (int)b));
					if (status != -1) reply["Status"] = status;
					if (status == 2) reply["StatusData"] = Standings();
					break;
				case "BeginFightUser":
					var rival = Rivals.FirstOrDefault(r => r.Id == (string)data["UserId"] && !r.Beaten);
					if (rival == null)
					{
						reply["Room"] = Room();
					}
					else
					{
						reply["Deck"] = Bytes(rival.Deck);
						reply["Bus"] = Bytes(rival.Bus);
					}
					break;
				case "EndFightUser":
					Beat(new[] { (string)data["UserId"] });
					reply["Room"] = Room();
					break;
				case "BeginFightRoom":
					reply["UserIds"] = new JArray(Rivals.Select(r => r.Id));
					reply["Nicks"] = new JArray(Rivals.Select(r => r.Nick));
					reply["Decks"] = new JArray(Rivals.Select(r => Bytes(r.Deck)));
					reply["Buses"] = new JArray(Rivals.Select(r => Bytes(r.Bus)));
					reply["Defeated"] = new JArray(Enumerable.Range(0, Rivals.Count).Where(i => Rivals[i].Beaten));
					reply["InstaPromoteWins"] = Rivals.Count;
					break;
				case "EndFightRoom":
					Beat(data["Defeated"].ToObject<string[]>());
					// Beating the whole room promotes the player at once, to the next league.
					var promoted = Rivals.All(r => r.Beaten);
					if (promoted) League++;
					reply["Room"] = Room();
					if (promoted) reply["Status"] = 3;
					break;
				default:
					return null;
			}
			return reply;
		}

		void Beat(string[] ids)
		{
			foreach (var rival in Rivals.Where(r => ids.Contains(r.Id) && !r.Beaten))
			{
				rival.Beaten = true;
				PlayerMedals++;
			}
		}

		static JArray Bytes(byte[] bytes)
		{
			return new JArray(bytes.Select(b => (int)b));
		}

		/// <summary>The player first, then the rivals.</summary>
		JObject Room()
		{
			var rivals = Enumerable.Range(0, Rivals.Count);
			return new JObject
			{
				{ "UserIds", new JArray(new[] { PlayerId }.Concat(Rivals.Select(r => r.Id))) },
				{ "Nicks", new JArray(new[] { PlayerNick }.Concat(Rivals.Select(r => r.Nick))) },
				{ "Medals", new JArray(new[] { PlayerMedals }.Concat(Rivals.Select(r => r.Medals))) },
				{ "CurUser", 0 },
				{ "CurUserLostTo", new JArray(rivals.Where(i => Rivals[i].BeatPlayer).Select(i => i + 1)) },
				{ "CurUserMedals", new JArray(rivals.Where(i => Rivals[i].Beaten).Select(i => i + 1)) },
				{ "League", League },
				{ "MaxLeague", MaxLeague },
				{ "Ends", new DateTimeOffset(Ends).ToUnixTimeSeconds() },
			};
		}

		/// <summary>The ended league's top three by medals.</summary>
		JObject Standings()
		{
			var rows = new[] { new { Nick = PlayerNick, Medals = PlayerMedals } }.Concat(Rivals.Select(r => new { r.Nick, r.Medals }))
				.OrderByDescending(r => r.Medals).Take(3).ToList();
			return new JObject
			{
				{ "TopPlace", 1 },
				{ "Nicks", new JArray(rows.Select(r => r.Nick)) },
				{ "Medals", new JArray(rows.Select(r => r.Medals)) },
				{ "PlayerIndex", rows.FindIndex(r => r.Nick == PlayerNick) },
			};
		}
	}
}
