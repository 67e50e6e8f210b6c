/*
 * Holds one PlayerCrew per crew in CrewConfig and the ordered ids of the crew now in the deck.
 * Deck membership is by Info.id and capped at crewDeckSize. Adding to a full deck dismisses its
 * last entry, and the newcomer inherits that entry's cooldowns. After deserialization the crew
 * list is matched to the config, dropping unknown ids and adding missing ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrobex.Game;
using UnityEngine;

[Serializable]
public class PlayerCrewDeck : ISerializationCallbackReceiver
{
	public List<PlayerCrew> crew = new List<PlayerCrew>();
	public List<string> currentDeck = new List<string>();
	
	public PlayerCrewDeck()
	{
		// A new deck starts with one level-0 crew per config entry and no ids in the deck.
		Reset();
	}

	public void Reset()
	{
		crew.Clear();
		var config = CrewConfig.GetInstance();
		if (config == null)
		{
			return;
		}
		foreach(var info in config.AllCrewList)
		{
			crew.Add(new PlayerCrew() { infoId = info.id } );
		}
	}
	
	#region Deck related functions
	public bool HasNew
	{
		get
		{
			return crew.Any(x => !x.seenByPlayer);
		}
	}
	
	public bool IsEmpty
	{
		get
		{
			return currentDeck.Count == 0;
		}
	}
	
	public void AddContract(string crewId)
	{
		if (string.IsNullOrEmpty(crewId))
		{
			return;
		}
		// Matched by Info.id, so a crew whose info is missing never gets contracts.
		var targetCrew = crew.Find(x => x.Info != null && x.Info.id == crewId);
		if (targetCrew == null)
		{
			return;
		}
		
		targetCrew.AddContracts(1);
		EventBus.Instance.ContractAdded(crewId);
	}
	
	public void TakeCrewToDeck(PlayerCrew playerCrew)
	{
		if (playerCrew == null)
		{
			return;
		}
		if (playerCrew.Info == null)
		{
			return;
		}
		if (IsInDeck(playerCrew))
		{
			return;
		}

		PlayerCrew lastDismissed = null;
		
		// When the deck is full the last crew is dismissed to make room; a last id that no crew
		// has any more is dropped.
		if (currentDeck.Count >= CrewConfig.GetInstance().crewDeckSize)
		{
			lastDismissed = GetCurrentDeck().Last();
			DismissCrew(lastDismissed);
			if (lastDismissed == null)
			{
				currentDeck.RemoveAt(currentDeck.Count - 1);
			}
		}
		
		// Appended at the end, so the newest member is the next one dismissed when the deck is
		// full.
		currentDeck.Add(playerCrew.Info.id);

		EventBus.Instance.CrewTakenToDeck(playerCrew);
		if (lastDismissed != null)
		{
			// Done after the crew joins, using the skills it already holds.
			playerCrew.InheritCooldowns(lastDismissed);
		}
	}
	
	public void DismissCrew(PlayerCrew playerCrew)
	{
		if (playerCrew == null)
		{
			return;
		}
		if (playerCrew.Info == null)
		{
			return;
		}
		if (!IsInDeck(playerCrew))
		{
			return;
		}
		
		currentDeck.Remove(playerCrew.Info.id);
		EventBus.Instance.CrewRemovedFromDeck(playerCrew);
	}

	public List<PlayerCrew> GetCurrentDeck()
	{
		// Ids with no matching crew give null entries.
		return currentDeck.Select(id => crew.Find(x => x.Info != null && x.Info.id == id)).ToList();
	}

	public bool HasEmptySpace()
	{
		return currentDeck.Count < CrewConfig.GetInstance().crewDeckSize;
	}
	
	public bool IsInDeck(PlayerCrew playerCrew)
	{
		if (playerCrew == null)
		{
			return false;
		}
		if (playerCrew.Info == null)
		{
			return false;
		}
		return currentDeck.Contains(playerCrew.Info.id);
	}
	#endregion
	
	private void SyncWithCrewConfig()
	{
		var config = CrewConfig.GetInstance();
		if (config == null)
		{
			return;
		}
		
		// currentDeck is not touched here, so ids of removed crew resolve to null in
		// GetCurrentDeck.
		crew.RemoveAll(x => !config.AllCrewList.Exists(c => c.id == x.infoId));
		
		foreach (var info in config.AllCrewList.Where(info => !crew.Exists(x => x.infoId == info.id)))
		{
			crew.Add(new PlayerCrew() {infoId = info.id});
		}
	}
	
	#region ISerializationCallbackReceiver implementation
	public void OnBeforeSerialize()
	{
		
	}
	public void OnAfterDeserialize()
	{
		SyncWithCrewConfig();
	}
	#endregion
}
