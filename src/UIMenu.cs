using UnityEngine;

/// <summary>
/// The in-game menu, opened from the top panel: sign-out (sign-in while nobody is signed in), the
/// cheat panel and the level test panel.
/// </summary>
public class UIMenu : MonoBehaviour
{
    public static string uiName = "UIMenu";

    //_____________________________________________________________________________________________
    public void OnLogoutBtn()
    {
        if (bfgRave.isAuthenticated())
        {
            UILogout.Open();
        }
        else
        {
            UILoginPrompt.Open();
        }
    }

    //_____________________________________________________________________________________________
    public void OnCheatBtn()
    {
        UICheat.Open();
    }

    //_____________________________________________________________________________________________
    public void OnLevelTestBtn()
    {
        UIBase.current.ToggleUILevelTest();
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
    }
}
