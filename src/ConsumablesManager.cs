/*
 * Tracks the consumables a player owns and has activated. PlayerConsumables keeps two lists, and
 * UseConsumable moves an item from inventory to active and calls PlayerConsumable.OnStart to start
 * its timer; for boss tickets OnStart also refills the shared ticket counter. Each
 * PlayerConsumable looks up its config by id and caches it. Its Update either counts down with
 * frame time or compares wall-clock time against the activation moment, then marks the item done
 * and raises the ended event. The activation time is also stored as a string, because Unity's
 * serializer does not store System.DateTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Torrobex.Game;

[System.Serializable]
public class PlayerConsumable : ISerializationCallbackReceiver
{
	public string consumableId;
	public System.DateTime activateRealTime;
	public string activateRealTimeStr;
	public float timeLeft;
	public bool done;

	/// <summary>
	/// The config is looked up on first access. Only a non-null result is cached, so an unknown id
	/// is looked up again on every read.
	/// </summary>
	public ConsumableInfo Info
	{
		get
		{
			if (cachedInfo == null)
				cachedInfo = ConsumablesConfig.GetInstance().GetInfo(consumableId);
			return cachedInfo;
		}
	}
	public void OnStart()
	{
		if (Info == null)
			return;

		switch (Info.type)
		{
			case ConsumableInfo.Type.BossTicket:
				// Boss tickets refill the counter in PlayerData to the configured count;
				// GetProgress later measures use against that same count.
				PlayerData.Instance.consumables.bossTicketsLeft = GlobalConfig.GetInstance().bossTicketCount;
				break;
		}

		AudioMgr.Instance.PlaySFX(Info.sfxClip);

		// For realtime items this value is only a fallback, since CalcTimeLeft derives their
		// remaining time from activateRealTime.
		timeLeft = Info.timeActive;
		activateRealTime = TimeMgr.Now;
	}
	bool IsTimed
	{
		get
		{
			return Info != null && Info.timeActive > 0;
		}
	}
	/// <summary>
	/// Returns the used fraction. For example, timeActive 60 with 15 s left gives 0.75, and a boss
	/// ticket with 4 of 10 tickets left gives 0.6. Untimed types other than boss tickets return 0.
	/// </summary>
	public float GetProgress()
	{
		if (Info == null)
			return 0;

		float result = 0;
		if (IsTimed)
		{
			result = 1 - (CalcTimeLeft() / Info.timeActive);
		}
		else
		{
			switch(Info.type)
			{
				case ConsumableInfo.Type.BossTicket:
					result = 1 - (PlayerData.Instance.consumables.bossTicketsLeft / (float)GlobalConfig.GetInstance().bossTicketCount);
					break;
			}
		}

		return result;
	}
	/// <summary>
	/// Ends the item at once, whatever time is left; the done flag then makes Update skip it.
	/// </summary>
	public void DoEnd()
	{
		done = true;
		OnEnd();
	}

	void OnEnd()
	{
		EventBus.Instance.ConsumableEffectEnded(this);
	}
	/// <summary>
	/// Realtime items use activation time plus timeActive minus now, so time keeps passing while
	/// the game is closed. For example, activation at 10:00:00 with 300 s, checked at 10:04:00,
	/// gives 60. The result can go negative.
	/// </summary>
	public float CalcTimeLeft()
	{
		var result = timeLeft;
		if (Info.isRealtime)
		{
			float timeActive = Info.timeActive;
			System.DateTime end = activateRealTime + System.TimeSpan.FromSeconds(timeActive);

			result = (float)(end - TimeMgr.Now).TotalSeconds;
		}
		return result;
	}
	public void Update()
	{
		if (done)	return;

		if (!IsTimed)
			return;

		// Only non-realtime items tick with Time.deltaTime, which is scaled by timeScale, so they
		// pause whenever the game's time scale is 0.
		if (!Info.isRealtime)
			timeLeft -= Time.deltaTime;

		// Setting done before OnEnd means the ended event fires once per activation.
		if (CalcTimeLeft() <= 0)
		{
			done = true;
			timeLeft = 0;
			OnEnd();
		}
	}
	/// <summary>
	/// Refreshes the serialized string before each save; OnAfterDeserialize parses it back after a
	/// load.
	/// </summary>
	public void OnBeforeSerialize()
	{
		activateRealTimeStr = activateRealTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Written and parsed with the invariant culture.
	/// </summary>
	public void OnAfterDeserialize()
	{
		activateRealTime = System.Convert.ToDateTime(activateRealTimeStr, System.Globalization.CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// Private and not marked SerializeField, so Unity does not save it and it is rebuilt from
	/// consumableId after a load.
	/// </summary>
	private ConsumableInfo cachedInfo;
}

[System.Serializable]
public class PlayerConsumables : ISerializationCallbackReceiver
{
	public int bossTicketsLeft;
	public List<PlayerConsumable> inventory = new List<PlayerConsumable>();
	/// <summary>
	/// Finished items stay in this list, flagged done, until EndConsumable removes them.
	/// </summary>
	public List<PlayerConsumable> active = new List<PlayerConsumable>();

	/// <summary>
	/// An unknown id resolves to null, which the other overload ignores.
	/// </summary>
	public void AddToInventory(string infoId)
	{
		var info = ConsumablesConfig.GetInstance().GetInfo(infoId);
		AddToInventory(info);
	}

	public void AddToInventory(ConsumableInfo info)
	{
		if (info == null)
			return;

		var consumable = new PlayerConsumable
		{
			consumableId = info.id,
		};
		inventory.Add(consumable);
		EventBus.Instance.ConsumableAddedToInventory(consumable);
	}

	void RemoveFromInventory(PlayerConsumable consumable)
	{
		inventory.Remove(consumable);
	}

	/// <summary>
	/// The item leaves inventory and joins active before OnStart sets its timer, so listeners to
	/// the used event see it already started.
	/// </summary>
	public void UseConsumable(PlayerConsumable consumable)
	{
		if (consumable == null)
			return;

		RemoveFromInventory(consumable);
		active.Add(consumable);
		consumable.OnStart();
		EventBus.Instance.ConsumableUsed(consumable);
	}

	public void EndConsumable(ConsumableInfo info)
	{
		// Removes every active entry with this info id, so duplicate activations of one consumable
		// end together.
		active.RemoveAll(x => x.Info.id == info.id);
	}
	public PlayerConsumable GetFirstOfTypeInventory(ConsumableInfo.Type type)
	{
		return inventory.FirstOrDefault(x => x.Info != null && x.Info.type == type);
	}

	public PlayerConsumable GetFirstByInfoInventory(ConsumableInfo info)
	{
		// Matches by reference or by equal id, so a different ConsumableInfo instance with the
		// same id still counts.
		return inventory.FirstOrDefault(x => x.Info == info || x.Info != null && info != null && (string.Equals(x.Info.id, info.id)));
	}

	public bool HasActiveOfType(ConsumableInfo.Type type)
	{
		return active.Any(x => x.Info.type == type);
	}

	public PlayerConsumable GetFirstOfTypeActive(ConsumableInfo.Type type)
	{
		return active.FirstOrDefault(x => x.Info != null && x.Info.type == type);
	}

	/// <summary>
	/// Compares Info by reference only, unlike GetFirstByInfoInventory.
	/// </summary>
	public bool HasActiveOfInfo(ConsumableInfo info)
	{
		for (int i = 0; i < active.Count; i++)
			if (active[i].Info == info)
				return true;
		return false;
	}

	/// <summary>
	/// Appends to the caller's list without clearing it. Type.All and Condition.All are wildcards
	/// in the query, while ActorType.All is a wildcard on the perk. A consumable active twice
	/// contributes its perks twice.
	/// </summary>
	public void GetPerks(List<Perk> perks, Perk.Type type, Perk.Condition condition, ActorType targetType)
	{
		for (int i = 0; i < active.Count; i++)
		{
			PlayerConsumable c = active[i];
			// A null or unknown consumable is skipped; the entries after it still contribute.
			if (c == null || c.Info == null)
			{
				continue;
			}

			for (int j = 0; j < c.Info.perks.Count; j++)
			{
				Perk p = c.Info.perks[j];
				if (p.type == type || type ==Perk.Type.All)
				{
					if (p.condition == condition || condition == Perk.Condition.All)
					{
						if (p.actorType == ActorType.All || p.actorType == targetType)
						{
							perks.Add(p);
						}
					}
				}
			}
		}
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
	}
}
