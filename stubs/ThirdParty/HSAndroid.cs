// Stand-in for the game's Android native bridge (HSAndroid): one log line per call.
using UnityEngine;

public static class HSAndroid
{
	public static void InitializeListener()
	{
		Debug.Log("HSAndroid.InitializeListener");
	}
}
