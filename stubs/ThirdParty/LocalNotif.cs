// Stand-in for the device's local notifications plugin: one log line per call.
using UnityEngine;

public static class LocalNotif
{
	public static void Register()
	{
		Debug.Log("LocalNotif.Register");
	}

	public static void ClearAllNotified()
	{
		Debug.Log("LocalNotif.ClearAllNotified");
	}

	public static void Add(int secondsFromNow, string title, string body, int badgeNumber)
	{
		Debug.Log(string.Format("LocalNotif.Add in {0} s title={1} body={2} badge={3}", secondsFromNow, title, body, badgeNumber));
	}
}
