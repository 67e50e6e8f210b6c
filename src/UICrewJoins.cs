using UnityEngine;

/// <summary>
/// Announces a crew member who has just joined; the crew is handed over statically before the
/// screen opens.
/// </summary>
public class UICrewJoins : MonoBehaviour
{
    public static string uiName = "UICrewJoins";

    static CrewInfo crewInfo = null;

    [SerializeField]
    UICrewDisplay crewDisplay = null;

    //_____________________________________________________________________________________________
    public static Canvas Open(CrewInfo info)
    {
        crewInfo = info;
        return Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (crewInfo == null) return;

        if (crewDisplay != null)
        {
            crewDisplay.Fill(crewInfo);
        }
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
    }
}
