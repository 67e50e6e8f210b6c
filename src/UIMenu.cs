using UnityEngine;

/// <summary>
/// The in-game menu, opened from the top panel: sign-out, the cheat panel and the level test
/// panel.
/// </summary>
public class UIMenu : MonoBehaviour
{
    public static string uiName = "UIMenu";

    //_____________________________________________________________________________________________
    public void OnLogoutBtn()
    {
        UILogout.Open();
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
