using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/ChestTiersConfig", menuName = "Holy Ship Configs/Chests/Chest Tiers config")]
public class ChestTiersConfig : ScriptableObject
{
	[SerializeField]
	private List<ChestTierInfo> tiers = new List<ChestTierInfo>();

	public List<ChestTierInfo> AllTiers
	{
		get { return tiers; }
	}

	private static ChestTiersConfig instance = null;
	public static ChestTiersConfig GetInstance()
	{
		// Loaded from Resources on the first call, then cached.
		return instance ?? (instance = Resources.Load<ChestTiersConfig>("Data/Common/ChestTiersConfig"));
	}

	public ChestTierInfo GetInfo(string id)
	{
		// Returns null when no tier has that id.
		return tiers.Find(x => x.id == id);
	}
}
