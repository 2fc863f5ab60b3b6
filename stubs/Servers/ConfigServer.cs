// Stand-in for the game's config server and its date source, on 127.0.0.1 only: answers GET of
// each path it was given content for (404 otherwise), and every answer carries the server's date
// in its Date header. Started by the host and tests, reached through StandInSettings.Hosts.
using System;
using System.Collections.Concurrent;
using System.Net;

namespace Servers
{
	public class ConfigServer : LoopbackServer
	{
		/// <summary>Content by request path, e.g. "/dat".</summary>
		public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();

		/// <summary>The server's date (UTC); the clock's when null.</summary>
		public DateTime? Date;

		protected override void Respond(HttpListenerContext context)
		{
			var response = context.Response;
			response.AddHeader("Date", (Date ?? DateTime.UtcNow).ToString("r"));
			byte[] content;
			if (Files.TryGetValue(context.Request.Url.AbsolutePath, out content))
			{
				response.StatusCode = 200;
				response.OutputStream.Write(content, 0, content.Length);
			}
			else
			{
				response.StatusCode = 404;
			}
			response.Close();
		}
	}
}
