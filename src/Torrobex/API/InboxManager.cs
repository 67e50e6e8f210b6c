/*
 * Keeps the current player's inbox in memory. Load asks PlatformManager for the player's
 * notifications and rebuilds the list from the server reply. MarkAsRead sends ids to the server
 * and records the ones it confirms in a local set of read ids. Unread notifications are the loaded
 * ones whose id is not in that set, and MarkAllAsRead marks exactly those. Both server calls need
 * a player id from PlatformData and change state only inside their callbacks, so the list and the
 * read set change when the reply arrives, not when Load or MarkAsRead return.
 */
using System;
using System.Collections.Generic;

namespace Torrobex.API
{
	public class InboxManager
	{
		/// <summary>
		/// Created lazily by Instance; the public constructor still allows separate instances, each
		/// with its own list and read set.
		/// </summary>
		private static InboxManager instance;
		/// <summary>
		/// Ids the server has confirmed as read; each successful load prunes it to ids still
		/// present in the inbox.
		/// </summary>
		private HashSet<int> readCache;
		/// <summary>
		/// Refilled on every Load; GetAllNotifications hands out this same list, so callers see it
		/// emptied and then refilled.
		/// </summary>
		private List<Notification> notifications;

		public InboxManager()
		{
			this.readCache = new HashSet<int>();
			this.notifications = new List<Notification>();
		}

		public static InboxManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new InboxManager();
				}
				return instance; 
			} 
		}

		/// <summary>
		/// With clearCache true the read set is emptied before fetching, so every loaded
		/// notification counts as unread until it is marked again.
		/// </summary>
		public void Load(bool clearCache = false)
		{
			if (clearCache)
			{
				Clear();
			}

			string pid = PlatformData.playerID;
			if (string.IsNullOrEmpty(pid)){
				Log.Debug("No registered player in PlatformData.");
				return;
			}

			// The list is emptied before the request is sent, so it stays empty if the request
			// fails, and until the reply arrives.
			notifications.Clear();

			Action<ApiResponse, Dictionary<string, object>> callback = 
				delegate(ApiResponse apiResponse, Dictionary<string, object> responseDict) {
				if(apiResponse != ApiResponse.Success){
					Log.Debug("Failed to Load Inbox!");
					return;
				}

				HashSet<int> fetchedIds = new HashSet<int>();
				// server_time may be absent; a null string passed to Convert.ToDateTime gives
				// DateTime.MinValue, and the same holds for expires_on below.
				string serverTimestamp = GetDictVal<string>(responseDict, "server_time");
				DateTime serverTime = Convert.ToDateTime(serverTimestamp);
				// Local clock at receipt, stored with serverTime so RemainingTime can measure
				// elapsed time on the device without comparing the two clocks.
				DateTime retrievalTime = DateTime.Now;
				List<object> notifObjects = (List<object>)responseDict["notifications"];
				foreach (object notifObject in notifObjects) {
					Dictionary<string, object> notifDict = (Dictionary<string, object>)notifObject;
					int notifId = (int)notifDict["id"];
					Notification.Type notifType = Notification.GetNotificationType((string)notifDict["type"]);
					string notifTitle = (string)notifDict["title"];
					string notifMessage = (string)notifDict["message"];
					string notifTimestamp = (string)notifDict["timestamp"];

					string attachmentCode = GetDictVal<string>(notifDict, "attachment_code");
					string expiresOnString = GetDictVal<string>(notifDict, "expires_on");
					// attachment_quantity is optional and defaults to 0; Convert.ToInt32 accepts
					// whichever numeric type the JSON parser produced.
					int attachmentQuantity = !notifDict.ContainsKey ("attachment_quantity") ? 0 :
						Convert.ToInt32 (notifDict ["attachment_quantity"]);
					Notification notification = new Notification(notifId, notifType, notifTitle, notifMessage, 
						notifTimestamp, Convert.ToDateTime(expiresOnString), serverTime, attachmentCode, attachmentQuantity, retrievalTime);
					fetchedIds.Add(notifId);

					notifications.Add(notification);
					Log.Debug("Notification: id=" + notification.id 
						+ " message=" + notification.message 
						+ " timestamp=" + notification.timestamp);
				}

				// Drops read ids for notifications the server no longer returns. For example, a
				// read set {4, 9} with fetched ids {9, 11} leaves {9}.
				readCache.RemoveWhere(cachedId => !fetchedIds.Contains(cachedId));
				Log.Debug("readCache size: " + readCache.Count);
			};

			PlatformManager.Instance.PlayerGetNotifications(pid, callback);
		}

		public void Clear()
		{
			readCache.Clear();
		}

		public List<Notification> GetAllNotifications()
		{
			return notifications;
		}

		/// <summary>
		/// Returns a new list in the loaded order, so editing it does not change the inbox.
		/// </summary>
		public List<Notification> GetUnreadNotifications()
		{
			List<Notification> unreadNotifications = new List<Notification>();
			foreach (var notification in notifications) {
				if (!readCache.Contains(notification.id)){
					unreadNotifications.Add(notification);
				}
			}
			return unreadNotifications;
		}

		public void MarkAsRead(int[] toMark)
		{
			string pid = PlatformData.playerID;
			if (string.IsNullOrEmpty(pid)){
				Log.Debug("No registered player in PlatformData.");
				return;
			}

			Action<ApiResponse, Dictionary<string, object>> callback = 
				delegate(ApiResponse apiResponse, Dictionary<string, object> responseDict) {
				if(apiResponse != ApiResponse.Success){
					Log.Debug("Failed to Mark Notifications!");
					return;
				}

				Dictionary<string, object> readNotifsDict 
					= (Dictionary<string, object>)responseDict["read_notifs"];

				// Only ids the server lists under read_notifs.marked are added, so any id it did
				// not mark stays unread locally.
				object[] markedObjects = ((List<object>)readNotifsDict["marked"]).ToArray();
				foreach (object markedObject in markedObjects) {
					int notifId = (int)markedObject;
					readCache.Add(notifId);
				}
				Log.Debug("readCache size: " + readCache.Count);
			};

			PlatformManager.Instance.PlayerMarkNotifications(pid, toMark, callback);
		}

		/// <summary>
		/// Sends the ids of all currently unread notifications in one request; with none unread,
		/// MarkAsRead is still called with an empty array.
		/// </summary>
		public void MarkAllAsRead()
		{
			List<Notification> toMark = GetUnreadNotifications();
			List<int> idsToMark = new List<int> ();
			foreach (Notification notif in toMark) {
				idsToMark.Add (notif.id);
			}
			MarkAsRead (idsToMark.ToArray ());
		}

		private T GetDictVal<T>(Dictionary<string, object> source, string key)
		{
			return GetDictVal<T>(source, key, default(T));
		}

		/// <summary>
		/// Returns defaultValue only when the key is missing; a present key is cast directly to T.
		/// </summary>
		private T GetDictVal<T>(Dictionary<string, object> source, string key, T defaultValue)
		{
			if (!source.ContainsKey(key))
			{
				return defaultValue;
			}
			return (T)source[key];
		}
	}

	public class Notification
	{
		public readonly int id;
		public readonly Type type;
		public readonly string title;
		public readonly string message;
		public readonly string timestamp;
		public readonly DateTime expiry;
		public readonly DateTime serverTime;
		public readonly string attachmentCode;
		public readonly int attachmentAmount;
		public readonly DateTime retrievalTime;

		public enum Type 
		{
			Announcement, CurrencyReward, ItemReward
		}

		public Notification (int id, 
		                     Type type, 
		                     string title, 
		                     string message, 
		                     string timestamp, 
		                     DateTime expiry, 
		                     DateTime serverTime, 
		                     string attachmentCode,
		                     int attachmentAmount,
		                     DateTime retrievalTime)
		{
			this.id = id;
			this.type = type;
			this.title = title;
			this.message = message;
			this.timestamp = timestamp;
			this.expiry = expiry;
			this.serverTime = serverTime;
			this.attachmentCode = attachmentCode;
			this.attachmentAmount = attachmentAmount;
			this.retrievalTime = retrievalTime;
		}

		/// <summary>
		/// Maps the server's short type codes; an unrecognized or null code falls back to
		/// Announcement.
		/// </summary>
		public static Type GetNotificationType(string code)
		{
			switch (code) {
			case "cure":
				return Type.CurrencyReward;
			case "anno":
				return Type.Announcement;
			case "itre":
				return Type.ItemReward;
			default:
				 return Type.Announcement;
			}
		}

		/// <summary>
		/// Remaining time by the server clock at retrieval, minus device time elapsed since. For
		/// example, expiry 12:00, server time 11:00 and retrieval 5 minutes ago give 55 minutes.
		/// The value goes negative once the notification has expired.
		/// </summary>
		public TimeSpan RemainingTime{
			get {
				return expiry - serverTime - (DateTime.Now - retrievalTime);
			}
		}
	}
}
