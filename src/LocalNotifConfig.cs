/*
 * Asset of localization keys for local notification titles and bodies, loaded from Resources on
 * the first GetInstance call and cached statically.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/LocalNotifConfig", menuName = "Holy Ship Configs/Common Configs/Local Notif Config")]
public class LocalNotifConfig : ScriptableObject {

    /// <summary>
    /// These defaults apply to a new asset; the saved asset's values override them once it is
    /// loaded.
    /// </summary>
    public string chestOpenTitleLoc = "HS/LocalNotif/ChestOpenTitle";
    public string chestOpenBodyLoc = "HS/LocalNotif/ChestOpenBody";
    public string offlineBossTitleLoc = "HS/LocalNotif/OfflineBossTitle";
    public string offlineBossBodyLoc = "HS/LocalNotif/OfflineBossBody";

    static LocalNotifConfig instance;
    public static LocalNotifConfig GetInstance()
    {
        if( instance != null )
            return instance;

        instance = Resources.Load<LocalNotifConfig>("Data/Common/LocalNotifConfig");
        return instance;
    }

}
