/*
 * Loads the list of all consumable assets from Resources on first use and caches it, then looks
 * items up by id or picks a random one of a given rarity.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/ConsumablesConfig", menuName = "Holy Ship Configs/Consumables/Consumables config")]
public class ConsumablesConfig : ScriptableObject
{
	public List<ConsumableInfo> infos;

    private static ConsumablesConfig instance = null;
	public static ConsumablesConfig GetInstance()
	{
		return instance ?? (instance = Resources.Load<ConsumablesConfig>("Data/Common/ConsumablesConfig"));
	}
    
	public ConsumableInfo GetInfo(string id)
	{
		// Find returns null when no id matches; with duplicate ids, the first in list order wins.
		return infos.Find(x => x.id == id);
	}

	public ConsumableInfo GetRandomForRarity(Rarity rarity)
	{
		List<ConsumableInfo> forRarity = infos.FindAll(x => x.rarity == rarity);
		return forRarity.Random();
	}
}
