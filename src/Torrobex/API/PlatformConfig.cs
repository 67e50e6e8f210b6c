/*
 * Unity asset holding connection settings for three server environments, exposing the set chosen
 * by server through pass-through properties. The asset is loaded from Resources on first access,
 * and OnEnable may override the selected environment from HSUtil.GetServer.
 */
using UnityEngine;

namespace Torrobex.API
{
	[CreateAssetMenu(fileName = "Assets/Resources/PlatformConfig", menuName = "Torrobex Config/Platform/Create Config")]
	public class PlatformConfig : ScriptableObject {

		public enum Server {
			Development,
			Staging,
			Production
		}

		public Server server;

		[System.Serializable]
		public class Details {
			public string torrobexURL;
			public string username;
			public string password;
			public string clientID;
			public string clientSecret;
			public string assetBundleURL;
		}

		public Details developmentDetails;
		public Details stagingDetails;
		public Details productionDetails;

		private static PlatformConfig instance;

		public static PlatformConfig Instance 
		{
			get{
				// Resources.Load returns null if no asset named PlatformConfig sits under a
				// Resources folder; in that case the lookup runs again on the next access.
				if (null == instance) {
					instance = Resources.Load<PlatformConfig>("PlatformConfig");	
				}
				return instance;
			}
		}

		/// <summary>
		/// Any server value other than Development or Staging selects the production details.
		/// </summary>
		public Details ActiveDetails
		{
			get { 
				if (server == Server.Development) {
					return developmentDetails;
				} 

				if (server == Server.Staging) {
					return stagingDetails;
				}

				return productionDetails;
			}
		}

		public string TorrobexURL
		{
			get { return ActiveDetails.torrobexURL;	}
		}

		public string Username
		{
			get { return ActiveDetails.username;	}
		}

		public string Password
		{
			get { return ActiveDetails.password;	}
		}

		public string ClientID
		{
			get { return ActiveDetails.clientID;	}
		}

		public string ClientSecret
		{
			get { return ActiveDetails.clientSecret;	}
		}

		public string AssetBundleURL
		{
			get { return ActiveDetails.assetBundleURL; }
		}

		/// <summary>
		/// An unmatched or null string leaves the serialized server value unchanged; the comparison
		/// is exact and case-sensitive.
		/// </summary>
		void OnEnable() 
		{
			string serverString = HSUtil.GetServer();
			if (string.Equals (serverString, "development")) {
				server = Server.Development;
			} else if (string.Equals (serverString, "staging")) {
				server = Server.Staging;
			} else if (string.Equals (serverString, "production")) {
				server = Server.Production;
			}
		}


	}
}
