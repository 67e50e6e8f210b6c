using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Flight.Utils
{
	/// <summary>
	/// What the server answered: the status code, the body as text, the status line for errors
	/// and the response headers.
	/// </summary>
	public class Response
	{
		public int status;
		public string message;

		readonly string text;
		readonly Dictionary<string, string> headers;

		public Response(UnityWebRequest www)
		{
			headers = www.GetResponseHeaders() ?? new Dictionary<string, string>();
			status = (int)www.responseCode;
			message = www.error ?? string.Empty;
			text = www.downloadHandler != null ? www.downloadHandler.text : null;
		}

		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// The value of a response header, or null when the server did not send it.
		/// </summary>
		public string GetHeader(string name)
		{
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
					return header.Value;
			}
			return null;
		}
	}
}
