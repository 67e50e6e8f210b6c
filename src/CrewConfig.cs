using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/CrewConfig", menuName = "Holy Ship Configs/Crew/Crew config")]
public class CrewConfig : ScriptableObject
{
	[SerializeField]
	private List<CrewInfo> crewList = new List<CrewInfo>();

	/// <summary>
	/// Contracts needed to reach each crew level, level 1 first.
	/// </summary>
	[SerializeField]
	private List<int> contractsPerLevel = new List<int>();

	public int crewDeckSize = 3;
	public int crewMaxLevel = 5;
	public float crewDroneAppearDelay = 1f;
	public bool resetSkillCooldown;

	public List<CrewInfo> AllCrewList
	{
		get { return crewList; }
	}

	private static CrewConfig instance = null;
	public static CrewConfig GetInstance()
	{
		// Loaded from Resources on the first call, then cached.
		return instance ?? (instance = Resources.Load<CrewConfig>("Data/Common/CrewConfig"));
	}

	public CrewInfo GetInfo(string id)
	{
		// Returns null when no crew has that id.
		return crewList.Find(x => x.id == id);
	}

	public CrewInfo GetRandomForRarity(Rarity rarity)
	{
		List<CrewInfo> forRarity = crewList.FindAll(x => x.rarity == rarity);
		return forRarity.Random();
	}

	/// <summary>
	/// Levels past the end of the list use its last entry.
	/// </summary>
	public int ContractsForLevel(int level)
	{
		return contractsPerLevel[Mathf.Clamp(level - 1, 0, contractsPerLevel.Count - 1)];
	}
}
