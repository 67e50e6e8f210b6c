/*
 * Level title card. Open stores the title key and opens the UI. Start fills in the localized title
 * and the stage number, then closes the card after closeTime real seconds.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Torrobex.Game;

public class UIMapName : MonoBehaviour
{
    static string uiName = "UIMapName";
    /// <summary>
    /// Static so the key stored by Open is available when the new instance's Start runs.
    /// </summary>
    static string titleToShow = "UIMapName";
    [SerializeField]
    Text levelNameTxt;
    [SerializeField]
    Text levelNumberTxt;
	[SerializeField]
	string stageTitleLoc;

    [SerializeField]
    float closeTime = 3;

    public static Canvas Open(string titleLoc)
    {
        titleToShow = titleLoc;
        return UIMgr.Open(uiName, false);
    }

    void Start()
    {
        var level = Level.current;
        // Without a current level nothing is filled in, but the card still closes.
        if (level == null)
        {
            StartCoroutine(CloseCR());
            return;
        }
        
        if (levelNameTxt != null)
        {
            levelNameTxt.text = I2LocUtil.Get(titleToShow);
        }
        
        if(levelNumberTxt != null && stageTitleLoc != null)
        {
            // The game level is zero-based, so level 0 is shown as stage 1.
            levelNumberTxt.text = I2LocUtil.GetParam(stageTitleLoc, PlayerData.Instance.GetCurrentGameLevel() + 1);
        }

        StartCoroutine(CloseCR());
    }

    IEnumerator CloseCR()
    {
        // Real time keeps the card closing on schedule even when timeScale is 0.
        yield return new WaitForSecondsRealtime(closeTime);
        UIMgr.Close(uiName);
    }
}
