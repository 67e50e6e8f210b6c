/*
 * Level-up toast. Open shows it through UIMgr and stores the level number on it. Start clears the
 * pending-toast flag and closes the toast after closeTime seconds. OnUIClose then hands the level
 * to AddPendingLevelup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Torrobex.Game;

public class UILevelUpToast : MonoBehaviour
{
    static string uiName = "UILevelUpToast";
    int levelNum;
    [SerializeField]
    float closeTime = 1;

    public static Canvas Open(int level)
    {
        var canvas = UIMgr.Open(uiName, false);
        if (canvas != null)
        {
            var toast = canvas.GetComponent<UILevelUpToast>();
            if (toast != null)
            {
                toast.levelNum = level;
            }
        }
        return canvas;
    }

    IEnumerator Start()
    {
        PlayerData.Instance.xp.pendingLevelupToast = false;
        yield return new WaitForSeconds(closeTime);
        UIMgr.Close(uiName);
    }

    void OnUIClose()
    {
        PlayerData.Instance.xp.AddPendingLevelup(levelNum);
    }
}
