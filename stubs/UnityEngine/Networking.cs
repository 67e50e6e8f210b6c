// Stand-in for the Unity engine: UnityWebRequest and WWWForm over real HTTP (System.Net.Http).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	// Fields sent url-encoded.
	public class WWWForm
	{
		private readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if(fields.Length > 0) { fields.Append('&'); }
			fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }

		public Dictionary<string, string> headers
		{
			get
			{
				var result = new Dictionary<string, string>();
				result["Content-Type"] = "application/x-www-form-urlencoded";
				return result;
			}
		}
	}
}

namespace UnityEngine.Networking
{
	public class UploadHandler
	{
		/// <summary>
		/// Internal here, while Unity's UploadHandler exposes data as a public read-only property.
		/// </summary>
		internal byte[] data { get; set; }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class DownloadHandler
	{
		/// <summary>
		/// Internal with a setter here, where Unity's DownloadHandler.data is public and read-only.
		/// </summary>
		internal byte[] data { get; set; }
		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
	}

	// Keeps a coroutine waiting until the request has finished.
	public class UnityWebRequestAsyncOperation : CustomYieldInstruction
	{
		private readonly UnityWebRequest request;

		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }

		public override bool keepWaiting { get { return !request.done; } }
	}

	public class UnityWebRequest : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		private Dictionary<string, string> responseHeaders;
		internal volatile bool done;

		private readonly string url;
		private readonly string method;
		public UploadHandler uploadHandler;
		public DownloadHandler downloadHandler;

		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
			responseCode = -1;
		}

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

		public Dictionary<string, string> GetResponseHeaders() { return responseHeaders; }

		// Starts the call; the operation keeps a coroutine waiting until it is done.
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation(this);
			Task.Run(Run);
			return op;
		}

		private async Task Run()
		{
			try
			{
				var message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), url);
				if(uploadHandler != null && uploadHandler.data != null)
				{
					message.Content = new ByteArrayContent(uploadHandler.data);
				}
				foreach(var pair in requestHeaders)
				{
					if(!message.Headers.TryAddWithoutValidation(pair.Key, pair.Value) && message.Content != null)
					{
						message.Content.Headers.Remove(pair.Key);
						message.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
					}
				}
				using(HttpResponseMessage response = await client.SendAsync(message))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					var headers = new Dictionary<string, string>();
					foreach(var h in response.Headers) { headers[h.Key] = string.Join(", ", h.Value); }
					foreach(var h in response.Content.Headers) { headers[h.Key] = string.Join(", ", h.Value); }
					responseHeaders = headers;
					responseCode = (long)response.StatusCode;
					if(downloadHandler != null) { downloadHandler.data = body; }
					if(responseCode >= 400)
					{
						error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch(Exception e)
			{
				isNetworkError = true;
				error = e.Message;
			}
			done = true;
		}

		/// <summary>
		/// An empty body here, while Unity's Dispose frees the request's native resources.
		/// </summary>
		public void Dispose() {}
	}
}
