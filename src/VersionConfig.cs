using UnityEngine;

/// <summary>
/// The version of the game's bundle, reported with the analytics. Loaded from
/// Resources/Data/Common/VersionConfig.
/// </summary>
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/VersionConfig", menuName = "Holy Ship Configs/VersionConfig")]
public class VersionConfig : ScriptableObject
{
    public string bundleVersion;

    static VersionConfig instance;

    public static VersionConfig Instance
    {
        get { return instance ?? (instance = Resources.Load<VersionConfig>("Data/Common/VersionConfig")); }
    }
}
