// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP with HttpClient, run in the
// background while the coroutine waits on SendWebRequest's operation. A URL whose host is listed
// in StandInSettings.Hosts goes to the mapped address on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		bool aborted;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string url)
		{
			return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public string url { get; set; }

		public string method { get; set; }

		/// <summary>Seconds; 0 waits without a limit.</summary>
		public int timeout { get; set; }

		public UploadHandler uploadHandler { get; set; }

		public DownloadHandler downloadHandler { get; set; }

		public bool isDone { get { return done; } }

		public long responseCode { get; private set; }

		/// <summary>
		/// This is set only when no response came back, while Unity also fills error when the
		/// server answers with an HTTP error code.
		/// </summary>
		public string error { get; private set; }

		public bool isNetworkError { get; private set; }

		public bool isHttpError { get { return responseCode >= 400; } }

		/// <summary>
		/// This jumps straight from 0 to 1 when the request ends, while Unity reports progress as
		/// the body arrives.
		/// </summary>
		public float downloadProgress { get { return done ? 1f : 0f; } }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

		public string GetResponseHeader(string name)
		{
			string value;
			return responseHeaders.TryGetValue(name, out value) ? value : null;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var message = new HttpRequestMessage(new HttpMethod(method), StandInSettings.MapUrl(url));
			foreach (var header in requestHeaders.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
			{
				message.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			if (uploadHandler != null)
			{
				message.Content = new ByteArrayContent(uploadHandler.data);
				string contentType;
				requestHeaders.TryGetValue("Content-Type", out contentType);
				message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? uploadHandler.contentType ?? "application/octet-stream");
			}
			if (timeout > 0)
			{
				cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			}
			client.SendAsync(message, cancel.Token).ContinueWith(t =>
			{
				try
				{
					var response = t.Result;
					responseCode = (long)response.StatusCode;
					responseHeaders = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
					var bytes = response.Content.ReadAsByteArrayAsync().Result;
					if (downloadHandler != null) downloadHandler.data = bytes;
				}
				catch (Exception e)
				{
					isNetworkError = true;
					error = aborted ? "Request aborted" : cancel.IsCancellationRequested ? "Request timeout" : (e.InnerException ?? e).Message;
				}
				done = true;
			});
			return new UnityWebRequestAsyncOperation(this);
		}

		public void Abort()
		{
			aborted = true;
			cancel.Cancel();
		}

		public void Dispose() { cancel.Dispose(); }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

		public UnityWebRequest webRequest { get; private set; }

		public override bool isDone { get { return webRequest.isDone; } }
	}

	public class UploadHandler
	{
		public byte[] data { get; protected set; }

		public string contentType { get; set; }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }

		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
	}

	public class DownloadHandlerBuffer : DownloadHandler { }
}
