// Stand-in for the game's server (platform API): token grant, inbox, player saves, live settings on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace Server
{
	/// <summary>
	/// Answers the calls that PlatformManager, InboxManager, CloudSystem and LiveSystem make. It
	/// issues access tokens, keeps each player's save in memory with the time of its last sync, and
	/// logs one line per request. Usage: Server [port], the port 8085 when none is given.
	/// </summary>
	public static class Program
	{
		private const int TokenLifetime = 3600; // seconds
		private const string SessionMismatch = "Session mismatch error.";

		class PlayerRecord
		{
			public string saveData;
			public string lastSync;
		}

		static readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
		static readonly Dictionary<string, PlayerRecord> players = new Dictionary<string, PlayerRecord>();

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8085;

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			Console.WriteLine("Server listening on http://127.0.0.1:{0}/", port);

			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Handle(context);
			}
		}

		//_________________________________________________________________________________________
		static void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			// The callers join the base URL and their paths with or without a slash between, so
			// empty segments are dropped.
			string[] path = request.Url.AbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string method = request.HttpMethod;

			int status;
			Dictionary<string, object> answer;
			try
			{
				answer = Route(method, path, request, body, out status);
			}
			catch (Exception e)
			{
				status = 400;
				answer = Detail("Bad request: " + e.Message);
			}

			byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();

			Console.WriteLine("{0} {1} -> {2}", method, request.Url.PathAndQuery, status);
		}

		static Dictionary<string, object> Route(string method, string[] path, HttpListenerRequest request, string body, out int status)
		{
			status = 200;

			if (Is(path, "oauth2", "access_token") && method == "POST")
			{
				return GrantToken();
			}

			if (Is(path, "settings", "default") && method == "GET")
			{
				// No live settings: the game runs on its own configs.
				return new Dictionary<string, object> { { "settings", new Dictionary<string, object>() } };
			}

			if (Is(path, "player") && method == "POST")
			{
				return CreatePlayer(body, out status);
			}

			if (path.Length == 2 && path[0] == "player" && method == "GET")
			{
				return LoadPlayer(path[1], request.QueryString["last_sync"], out status);
			}

			if (path.Length == 2 && path[0] == "player" && method == "PUT")
			{
				return SavePlayer(path[1], body, out status);
			}

			if (path.Length == 3 && path[0] == "player" && path[2] == "notifs" && method == "GET")
			{
				if (!HasValidToken(request, out status))
				{
					return Detail("Invalid token");
				}
				// The inbox is empty: nothing here sends announcements or rewards.
				return new Dictionary<string, object>
				{
					{ "server_time", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss") },
					{ "notifications", new List<object>() }
				};
			}

			if (path.Length == 4 && path[0] == "player" && path[2] == "notifs" && path[3] == "mark_read" && method == "POST")
			{
				if (!HasValidToken(request, out status))
				{
					return Detail("Invalid token");
				}
				return MarkRead(body);
			}

			status = 404;
			return Detail("Not found.");
		}

		//_________________________________________________________________________________________
		/// <summary>
		/// The password grant: a new token for the form's client, valid for an hour.
		/// </summary>
		static Dictionary<string, object> GrantToken()
		{
			string token = Guid.NewGuid().ToString("N");
			tokens[token] = DateTime.UtcNow.AddSeconds(TokenLifetime);
			return new Dictionary<string, object>
			{
				{ "access_token", token },
				{ "token_type", "Bearer" },
				{ "expires_in", TokenLifetime }
			};
		}

		/// <summary>
		/// The header is "Bearer <token>" or "Bearer <token> <playerId>:<sessionId>"; the token
		/// must be one issued here and not expired.
		/// </summary>
		static bool HasValidToken(HttpListenerRequest request, out int status)
		{
			string header = request.Headers["Authorization"] ?? "";
			string[] parts = header.Split(' ');
			DateTime expiry;
			bool valid = parts.Length >= 2 && parts[0] == "Bearer" && tokens.TryGetValue(parts[1], out expiry) && expiry > DateTime.UtcNow;
			status = valid ? 200 : 401;
			return valid;
		}

		static Dictionary<string, object> MarkRead(string body)
		{
			// The form field read_notifs holds the ids joined by commas, e.g. "3,7".
			List<object> marked = new List<object>();
			string ids;
			if (!ParseForm(body).TryGetValue("read_notifs", out ids))
			{
				ids = "";
			}
			foreach (string id in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				marked.Add(int.Parse(id));
			}
			return new Dictionary<string, object>
			{
				{ "read_notifs", new Dictionary<string, object> { { "marked", marked } } }
			};
		}

		//_________________________________________________________________________________________
		static Dictionary<string, object> CreatePlayer(string body, out int status)
		{
			JsonElement json = JsonDocument.Parse(body).RootElement;
			string raveId = json.GetProperty("rave_id").GetString();
			if (players.ContainsKey(raveId))
			{
				status = 400;
				return Detail("Player already exists.");
			}

			PlayerRecord record = new PlayerRecord();
			record.saveData = json.GetProperty("save_data").GetString();
			record.lastSync = NewSyncTime();
			players[raveId] = record;

			status = 201;
			return new Dictionary<string, object> { { "rave_id", raveId }, { "last_sync", record.lastSync } };
		}

		/// <summary>
		/// Hands back the save. A last_sync that is not the save's own means another device saved
		/// since, which is reported as a session mismatch.
		/// </summary>
		static Dictionary<string, object> LoadPlayer(string raveId, string lastSync, out int status)
		{
			PlayerRecord record;
			if (!players.TryGetValue(raveId, out record))
			{
				status = 404;
				return Detail("Not found.");
			}

			status = 200;
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "rave_id", raveId },
				{ "save_data", record.saveData },
				{ "last_sync", record.lastSync }
			};
			if (lastSync != null && lastSync != record.lastSync)
			{
				answer["detail"] = SessionMismatch;
			}
			return answer;
		}

		/// <summary>
		/// Keeps the save when its last_sync is the save's own, or when it is forced, and answers
		/// with the new sync time.
		/// </summary>
		static Dictionary<string, object> SavePlayer(string raveId, string body, out int status)
		{
			PlayerRecord record;
			if (!players.TryGetValue(raveId, out record))
			{
				status = 404;
				return Detail("Not found.");
			}

			status = 200;
			JsonElement json = JsonDocument.Parse(body).RootElement;
			JsonElement value;
			string lastSync = json.TryGetProperty("last_sync", out value) ? value.GetString() : null;
			bool forced = json.TryGetProperty("force", out value) && value.GetString() == "true";
			if (!forced && lastSync != record.lastSync)
			{
				return Detail(SessionMismatch);
			}

			record.saveData = json.GetProperty("save_data").GetString();
			record.lastSync = NewSyncTime();

			Dictionary<string, object> answer = Detail("Player save data updated.");
			answer["last_sync"] = record.lastSync;
			return answer;
		}

		//_________________________________________________________________________________________
		static bool Is(string[] path, params string[] expected)
		{
			if (path.Length != expected.Length)
			{
				return false;
			}
			for (int i = 0; i < path.Length; i++)
			{
				if (path[i] != expected[i])
				{
					return false;
				}
			}
			return true;
		}

		static Dictionary<string, object> Detail(string text)
		{
			return new Dictionary<string, object> { { "detail", text } };
		}

		static string NewSyncTime()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ffffff");
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return form;
		}
	}
}
