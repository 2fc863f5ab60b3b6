// The part the server stand-ins share: an HTTP listener on a free port of 127.0.0.1, answering each
// request on a background thread, and the mapping of the code's host names to it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
	public abstract class LoopbackServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();

		protected LoopbackServer()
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

		/// <summary>Answers one request and closes its response.</summary>
		protected abstract void Respond(HttpListenerContext context);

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
				Respond(context);
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
