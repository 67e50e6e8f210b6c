/*
 * Asset describing one quest: its localization keys, its icon, the stat it tracks with a target
 * value, and its reward preset.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Assets/Resources/Data/Quests/New quest", menuName = "Holy Ship Configs/Quests/QuestInfo")]
[System.Serializable]
public class QuestInfo : ScriptableObject
{
	public string id;

	public string titleLoc;
	public string descLoc;
	
	public Sprite icon;

	public StatType stat;
	public int		targetValue;


	public RewardPreset rewardPreset;

}
