using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// The build number of this app, sent to the server with each call. Loaded from
	/// Resources/VersionApp.
	/// </summary>
	[CreateAssetMenu(fileName = "Assets/Resources/VersionApp", menuName = "Torrobex Config/Version App")]
	public class VersionApp : ScriptableObject
	{
		public int buildNumber;

		static VersionApp instance;

		public static VersionApp Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load<VersionApp>("VersionApp");
				}
				return instance;
			}
		}
	}
}
