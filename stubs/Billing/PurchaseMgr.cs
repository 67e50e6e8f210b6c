// Stand-in for the billing service (PurchaseMgr): purchases go through the publisher SDK stand-in, which answers unpaid.
using System;

/// <summary>
/// The game's side of in-app billing, over the publisher SDK's store service: a purchase is begun
/// with the store, and the store's answer arrives as a purchase notification, which is handed to
/// that purchase's callback.
/// </summary>
public static class PurchaseMgr
{
	private static string currentProductID;
	private static Action<SDKStatus> pendingCallback;

	/// <summary>
	/// The product of the purchase begun last.
	/// </summary>
	public static string CurrentProductID
	{
		get { return currentProductID; }
	}

	//_____________________________________________________________________________________________
	public static void InitializeObservers()
	{
		NotificationCenter.Instance.AddObserver(OnPurchaseSucceeded, "NOTIFICATION_PURCHASE_SUCCEEDED");
		NotificationCenter.Instance.AddObserver(OnPurchaseFailed, "NOTIFICATION_PURCHASE_FAILED");
	}

	public static void InitializeService()
	{
		bfgPurchaseAndroid.setupService();
		bfgPurchaseAndroid.startUsingService();
	}

	public static bool CanPurchase(string productID)
	{
		return bfgPurchase.canStartPurchase(productID);
	}

	/// <summary>
	/// The callback hears Success or Failed once the store has answered; a purchase the store
	/// cannot begin fails at once.
	/// </summary>
	public static void Purchase(string productID, Action<SDKStatus> callback)
	{
		currentProductID = productID;
		pendingCallback = callback;

		if (!bfgPurchaseAndroid.beginPurchase(productID))
		{
			Answer(SDKStatus.Failed);
		}
	}

	//_____________________________________________________________________________________________
	private static void OnPurchaseSucceeded(string notification)
	{
		Answer(SDKStatus.Success);
	}

	private static void OnPurchaseFailed(string notification)
	{
		Answer(SDKStatus.Failed);
	}

	private static void Answer(SDKStatus status)
	{
		Action<SDKStatus> callback = pendingCallback;
		pendingCallback = null;

		if (callback != null)
		{
			callback(status);
		}
	}
}
