/*
 * Shows a countdown for noRepairTimeout seconds and then closes itself; Open stores the callback
 * that OnUIClose runs. Start records the start time, and UpdateCR refreshes the remaining whole
 * seconds every half second of real time until the countdown ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Torrobex.Game;

public class UINoRepairTransition : MonoBehaviour
{
    private static string uiName = "UINoRepairTransition";
    private static System.Action onClose;

    [SerializeField]
    private Text timeTxt;

    private System.DateTime startTime;

    public static Canvas Open(System.Action closeAct)
    {
        onClose = closeAct;

        return UIMgr.Open(uiName);
    }

    private void Start()
    {
        startTime = TimeMgr.Now;

        StartCoroutine(UpdateCR());
    }

    private IEnumerator UpdateCR()
    {
        float totalTime = GlobalConfig.GetInstance().noRepairTimeout;
        // Elapsed time is measured from TimeMgr.Now rather than by adding up the waits, so long
        // frames do not skew it.
        float timeSpent = (float)(TimeMgr.Now - startTime).TotalSeconds;
        while (timeSpent < totalTime)
        {
            if (timeTxt != null)
            {
                // Rounded up: 10 seconds in total with 3.2 spent shows 7. A timeout of zero or
                // less closes the screen without ever showing a number.
                timeTxt.text = Mathf.CeilToInt(totalTime - timeSpent).ToString();
            }

            yield return new WaitForSecondsRealtime(0.5f);

            timeSpent = (float)(TimeMgr.Now - startTime).TotalSeconds;
        }

        UIMgr.Close(uiName);
    }

    private void OnUIClose()
    {
        if (onClose != null)
            onClose();
    }
}
