using System;

/// <summary>
/// The two skills a crew member brings at one crew level: one for its drone, one for the ship.
/// </summary>
[Serializable]
public class CrewSkillInfo
{
	public SkillConfig droneSkillConfig;
	public SkillConfig shipSkillConfig;
}
