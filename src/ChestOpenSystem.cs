using Torrobex.Game;
using System.Collections;
using UnityEngine;

/// <summary>
/// Opens chests into their rewards: chests picked up in the level, chests opened from the stash,
/// and the prestige chest. A locked chest picked up in the level goes to the stash instead.
/// </summary>
public class ChestOpenSystem : MonoBehaviour
{
	[Tooltip("Seconds the open animation plays before the reward is given.")]
	[SerializeField]
	private float openDuration = 1f;

	private static ChestOpenSystem current = null;

	public static ChestOpenSystem Current
	{
		get { return current; }
	}

	void Awake()
	{
		current = this;
	}

	void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}

	void OnEnable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
		{
			return;
		}

		bus.OnChestPickup += OnChestPickup;
		bus.OnStashChestOpen += OnStashChestOpen;
		bus.OnStashChestForceFinish += OnStashChestForceFinish;
	}

	void OnDisable()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
		{
			return;
		}

		bus.OnChestPickup -= OnChestPickup;
		bus.OnStashChestOpen -= OnStashChestOpen;
		bus.OnStashChestForceFinish -= OnStashChestForceFinish;
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// A chest is picked up only once, whether by a tap or by a perk.
	/// </summary>
	void OnChestPickup(IngameChestObject chestObj)
	{
		if (chestObj == null || chestObj.done)
		{
			return;
		}

		chestObj.done = true;
		StartCoroutine(CollectCR(chestObj));
	}

	IEnumerator CollectCR(IngameChestObject chestObj)
	{
		EventBus bus = EventBus.Instance;
		bus.ChestOpen(chestObj);

		chestObj.PlayOpen();
		yield return new WaitForSeconds(openDuration);

		Reward reward = null;
		if (chestObj.PlayerChest.IsLocked)
		{
			yield return StartCoroutine(ToStashCR(chestObj));
		}
		else
		{
			reward = chestObj.GenerateReward();
			// The ship's Reward perks (the gold boosts among them) raise the chest's coins.
			PerksSystem perks = HSUtil.GetPlayerPerksSystem();
			if (perks != null)
			{
				reward.currency.Set(CcyType.Coins, perks.ModifyReward(reward.currency.GetAmount(CcyType.Coins)));
			}
			PlayerData.Instance.GiveReward(reward, chestObj.transform.position);
		}

		bus.ChestOpenRewardsEnd(chestObj, reward);
		bus.ChestDestroy(chestObj);
	}

	/// <summary>
	/// With the stash full the player may free a slot or discard the chest; closing the popup
	/// without freeing one discards it.
	/// </summary>
	IEnumerator ToStashCR(IngameChestObject chestObj)
	{
		EventBus bus = EventBus.Instance;
		PlayerData playerData = PlayerData.Instance;

		if (!playerData.chests.HasFreeSlot)
		{
			bus.LockedChestPickup(chestObj);

			bool discarded = false;
			UIStashFull.Open(chestObj.PlayerChest, () =>
			{
				discarded = true;
				bus.StashChestDiscarded(chestObj);
			});
			yield return new WaitUntil(() => !UIMgr.IsOpen(UIStashFull.uiName));

			if (discarded || !playerData.chests.HasFreeSlot)
			{
				yield break;
			}
		}

		playerData.chests.AddChest(chestObj.PlayerChest);
		bus.ChestAddToStash(chestObj);
	}

	//_____________________________________________________________________________________________
	void OnStashChestOpen(PlayerChest playerChest, ChestFlow chestFlow)
	{
		if (playerChest == null)
		{
			return;
		}

		StartCoroutine(OpenCR(playerChest.GenerateReward(), playerChest, chestFlow));
	}

	/// <summary>
	/// A stash chest paid for is done opening at once, as when its timer runs out.
	/// </summary>
	void OnStashChestForceFinish(PlayerChest playerChest)
	{
		playerChest.lockType = PlayerChest.LockType.Unlocked;
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// The prestige chest holds the given reward rather than a roll of its tier.
	/// </summary>
	public IEnumerator PrestigeChestCR(Reward reward, PlayerChest chest)
	{
		yield return StartCoroutine(OpenCR(reward, chest, ChestFlow.Prestige));
	}

	IEnumerator OpenCR(Reward reward, PlayerChest chest, ChestFlow chestFlow)
	{
		yield return new WaitForSecondsRealtime(openDuration);

		PlayerData.Instance.GiveReward(reward);

		EventBus.Instance.StashChestOpenDone(chest, chestFlow);
	}
}
