/*
 * Shows the boss title and the current level number, closes itself after closeTime real seconds,
 * and on close raises the event that ends the boss intro. Open stores the title key in a static
 * field that Start reads.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Torrobex.Game;

public class UIBossName : MonoBehaviour
{
    private static string uiName = "UIBossName";

    private static string titleToShow;

    [SerializeField]
    private Text bossNameTxt;

    [SerializeField]
    private Text levelNumberTxt;

    [SerializeField]
    private float closeTime = 3f;

    public static Canvas Open(string titleLoc)
    {
        titleToShow = titleLoc;
        return UIMgr.Open(uiName, false);
    }

    #region UI Flow

    void Start()
    {
        var level = Level.current;
        if (level == null) return;
        
        if (bossNameTxt != null)
        {
            bossNameTxt.text = I2LocUtil.Get(titleToShow);
        }
        if (levelNumberTxt != null){
            // Adds one to the zero-based stored level for display.
            levelNumberTxt.text = I2LocUtil.GetParam("Gameplay/level_num_title", PlayerData.Instance.GetCurrentGameLevel() + 1);
        }
        StartCoroutine(CloseCR());
    }

    
    private IEnumerator CloseCR()
    {
        yield return new WaitForSecondsRealtime(closeTime);
        UIMgr.Close(uiName);
    }

    void OnUIClose()
    {
        EventBus.Instance.BossIntroUIDone();
    }
    #endregion
}
