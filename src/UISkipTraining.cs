/*
 * Skip-training popup: Open stores the crew in a static field before UIMgr opens the prefab, so
 * Start can fill the crew display from it. The watch-ad button plays an ad through VungleMgr, and
 * FinishTrain closes the popup only when the ad reports completion and a crew is set.
 */
using Torrobex.Game;
using UnityEngine;

public class UISkipTraining : MonoBehaviour
{
    public static string uiName = "UISkipTraining";
    /// <summary>
    /// Static so the crew set in Open is still there when Start runs on the new instance; it keeps
    /// its value until the next Open.
    /// </summary>
    static PlayerCrew crew = null;

    [SerializeField]
    UICrewDisplay crewDisplay = null;

    //_____________________________________________________________________________________________
    public static void Open(PlayerCrew playerCrew)
    {
        crew = playerCrew;
        UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (crew == null)
        {
            return;
        }

        if (crewDisplay != null)
        {
            crewDisplay.Fill(crew, 0);
        }
    }

    //_____________________________________________________________________________________________
    public void OnFinishBtn()
    {
        if (crew == null)
        {
            return;
        }
    }

    //_____________________________________________________________________________________________
    public void OnWatchAdBtn()
    {
        // FinishTrain is passed as the callback and receives the completion flag.
        VungleMgr.PlayAd(FinishTrain);
    }

    //_____________________________________________________________________________________________
    void FinishTrain(bool wasCompleted)
    {

        // A skipped or failed ad leaves the popup open.
        if (!wasCompleted || crew == null)
        {
            return;
        }

        UIMgr.Close(uiName);
    }
}
