using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UILogout : MonoBehaviour {

    public static Canvas Open()
    {
        var canvas = UIMgr.Open("UILogout", false);
        return canvas;
    }

    public void LogoutClick()
    {
        bfgRave.logoutCurrentUser();
        // Closes by this object's name, not by the "UILogout" literal used in Open.
        UIMgr.Close(this.gameObject.name);
    }
}
