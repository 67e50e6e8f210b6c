// Stand-in for the publisher SDK: sign-in (bfgRave), reporting, rating, store purchases, notifications and the native message bridge.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Sign-in. As a device's SDK keeps its session, a start is signed in to the account kept in the
/// device's saved data (nobody on a new device); presenting sign-in signs in to the account that
/// the setting SIGN_IN_ACCOUNT names, else the kept one, else a new local player, and keeps it
/// there (so two devices that the setting joins share it). Sign-out ends the session but keeps
/// whose account it was, so the next sign-in on the device is the same player; a launch after
/// sign-out starts signed out.
/// </summary>
public static class bfgRave
{
	private static string raveId;

	// The kept account's id, and a second line once its session has ended.
	private static string AccountFile
	{
		get { return Path.Combine(Application.persistentDataPath, "SignInAccount.txt"); }
	}

	private static string[] Kept
	{
		get { return File.Exists(AccountFile) ? File.ReadAllLines(AccountFile) : new string[0]; }
	}

	// The session: the account kept on the device while its session goes on, read when first asked for.
	private static string RaveId
	{
		get
		{
			string[] kept = raveId == null ? Kept : null;
			if (kept != null && kept.Length == 1)
			{
				raveId = kept[0];
			}
			return raveId;
		}
	}

	public static bool isAuthenticated()
	{
		return RaveId != null;
	}

	/// <summary>
	/// The signed-in player's id, null while nobody is signed in.
	/// </summary>
	public static string currentRaveId()
	{
		return RaveId;
	}

	public static void presentSignIn()
	{
		if (RaveId == null)
		{
			raveId = Environment.GetEnvironmentVariable("SIGN_IN_ACCOUNT");
			if (string.IsNullOrEmpty(raveId))
			{
				string[] kept = Kept;
				raveId = kept.Length > 0 ? kept[0] : "local" + Guid.NewGuid().ToString("N");
			}
			File.WriteAllText(AccountFile, raveId);
		}
		Debug.Log("bfgRave.presentSignIn: signed in as " + raveId);
	}

	public static void presentProfile()
	{
		Debug.Log("bfgRave.presentProfile: " + raveId);
	}

	public static void logoutCurrentUser()
	{
		string signedOut = RaveId;
		Debug.Log("bfgRave.logoutCurrentUser: " + signedOut + " signed out");
		if (signedOut != null)
		{
			File.WriteAllLines(AccountFile, new string[] { signedOut, "signed out" });
		}
		raveId = null;
	}

	/// <summary>
	/// Would take over a sign-in from another app of the publisher; there is none here.
	/// </summary>
	public static void performCrossAppLogin()
	{
		Debug.Log("bfgRave.performCrossAppLogin: no other app signed in");
	}
}

/// <summary>
/// Analytics: one log line per event with everything it was given.
/// </summary>
public static class bfgGameReporting
{
	public static void logCustomEventSerialized(string name, long value, long value2, string details1, string details2, string details3, string additionalDetails)
	{
		Debug.Log(string.Format("bfgGameReporting.logCustomEventSerialized name={0} value={1} value2={2} details1={3} details2={4} details3={5} additionalDetails={6}",
			name, value, value2, details1, details2, details3, additionalDetails));
	}

	public static void logLevelStart(string levelId)
	{
		Debug.Log("bfgGameReporting.logLevelStart " + levelId);
	}

	public static void logLevelFinished(string levelId)
	{
		Debug.Log("bfgGameReporting.logLevelFinished " + levelId);
	}
}

/// <summary>
/// The rating prompt, which cannot be shown here.
/// </summary>
public static class bfgRating
{
	public static bool canShowMainMenuRateButton()
	{
		return false;
	}

	public static void userDidSignificantEvent()
	{
		Debug.Log("bfgRating.userDidSignificantEvent");
	}
}

public static class bfgPurchase
{
	public static bool canStartPurchase(string productId)
	{
		return true;
	}
}

/// <summary>
/// The store's billing service. It answers every purchase at once, by the purchase notification,
/// that nothing was paid; only a test may set answerPaid.
/// </summary>
public static class bfgPurchaseAndroid
{
	public static bool answerPaid = false;

	public static void setupService()
	{
		Debug.Log("bfgPurchaseAndroid.setupService");
	}

	public static bool startUsingService()
	{
		Debug.Log("bfgPurchaseAndroid.startUsingService");
		return true;
	}

	public static void stopUsingService()
	{
		Debug.Log("bfgPurchaseAndroid.stopUsingService");
	}

	public static bool beginPurchase(string productId)
	{
		Debug.Log("bfgPurchaseAndroid.beginPurchase " + productId + (answerPaid ? ": paid" : ": not paid"));
		NotificationCenter.Instance.PostNotification(answerPaid ? "NOTIFICATION_PURCHASE_SUCCEEDED" : "NOTIFICATION_PURCHASE_FAILED");
		return true;
	}

	public static void completePurchase(string productId)
	{
		Debug.Log("bfgPurchaseAndroid.completePurchase " + productId);
	}

	public static void finishPurchase(string productId)
	{
		Debug.Log("bfgPurchaseAndroid.finishPurchase " + productId);
	}

	/// <summary>
	/// No app store and no store user are known here; the product information is not loaded.
	/// </summary>
	public static string getAppstoreName()
	{
		return null;
	}

	public static string getCurrentUser()
	{
		return null;
	}

	public static string productInformation()
	{
		return null;
	}
}

public delegate void NotificationHandler(string notification);

/// <summary>
/// The SDK's notifications by name: each posted notification calls the observers added for it,
/// with its name.
/// </summary>
public class NotificationCenter
{
	private static NotificationCenter instance;

	private readonly Dictionary<string, List<NotificationHandler>> observers = new Dictionary<string, List<NotificationHandler>>();

	public static NotificationCenter Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new NotificationCenter();
			}
			return instance;
		}
	}

	public void AddObserver(NotificationHandler handler, string notificationName)
	{
		List<NotificationHandler> handlers;
		if (!observers.TryGetValue(notificationName, out handlers))
		{
			handlers = new List<NotificationHandler>();
			observers[notificationName] = handlers;
		}
		handlers.Add(handler);
	}

	public void RemoveObserver(NotificationHandler handler, string notificationName)
	{
		List<NotificationHandler> handlers;
		if (observers.TryGetValue(notificationName, out handlers))
		{
			handlers.Remove(handler);
		}
	}

	public void PostNotification(string notificationName)
	{
		List<NotificationHandler> handlers;
		if (!observers.TryGetValue(notificationName, out handlers))
		{
			return;
		}
		foreach (NotificationHandler handler in handlers.ToArray())
		{
			handler(notificationName);
		}
	}
}

/// <summary>
/// The object the native SDK sends its messages to; no native SDK runs here, so none arrive.
/// </summary>
public class UnityMessageHandler : MonoBehaviour
{
}
