/*
 * Shows a brief multi-kill banner with the kill count, a tiered description and the reward, then
 * closes itself after closeTime seconds. Open passes its arguments through static fields that
 * Start of the opened screen reads, so the values from the latest Open call are the ones shown.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Torrobex.Game;

public class UIMultiKill : MonoBehaviour
{
    private static string uiName = "UIMultiKill";
    private static int count;
    /// <summary>
    /// Stored by Open and run from OnUIClose if set.
    /// </summary>
    private static System.Action onClose;
    private static Price ccyReward;

    [SerializeField]
    private Text countTxt;
    [SerializeField]
    private Text descTxt;
    [SerializeField]
    private UIPriceDisplay priceDisplay;
    [SerializeField]
    private string killCountLoc;
    [SerializeField]
    private string[] multiKillLocs;
    [SerializeField]
    private float closeTime = 1f;


    public static Canvas Open(int killsCount, Price reward, System.Action onCloseAction)
    {
        count = killsCount;
        ccyReward = reward;
        onClose = onCloseAction;

        return UIMgr.Open(uiName);
    }

    private void Start()
    {
        if (countTxt != null)
        {
            countTxt.text = I2LocUtil.GetParam(killCountLoc, count);
        }

        if (descTxt != null)
        {
            // Maps the kill count to a description slot: with minMultiKill 3, a count of 3 uses
            // slot 1 and a count of 4 uses slot 2. An index outside the array leaves the text as
            // it was.
            int locIndex = count - GlobalConfig.GetInstance().minMultiKill + 1;
			if (0 <= locIndex && locIndex < multiKillLocs.Length)
				descTxt.text = I2LocUtil.Get(multiKillLocs[locIndex]);
        }

        if(priceDisplay != null)
        {
            priceDisplay.Fill(ccyReward, false);
        }

        StartCoroutine(CloseCR());
    }

    private IEnumerator CloseCR()
    {
        // WaitForSeconds uses scaled time, so a time scale of zero holds the banner open.
        yield return new WaitForSeconds(closeTime);
        UIMgr.Close(uiName);
    }

    private void OnUIClose()
    {
        if (onClose != null)
            onClose();
    }

}
