/*
 * Designer-made asset describing one consumable: its id, kind, rarity, text keys, art, buff,
 * perks, how long it lasts and whether that time runs in real time, and its store entry. The two
 * properties turn the kind into use rules by checking the player's current consumables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Consumables/New consumable", menuName = "Holy Ship Configs/Consumables/ConsumableInfo")]
public class ConsumableInfo : ScriptableObject
{
	public enum Type
	{
		Simple,
		Revive,
		BossTicket,
		ShipStorm
	}

	public string id;
	public string analyticsId;
	public Type type;
	public Rarity rarity;
	public string titleLoc;
	public string descLoc;

	public Sprite icon;
	public Sprite bottomPanelIcon;
	public Texture currencyTexture;

	public BuffConfig buffConfig;

	public List<Perk> perks;

	public float timeActive;
	[Tooltip("Realtime means time is counting even when game is closed")]
	public bool isRealtime = false;

	public GameObject vfxPrefab;
	public AudioClip sfxClip;

	public StoreItemInfo storeItemInfo;
	public bool displayInPanel = true;
	public bool displayPositive = true;

	public bool CanUseAnytime
	{
		get
		{
			// Simple and ShipStorm items can be used only while no item of the same info is
			// active, Revive never from here, and a boss ticket only when no tickets are left.
			switch (type)
			{
				case Type.Simple:
					return !PlayerData.Instance.consumables.HasActiveOfInfo(this);
				
				case Type.Revive:
					return false;

				case Type.BossTicket:
					return PlayerData.Instance.consumables.bossTicketsLeft <= 0;
				
				case Type.ShipStorm:
					return !PlayerData.Instance.consumables.HasActiveOfInfo(this);
			}
			return false;
		}
	}

	public bool CanBeSaved
	{
		get
		{
			// Only boss tickets count as savable.
			return (type == Type.BossTicket);
		}
	}
}
