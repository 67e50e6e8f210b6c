// Stand-in for the video ads plugin (VungleMgr): an ad is always available and plays to its end at once.
using System;
using UnityEngine;

public static class VungleMgr
{
	public static void Initialize()
	{
		Debug.Log("VungleMgr.Initialize");
	}

	public static bool IsAdAvailable()
	{
		return true;
	}

	/// <summary>
	/// The ad plays to its end at once: the callback hears that it was completed.
	/// </summary>
	public static void PlayAd(Action<bool> onAdEnd)
	{
		Debug.Log("VungleMgr.PlayAd: ad played to its end");
		onAdEnd(true);
	}
}
