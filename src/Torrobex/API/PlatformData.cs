/*
 * Gives static, typed access to the platform session values stored in the SecurePrefs profile
 * named by PROFILE_NAME. Each setter writes to the in-memory profile without committing, which
 * only marks the profile dirty. The values reach disk when Save is called, and IsDirty reports
 * whether such a write is pending. Getters fall back to their default when the key is missing or
 * holds null.
 */
using System.Collections;
using System.Collections.Generic;
using Torrobex.Game;

namespace Torrobex.API {

	public class PlatformData
	{
		private const string PROFILE_NAME = "pltfrm";
		private const string KEY_TRIAL_STATE = "trialState";
		private const string KEY_PLAYER_ID = "playerId";
		private const string KEY_ACCESS_TOKEN = "aToken";
		private const string KEY_ACCESS_TOKEN_EXPIRY = "aTExpiry";
		private const string KEY_PLAYER_VERIFIED = "playerVerified";
		private const string KEY_PLAYER_RESENT_ONCE = "playerResentOnce";
		private const string KEY_SESSION_ID = "sId";
		private const string KEY_FB_ID = "fbId";
		private const string KEY_SUB_STATE = "subState";
		private const string KEY_SUB_LAST_CHECK = "subLastCheck";

		public static string trialState {
			// Defaults to null rather than an empty string, unlike the other string values here.
			get { return SecurePrefs.Get<string>(PROFILE_NAME, KEY_TRIAL_STATE, null); }
			set { SecurePrefs.Set<string>(PROFILE_NAME, KEY_TRIAL_STATE, value, false); }
		}

		public static string playerID {
			get { return SecurePrefs.Get<string>(PROFILE_NAME, KEY_PLAYER_ID, string.Empty); }
			set { SecurePrefs.Set<string>(PROFILE_NAME, KEY_PLAYER_ID, value, false); }
		}

		public static string accessToken {
			get { return SecurePrefs.Get<string>(PROFILE_NAME, KEY_ACCESS_TOKEN, string.Empty); }
			set { SecurePrefs.Set<string>(PROFILE_NAME, KEY_ACCESS_TOKEN, value, false); }
		}

		/// <summary>
		/// Stored as seconds since the Unix epoch. 0 is used when no token exists or a token was
		/// rejected, and any current time counts as past it.
		/// </summary>
		public static int accessTokenExpiry {
			get { return SecurePrefs.Get<int>(PROFILE_NAME, KEY_ACCESS_TOKEN_EXPIRY, 0); }
			set { SecurePrefs.Set<int>(PROFILE_NAME, KEY_ACCESS_TOKEN_EXPIRY, value, false); }
		}

		public static bool playerVerified {
			get { return SecurePrefs.Get<bool>(PROFILE_NAME, KEY_PLAYER_VERIFIED, false); }
			set { SecurePrefs.Set<bool>(PROFILE_NAME, KEY_PLAYER_VERIFIED, value, false); }
		}

		public static bool playerResentOnce {
			get { return SecurePrefs.Get<bool>(PROFILE_NAME, KEY_PLAYER_RESENT_ONCE, false); }
			set { SecurePrefs.Set<bool>(PROFILE_NAME, KEY_PLAYER_RESENT_ONCE, value, false); }
		}

		public static string sessionID {
			get { return SecurePrefs.Get<string>(PROFILE_NAME, KEY_SESSION_ID, string.Empty); }
			set { SecurePrefs.Set<string>(PROFILE_NAME, KEY_SESSION_ID, value, false); }
		}

		public static string fbID {
			get { return SecurePrefs.Get<string>(PROFILE_NAME, KEY_FB_ID, string.Empty); }
			set { SecurePrefs.Set<string>(PROFILE_NAME, KEY_FB_ID, value, false); }
		}
			
		public static bool subState {
			get { return SecurePrefs.Get<bool>(PROFILE_NAME, KEY_SUB_STATE, false); }
			set { SecurePrefs.Set<bool>(PROFILE_NAME, KEY_SUB_STATE, value, false); }
		}

		public static string subLastCheck {
			get { return SecurePrefs.Get<string>(PROFILE_NAME, KEY_SUB_LAST_CHECK, string.Empty); }
			set { SecurePrefs.Set<string>(PROFILE_NAME, KEY_SUB_LAST_CHECK, value, false); }
		}

		public static bool IsDirty() {
			return SecurePrefs.IsDirty(PROFILE_NAME);
		}

		/// <summary>
		/// GetProfile pulls the profile from disk into the SecurePrefs cache, or starts an empty
		/// one, so later getters read from memory.
		/// </summary>
		public static void Load() {
			IDictionary profile = SecurePrefs.GetProfile(PROFILE_NAME);
			if (profile == null) {
				SecurePrefs.Save(PROFILE_NAME);
			}
		}

		/// <summary>
		/// Returns false when the profile could not be written, for example when encryption yields
		/// no data.
		/// </summary>
		public static bool Save() {
			return SecurePrefs.Save(PROFILE_NAME);
		}

	}
}
