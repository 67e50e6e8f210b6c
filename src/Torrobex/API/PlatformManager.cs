/*
 * Sends authenticated requests to the platform's HTTP API and maps their results to ApiResponse
 * values. Every call through CallApiRequest first runs GetAccessToken. That method reuses the
 * stored token while more than the buffer remains, and otherwise requests a password grant. The
 * dispatcher then adds the Authorization and Accept headers and sends the request.
 * HandleApiResponse turns HTTP statuses into ApiResponse codes. On a 401 it clears the stored
 * token expiry or session id, so the next call requests new ones. Token, expiry and session live
 * in PlatformData, while the server address and credentials are copied from PlatformConfig when
 * the singleton is created.
 */
using System;
using System.Collections.Generic;
using Torrobex.Game;
using Flight.Utils;
using UnityEngine;

namespace Torrobex.API
{
	public class PlatformManager
	{
		private static PlatformManager instance;
		/// <summary>
		/// Safety margin: a token is treated as expired 30 seconds before its stated expiry.
		/// </summary>
		private int accessTokenExpiryBuffer = 30; // seconds
		/// <summary>
		/// Blocks overlapping grant requests. It is reset when the grant ends, answered or not.
		/// </summary>
		private bool hasPendingAccessTokenRequest = false;

		[HideInInspector]
		public string torrobexURL;
		[HideInInspector]
		public string username;
		[HideInInspector]
		public string password;
		[HideInInspector]
		public string clientID;
		[HideInInspector]
		public string clientSecret;

		public enum ForcedMboxParams
		{
			None,
			ForceUnreal,
			ForceReal
		}


		// singleton
		public static PlatformManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlatformManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Loads the stored profile first, so later PlatformData reads come from memory. Config
		/// values are copied once, so changing PlatformConfig.server afterwards does not affect
		/// this instance; without a config asset the fields stay null.
		/// </summary>
		public PlatformManager()
		{ 
			PlatformData.Load ();
			var platformConfig = PlatformConfig.Instance;
			if (platformConfig != null)
			{
				this.torrobexURL = platformConfig.TorrobexURL;
				this.username = platformConfig.Username;
				this.password = platformConfig.Password;
				this.clientID = platformConfig.ClientID;
				this.clientSecret = platformConfig.ClientSecret;
			}
		}

		private bool HasSessionId
		{
			get { return !string.IsNullOrEmpty(PlatformData.sessionID); }
		}

		public static ApiResponse HandleApiResponse(Request request, bool requiresSession = true, bool requiresAccessToken = true)
		{
			// A request that carries no response, such as one cut short while offline, counts as a
			// gateway timeout.
			if(request.response == null)
			{
				return ApiResponse.GatewayTimeout;
			}

			Response response = request.response;
			switch (response.status) {
			case 200:
			case 201:
				return ApiResponse.Success;
			case 401:
				// The 401 body must be JSON with a detail string. The two checks are independent,
				// so a detail naming both problems clears both values and returns SessionInvalid,
				// because that check runs last.
				Dictionary<string, object> responseDict = (Dictionary<string, object>)Torrobex.Game.Json.Deserialize (response.Text);
				string responseString = (string)responseDict ["detail"];
				var handledApiResponse = ApiResponse.Failed;

				if (requiresAccessToken && responseString.Contains("Invalid token"))
				{
					// An expiry of 0 makes AccessTokenValid fail, forcing a new grant on the next
					// call.
					PlatformData.accessTokenExpiry = 0;
					PlatformData.Save ();
					handledApiResponse = ApiResponse.AccessTokenInvalid;
				}

				if (requiresSession && responseString.Contains("Device session is invalid"))
				{
					PlatformData.sessionID = string.Empty;
					PlatformData.Save ();
					handledApiResponse = ApiResponse.SessionInvalid;
				}

				return handledApiResponse;
			case 406:
				return ApiResponse.IncompatibleVersion;
			case 503:
				return ApiResponse.ServerMaintenance;
			default:
				return ApiResponse.Failed;
			}
		}


		///////////////////////////////////////////////////////////////////////////////////
		/// LOGIN
		///////////////////////////////////////////////////////////////////////////////////
		public Request GetAccessToken(Action<ApiResponse, bool> callback = null, bool force = false)
		{
			// While a grant is in flight, a second caller gets Success with false and no new
			// request is made; CallApiRequestDispatcher treats that false as AccessTokenInvalid.
			if (hasPendingAccessTokenRequest)
			{
				if (callback != null)
				{
					// nothing to update
					callback(ApiResponse.Success, false);
				}
				return null;
			}

			// force requests a new token even when the stored one is still valid.
			if (AccessTokenValid() && !force)
			{
				if (callback != null)
				{
					// nothing to update, but the access token is still valid
					callback(ApiResponse.Success, true);
				}
				return null;
			}
			// Set before sending; it is cleared in the offline branch and in the request callback
			// of GetAccessTokenDispatcher.
			hasPendingAccessTokenRequest = true;

			string url = this.torrobexURL + "/oauth2/access_token/";
			WWWForm form = new WWWForm();
			form.AddField("username", this.username);
			form.AddField("password", this.password);
			form.AddField("client_id", this.clientID);
			form.AddField("client_secret", this.clientSecret);
			form.AddField("grant_type", "password");

			Request request = new Request("post", url, form);
			GetAccessTokenDispatcher(request, callback);
			return request;
		}

		/// <summary>
		/// Only a 200 reply is parsed. Expiry becomes current epoch seconds plus expires_in, for
		/// example now 1000 plus 3600 gives 4600.
		/// </summary>
		private bool ParseAccessToken(Response response)
		{
			if (response != null && response.status == 200)
			{
				string responseString = response.Text;
				var responseDict = Flight.Utils.Json.Deserialize(responseString) as Dictionary<string, object>;
				var accessToken = (string)responseDict["access_token"];
				var accessTokenExpiry = GetSecondsSinceEpoch() + (int)responseDict["expires_in"];

				PlatformData.accessToken = accessToken;
				PlatformData.accessTokenExpiry = accessTokenExpiry;
				PlatformData.Save ();
				return true;
			}
			return false;
		}

		private void GetAccessTokenDispatcher(Request request, Action<ApiResponse, bool> callback = null)
		{
			// general request preprocess
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				request.isDone = true;
				// Grant requests skip the session and token handling in HandleApiResponse, so a
				// 401 here never clears the stored session or expiry.
				ApiResponse apiResponse = HandleApiResponse(request, false, false);
				hasPendingAccessTokenRequest = false;
				if (callback != null)
				{
					callback(apiResponse, false);
				}
				return;
			}

			Action<Request> requestCallback = (req) => 
			{
				ApiResponse apiResponse = HandleApiResponse(req, false, false);
				// isSuccess is true only for status 200 with a parsed token, so a 201 maps to
				// Success yet reports false.
				bool isSuccess = ParseAccessToken(req.response);
				hasPendingAccessTokenRequest = false;
				if (callback != null) {
					callback (apiResponse, isSuccess);
				}
			};

			request.Send(requestCallback);
		}

		private bool AccessTokenValid()
		{
			var now = GetSecondsSinceEpoch();
			var expiry = PlatformData.accessTokenExpiry;
			// Example: with expiry 4600 the token counts as valid only while now is below 4570.
			return now + this.accessTokenExpiryBuffer < expiry;
		}

		private int GetSecondsSinceEpoch()
		{
			var epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Truncated to whole seconds as an int, matching the int expiry stored in
			// PlatformData.
			return (int)(DateTime.UtcNow - epochStart).TotalSeconds;
		}


		///////////////////////////////////////////////////////////////////////////////////
		/// WEB REQUEST
		///////////////////////////////////////////////////////////////////////////////////
		public Request CallApiRequest(
			string path, 
			WWWForm form, 
			string method, 
			Action<Request, ApiResponse> callback = null, 
			bool requiresSessionId = true,
			bool printToConsole = true)
		{
			// The endpoints in this class begin with a slash and are appended to the configured
			// base URL.
			var request = new Request (method, this.torrobexURL + path, form);
			CallApiRequestDispatcher(request, callback, requiresSessionId);
			return request;
		}

		private void CallApiRequestDispatcher(Request request, Action<Request, ApiResponse> callback = null, bool requiresSessionId = true)
		{
			// general request preprocess
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				request.isDone = true;
				// Offline, the request is marked done and reported without being sent and without
				// any token check.
				ApiResponse apiResponse = HandleApiResponse(request, requiresSessionId);
				if (callback != null) {
					callback (request, apiResponse);
				}
				return;
			}


			// Runs after the token check. Network-level failures are passed through and a false
			// token result becomes AccessTokenInvalid. In each early exit the callback gets a null
			// request and the request is marked done.
			Action<ApiResponse, bool> accessTokenCallback = delegate(ApiResponse apiResponse, bool isSuccess) {
                if (apiResponse == ApiResponse.GatewayTimeout ||
					apiResponse == ApiResponse.ServerMaintenance ||
					apiResponse == ApiResponse.Failed)
                {
					if (callback != null) {
						callback (null, apiResponse);
					}
					request.isDone = true;
                    return;
                }

				if (!isSuccess)
				{
					if (callback != null) {
						callback (null, ApiResponse.AccessTokenInvalid);
					}
					request.isDone = true;
					return;
				}

				var accessToken = PlatformData.accessToken;
				var playerId = PlatformData.playerID;
				string authString = null;
				// Session calls send the token, player id and session id, e.g. "Bearer T p1:s9";
				// other calls send only the token.
				if (requiresSessionId)
				{
					if (!HasSessionId)
					{
						if (callback != null) {
							callback (null, ApiResponse.SessionInvalid);
						}
						request.isDone = true;
						return;
					}

					var sessionId = PlatformData.sessionID;
					authString = string.Format("Bearer {0} {1}:{2}", accessToken, playerId, sessionId);
				}
				else
				{

					authString = string.Format("Bearer {0}", accessToken);
				}


				request.AddHeader("Authorization", authString);
				// Matches only when the request URI's original string is exactly this path.
				if (string.Equals(request.uri.OriginalString, "/iap/purchase/verify")) {
					request.SetHeader ("Content-Type", "application/x-www-form-urlencoded");
				}

				string acceptHeader = "application/json";
				// Only production requests carry client_version with the app build number; a 406
				// reply maps to IncompatibleVersion.
				if (PlatformConfig.Instance.server == PlatformConfig.Server.Production) {
					acceptHeader += string.Format("; client_version=bld{0}",VersionApp.Instance.buildNumber);
				}

				request.AddHeader ("Accept", acceptHeader);

				// Without a callback the request is sent and its result is not inspected.
				if (callback == null) {
					request.Send ();
					return;
				}


				// if we got an access token proceed to make request
				Action<Request> requestCallback = (req) => 
				{
					// Responses are checked with the caller's session requirement, so a
					// session-related 401 on these calls clears the stored session id.
					ApiResponse handledApiResponse = HandleApiResponse(req, requiresSessionId);
					callback(req, handledApiResponse);
				};
				request.Send(requestCallback);
			};

			// force is false, so a stored token with more than the buffer left is reused without a
			// network call.
			GetAccessToken (accessTokenCallback, false);
		}


		///////////////////////////////////////////////////////////////////////////////////
		/// NOTIFICATIONS
		///////////////////////////////////////////////////////////////////////////////////

		public Request PlayerGetNotifications(string playerId, 
			Action<ApiResponse, Dictionary<string, object>> callback = null)
		{
			var endpoint = string.Format("/player/{0}/notifs/", playerId);
			var form = new WWWForm();

			// With no callback the GET is sent and its reply is ignored.
			if (callback == null) {
				return CallApiRequest (endpoint, form, "GET");
			}

			Action<Request, ApiResponse> apiRequestCallback = delegate(Request request, ApiResponse apiResponse) {
				if(apiResponse != ApiResponse.Success)
				{
					callback(apiResponse, null);
					return;
				}

				// The body is deserialized as a JSON object and passed on whole; InboxManager
				// reads server_time and notifications from it.
				var response = request.response;
				var responseDict = 
					(Dictionary<string, object>)Flight.Utils.Json.Deserialize (response.Text);
				callback (apiResponse, responseDict);
			};

			return CallApiRequest (endpoint, form, "GET", apiRequestCallback);
		}

		/***
		 * Mark the notifications in the toMark array as read.
		 * The server returns a "read_notifs" field into the response dictionary
		 * referring to the ids that have been marked.
		 */
		public Request PlayerMarkNotifications(string playerId,
			int[] notificationIds,
			Action<ApiResponse, Dictionary<string, object>> callback
		)
		{
			var endpoint = string.Format("/player/{0}/notifs/mark_read/", playerId);
			var form = new WWWForm();
			// Ids are sent as one comma-separated field, e.g. {3, 7, 12} becomes "3,7,12"; an
			// empty array sends an empty string.
			form.AddField("read_notifs", string.Join(",", Array.ConvertAll(notificationIds, i => i.ToString())));

			if (callback == null) {
				return CallApiRequest (endpoint, form, "POST");
			}

			Action<Request, ApiResponse> apiRequestCallback = delegate(Request request, ApiResponse apiResponse) {
				if (apiResponse != ApiResponse.Success){
					callback(apiResponse, null);
					return;
				}

				var response = request.response;
				var responseDict =
					(Dictionary<string, object>)Flight.Utils.Json.Deserialize(response.Text);
				callback(apiResponse, responseDict);
			};

			return CallApiRequest(endpoint, form, "POST", apiRequestCallback);
		}

		///////////////////////////////////////////////////////////////////////////////////
		/// S3
		///////////////////////////////////////////////////////////////////////////////////

		public Request S3PresignedUrl(string s3Region, string s3Path, Action<ApiResponse, string> callback = null)
		{
			// Region and path are substituted directly into the query string.
			var endpoint = "/asset_bundle/presigned_url/?s3region={0}&s3path={1}";
			endpoint = string.Format (endpoint, s3Region, s3Path);

			var form = new WWWForm();

			if (callback == null) {
				// requiresSessionId is false, so this call needs only an access token and no
				// player session.
				return CallApiRequest (endpoint, form, "GET", null, false);
			}

			Action<Request, ApiResponse> apiRequestCallback = delegate(Request request, ApiResponse apiResponse) {
				if(apiResponse != ApiResponse.Success)
				{
					callback(apiResponse, null);
					return;
				}

				var response = request.response;
				var responseDict = 
					(Dictionary<string, object>)Flight.Utils.Json.Deserialize (response.Text);
				// On success the reply must contain presigned_url, which is the only value passed
				// to the caller.
				var url = (string)responseDict ["presigned_url"];
				callback (apiResponse, url);
			};

			return CallApiRequest (endpoint, form, "GET", apiRequestCallback, false);
		}

		private T GetDictVal<T>(Dictionary<string, object> source, string key)
		{
			return GetDictVal<T>(source, key, default(T));
		}

		private T GetDictVal<T>(Dictionary<string, object> source, string key, T defaultValue)
		{
			if (!source.ContainsKey(key))
			{
				return defaultValue;
			}
			return (T)source[key];
		}
	}
}
