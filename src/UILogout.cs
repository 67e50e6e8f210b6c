/*
 * Logs out the current user, then closes the UI by this GameObject's name rather than by the
 * "UILogout" string that Open uses.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UILogout : MonoBehaviour {

    public static Canvas Open()
    {
        return UIMgr.Open("UILogout", false);
    }

    public void LogoutClick()
    {
        bfgRave.logoutCurrentUser();
        UIMgr.Close(this.gameObject.name);
    }
}
