/*
 * Opens the crew replacement screen by its UI name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReplaceCrew : MonoBehaviour
{
    public static string uiName = "UIReplaceCrew";

    public static void Open()
    {
        Torrobex.Game.UIMgr.Open(uiName);
    }
}
