/*
 * Asset bundling the in-game object, the boost pool, timing values and three sized multiplier
 * boosts with their localization keys, loaded from Resources by GetInstance and cached in a static
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/MermandoConfig", menuName = "Holy Ship Configs/Common Configs/Mermando Config")]
public class MermandoConfig : ScriptableObject
{
    public MermanObject ingameObject;

    public List<ConsumableInfo> boostsPool;

    public float cooldownTime;
    public float appearInterval;

    public ConsumableInfo boostMultiplierSmall;
    public ConsumableInfo boostMultiplierMedium;
    public ConsumableInfo boostMultiplierLarge;

    public string multiplierSmallLoc;
    public string multiplierMediumLoc;
    public string multiplierLargeLoc;
	
	static MermandoConfig instance;
    /// <summary>
    /// A missing asset gives null, and each later call makes a fresh load attempt.
    /// </summary>
    public static MermandoConfig GetInstance()
    {
        if( instance != null )
            return instance;

        instance = Resources.Load<MermandoConfig>("Data/Common/MermandoConfig");
        return instance;
    }
}
