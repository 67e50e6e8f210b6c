/*
 * Asset holding the enemy prefab list, reached through GetInstance, which loads it from Resources
 * on first use and caches it in a static field.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/AllEnemiesConfig", menuName = "Holy Ship Configs/Global Enemies Config")]
public class AllEnemiesConfig : ScriptableObject
{
    public List<BaseEnemy> prefabs;

    static AllEnemiesConfig instance;

    public static AllEnemiesConfig GetInstance()
    {
        if(instance != null)
            return instance;

        // If the asset is missing, Load returns null, so instance stays null and each later call
        // tries again.
        instance = Resources.Load<AllEnemiesConfig>("Data/Common/AllEnemiesConfig");
        return instance;
    }
}
