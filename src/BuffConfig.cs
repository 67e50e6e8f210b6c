using Torrobex.Game;
using System;
using UnityEngine;

/// <summary>
/// A buff as data: what kind it is, how likely it starts, how long it lasts and how often and how
/// strongly it acts while active.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Buffs/New buff", menuName = "Holy Ship Configs/Buffs/Buff Config")]
public class BuffConfig : ScriptableObject
{
	public Buff.Type type;

	[Range(0f, 1f)]
	public float activateChance = 1f;

	public float activeTime;
	public float actPerSecond = 1f;

	[Tooltip("Portion of the source skill damage per act, 1 = 100%.")]
	public float value;

	public string detailLoc;
	public Sprite iconForPerk;

	public Buff GenerateBuff(Actor source, Actor target, IngameSkill skill)
	{
		return new Buff(this, source, target, skill);
	}
}
