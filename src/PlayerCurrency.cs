using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's balances, one folded amount per currency, and the one-time gem flags.
/// </summary>
[Serializable]
public class PlayerCurrency
{
	public Price amounts = new Price();

	public bool hasReceivedLoginGems;
	public bool hasReceivedRatingGems;

	public int GetAmount(CcyType type)
	{
		return amounts.GetAmount(type);
	}

	/// <summary>
	/// A negative amount takes currency away; the balance is not checked.
	/// </summary>
	public void Add(CcyType type, int amount)
	{
		amounts.Set(type, GetAmount(type) + amount);
	}

	public void ClearCcy(CcyType type)
	{
		amounts.Set(type, 0);
	}
}

/// <summary>
/// Rewards held back until the next prestige, which scales their currency into the prestige chest.
/// </summary>
[Serializable]
public class PlayerPendingRewards
{
	public List<Reward> rewards = new List<Reward>();

	public int GetTotalCurrency(CcyType type)
	{
		return rewards.Sum(x => x.currency == null ? 0 : x.currency.GetAmount(type));
	}
}
