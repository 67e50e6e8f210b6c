/*
 * Timed banner: Open stores a callback and returns the canvas that UIMgr gives back. Start
 * launches a coroutine that closes the banner after closeTime real-time seconds and then runs the
 * callback.
 */
using System.Collections;
using Torrobex.Game;
using UnityEngine;

public class UIStageComplete : MonoBehaviour
{
    static string uiName = "UIStageComplete";

    /// <summary>
    /// Static, so a second Open before the first banner closes replaces the callback.
    /// </summary>
    static System.Action onClose;

    [SerializeField]
    private float closeTime = 3f;

    //_____________________________________________________________________________________________
    public static Canvas Open(System.Action closeAct)
    {
        onClose = closeAct;

        return UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        StartCoroutine(CloseCR());
    }

    //_____________________________________________________________________________________________
    IEnumerator CloseCR()
    {
        // Real-time wait, so the banner still closes when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(closeTime);

        // The banner is closed before the callback, so the callback runs with it already gone.
        UIMgr.Close(uiName);

        if (onClose != null) onClose();
    }

}
