using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Flight.Utils
{
	/// <summary>
	/// One HTTP call: method, address, headers and a body (a form or raw bytes). Send runs it in
	/// the background; the callback is called on the main thread once it ends, with response set,
	/// or left null when the server could not be reached.
	/// </summary>
	public class Request
	{
		public string method;
		public Uri uri;
		public byte[] bytes;
		public bool isDone;
		public Response response;

		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();

		public Request(string method, string uri, WWWForm form)
		{
			this.method = method;
			this.uri = new Uri(uri);
			this.bytes = form.data;
			foreach (KeyValuePair<string, string> header in form.headers)
			{
				SetHeader(header.Key, header.Value);
			}
		}

		public Request(string method, string uri, byte[] bytes)
		{
			this.method = method;
			this.uri = new Uri(uri);
			this.bytes = bytes;
		}

		/// <summary>
		/// Adds a value; a header given twice is sent with both values.
		/// </summary>
		public void AddHeader(string name, string value)
		{
			List<string> values;
			if (!headers.TryGetValue(name, out values))
			{
				values = new List<string>();
				headers[name] = values;
			}
			values.Add(value);
		}

		/// <summary>
		/// Replaces any value the header had.
		/// </summary>
		public void SetHeader(string name, string value)
		{
			headers[name] = new List<string> { value };
		}

		public void Send()
		{
			Send(null);
		}

		public void Send(Action<Request> callback)
		{
			isDone = false;
			response = null;
			Runner.Get().StartCoroutine(SendCR(callback));
		}

		//_____________________________________________________________________________________________
		IEnumerator SendCR(Action<Request> callback)
		{
			using (UnityWebRequest www = new UnityWebRequest(uri.OriginalString, method.ToUpperInvariant()))
			{
				// An empty body is not sent, so a GET goes out without one.
				if (bytes != null && bytes.Length > 0)
				{
					www.uploadHandler = new UploadHandlerRaw(bytes);
				}
				www.downloadHandler = new DownloadHandlerBuffer();
				foreach (KeyValuePair<string, List<string>> header in headers)
				{
					www.SetRequestHeader(header.Key, string.Join(", ", header.Value.ToArray()));
				}

				yield return www.SendWebRequest();

				if (!www.isNetworkError)
				{
					response = new Response(www);
				}
			}

			isDone = true;
			if (callback != null)
			{
				callback(this);
			}
		}

		//_____________________________________________________________________________________________
		/// <summary>
		/// Runs the requests' coroutines; kept across scene loads so a call outlives its scene.
		/// </summary>
		class Runner : MonoBehaviour
		{
			static Runner instance;

			public static Runner Get()
			{
				if (instance == null)
				{
					GameObject go = new GameObject("RequestRunner");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Runner>();
				}
				return instance;
			}
		}
	}
}
