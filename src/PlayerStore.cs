using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torrobex.Game;
using UnityEngine;

/// <summary>
/// The store's rotating offers shown to this player, redrawn every offerResetSeconds.
/// </summary>
[Serializable]
public class PlayerStore : ISerializationCallbackReceiver
{
	public List<string> storeItemIDs = new List<string>();
	[NonSerialized] public DateTime lastRefreshTime;
	public string lastRefreshTimeStr;

	/// <summary>
	/// Never below zero.
	/// </summary>
	public TimeSpan OfferTimeLeft
	{
		get
		{
			StoreConfig config = StoreConfig.GetInstance();
			if (config == null)
			{
				return TimeSpan.Zero;
			}
			TimeSpan left = lastRefreshTime + TimeSpan.FromSeconds(config.offerResetSeconds) - TimeMgr.Now;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	/// <summary>
	/// Redraws the offers once their time is up; a new player's first call draws them.
	/// </summary>
	public void Update()
	{
		if (OfferTimeLeft <= TimeSpan.Zero)
		{
			Refresh();
		}
	}

	public void Refresh()
	{
		StoreConfig config = StoreConfig.GetInstance();
		if (config == null)
		{
			return;
		}

		storeItemIDs = config.GetRotatingOffers().Where(x => x != null).Select(x => x.id).ToList();
		lastRefreshTime = TimeMgr.Now;

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.StoreTimerRefreshed();
		}
	}

	public void OnBeforeSerialize()
	{
		lastRefreshTimeStr = lastRefreshTime.ToString(CultureInfo.InvariantCulture);
	}

	public void OnAfterDeserialize()
	{
		DateTime.TryParse(lastRefreshTimeStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastRefreshTime);
	}
}
