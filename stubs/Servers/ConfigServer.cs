// Stand-in for the game's config server and its date source, on 127.0.0.1 only: answers GET of
// each path it was given content for (404 otherwise), and every answer carries the server's date
// in its Date header. Started by the host and tests, reached through StandInSettings.Hosts.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
	public class ConfigServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();

		/// <summary>Content by request path, e.g. "/dat".</summary>
		public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();

		/// <summary>The server's date (UTC); the clock's when null.</summary>
		public DateTime? Date;

		public ConfigServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port { get; private set; }

		public string Address { get { return "127.0.0.1:" + Port; } }

		/// <summary>Points the given host names at this server.</summary>
		public void MapHosts(params string[] hosts)
		{
			foreach (var host in hosts) UnityEngine.StandInSettings.Hosts[host] = Address;
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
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

		public void Dispose()
		{
			listener.Close();
		}
	}
}
