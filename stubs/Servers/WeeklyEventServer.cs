// Stand-in for the game's weekly event server, on 127.0.0.1 only: answers each POSTed command
// {cmd, auth, data, ver} (reward on /rewards, the rest on /top) from the request and what it was
// sent before: a start needs a player id or Google token (403 without) and the player's attempt
// number as seq (400 otherwise) and answers a token; a post needs that token (403 otherwise) and
// adds its score to the player's total; top, me (404 for an unknown player), getFBFriendsResults
// and reward (once an event and player; 400 again) answer from the totals. Started by the host and
// tests, reached through StandInSettings.Hosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class WeeklyEventServer : LoopbackServer
	{
		public class Player
		{
			public string Nick = string.Empty;
			public int Attempt;
			public int Best;
			public int Total;
			public int[] Deck = new int[0];
			public string Token;
		}

		readonly object sync = new object();

		/// <summary>Players by id (Game Center id or Google token).</summary>
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();

		/// <summary>Rewarded "eventId id" pairs.</summary>
		public readonly HashSet<string> Rewarded = new HashSet<string>();

		/// <summary>Commands received, in order.</summary>
		public readonly List<string> Commands = new List<string>();

		/// <summary>An HTTP code to answer a command with instead (e.g. "top" = 500), once.</summary>
		public readonly Dictionary<string, int> Failures = new Dictionary<string, int>();

		protected override void Respond(HttpListenerContext context)
		{
			int code;
			JObject answer;
			try
			{
				string text;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
				var request = JObject.Parse(text);
				lock (sync) code = Answer(request, context.Request.Url.AbsolutePath.EndsWith("/rewards"), out answer);
			}
			catch (Exception e)
			{
				code = 400;
				answer = new JObject { { "error", e.Message } };
			}
			var content = Encoding.UTF8.GetBytes(answer.ToString());
			var response = context.Response;
			response.StatusCode = code;
			response.ContentType = "application/json";
			response.OutputStream.Write(content, 0, content.Length);
			response.Close();
		}

		int Answer(JObject request, bool rewards, out JObject answer)
		{
			var cmd = (string)request["cmd"];
			var auth = request["auth"] as JObject ?? new JObject();
			var data = request["data"] as JObject ?? new JObject();
			Commands.Add(cmd);
			answer = new JObject();
			int failure;
			if (Failures.TryGetValue(cmd, out failure))
			{
				Failures.Remove(cmd);
				return failure;
			}
			if ((cmd == "reward") != rewards)
			{
				return 404;
			}
			var id = (string)auth["id"] ?? (string)auth["googleIdToken"] ?? (string)data["id"] ?? (string)data["googleIdToken"];
			Player player = null;
			if (id != null) Players.TryGetValue(id, out player);
			switch (cmd)
			{
				case "start":
					if (id == null) return 403;
					if (player == null) Players[id] = player = new Player();
					if ((int?)data["seq"] != player.Attempt) return 400;
					player.Attempt++;
					player.Token = Guid.NewGuid().ToString("N");
					answer["token"] = player.Token;
					return 200;
				case "post":
					if (player == null || player.Token == null || (string)auth["token"] != player.Token) return 403;
					player.Token = null;
					var score = (int?)data["score"] ?? 0;
					player.Total += score;
					player.Best = Math.Max(player.Best, score);
					player.Nick = (string)data["nick"] ?? player.Nick;
					player.Deck = data["deck"] == null ? player.Deck : data["deck"].ToObject<int[]>();
					AddTop(answer, id);
					answer["me"] = Me(player);
					return 200;
				case "top":
					AddTop(answer, id);
					return 200;
				case "me":
					if (player == null) return 404;
					answer["me"] = Me(player);
					return 200;
				case "getFBFriendsResults":
					var results = new JObject();
					foreach (var fbid in data["fbids"] ?? new JArray())
					{
						Player friend;
						if (Players.TryGetValue((string)fbid, out friend)) results[(string)fbid] = Entry(friend);
					}
					answer["friendsResults"] = results;
					return 200;
				case "reward":
					if (player == null || !Rewarded.Add(data["eventId"] + " " + id)) return 400;
					answer["position"] = Position(id);
					answer["globalKills"] = Players.Values.Sum(p => p.Total);
					return 200;
				default:
					return 400;
			}
		}

		List<string> Ranking()
		{
			return Players.Where(p => p.Value.Attempt > 0).OrderByDescending(p => p.Value.Total).Select(p => p.Key).ToList();
		}

		int Position(string id)
		{
			return Ranking().IndexOf(id) + 1;
		}

		void AddTop(JObject answer, string id)
		{
			answer["top"] = new JArray(Ranking().Take(200).Select(p => Entry(Players[p])));
			answer["position"] = id == null ? 0 : Position(id);
			answer["globalKills"] = Players.Values.Sum(p => p.Total);
			answer["users"] = Ranking().Count;
		}

		static JObject Entry(Player player)
		{
			return new JObject { { "score", player.Total }, { "nick", player.Nick }, { "best", player.Best }, { "deck", new JArray(player.Deck) } };
		}

		static JObject Me(Player player)
		{
			return new JObject { { "attempt", player.Attempt }, { "best", player.Best }, { "total", player.Total } };
		}
	}
}
