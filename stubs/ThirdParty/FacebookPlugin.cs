// Stand-in for the Facebook plugin: there is no Facebook session, so nothing is posted.
using UnityEngine;

public static class FacebookPlugin
{
	/// <summary>
	/// Returns false: the player is not signed in with Facebook.
	/// </summary>
	public static bool postMessageToWall(string message)
	{
		Debug.Log("FacebookPlugin.postMessageToWall: not posted, no Facebook session: " + message);
		return false;
	}
}
