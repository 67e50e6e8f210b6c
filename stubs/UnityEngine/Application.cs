// Stand-in for the Unity engine: Application (data folder, network reachability).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// The folder named by PERSISTENT_DATA_PATH, else persistent/ in the working folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if(string.IsNullOrEmpty(path)) { path = Path.Combine(Directory.GetCurrentDirectory(), "persistent"); }
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The device's network: reachable, unless a test sets it to play a device without one.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
	}
}
