/*
 * Asset listing world cells to bake, loaded from Resources by GetInstance and cached in a static
 * field; a failed load leaves it null and is retried on the next call.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/BakingConfig", menuName = "Holy Ship Configs/Global Baking Config")]
public class IslandBakingConfig : ScriptableObject
{
    public List<WorldCell> cellsToBake;

    static IslandBakingConfig instance;

    public static IslandBakingConfig GetInstance()
    {
        if(instance != null)
            return instance;

        instance = Resources.Load<IslandBakingConfig>("Data/Common/BakingConfig");
        return instance;
    }
}
