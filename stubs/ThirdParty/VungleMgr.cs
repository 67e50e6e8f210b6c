// Stand-in for the video ads plugin (VungleMgr): an ad is always available and plays to its end at once.
using System;
using UnityEngine;

/// <summary>
/// Every ad plays to its end; only a test may set adSkipped, which ends the next ads unfinished.
/// </summary>
public static class VungleMgr
{
	public static bool adSkipped = false;

	public static void Initialize()
	{
		Debug.Log("VungleMgr.Initialize");
	}

	public static bool IsAdAvailable()
	{
		return true;
	}

	/// <summary>
	/// The ad ends at once: the callback hears whether it was completed.
	/// </summary>
	public static void PlayAd(Action<bool> onAdEnd)
	{
		Debug.Log("VungleMgr.PlayAd: " + (adSkipped ? "ad skipped" : "ad played to its end"));
		onAdEnd(!adSkipped);
	}
}
