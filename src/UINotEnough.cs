/*
 * Opens the UINotEnough screen by name, and its OpenGems action closes that screen before opening
 * the store's gem section.
 */
using UnityEngine;

using Torrobex.Game;

public class UINotEnough : MonoBehaviour
{
    public static string uiName = "UINotEnough";

    public static void Open()
    {
        UIMgr.Open(uiName);
    }

    public void OpenGems()
    {
        UIMgr.Close(uiName);
        UIStore.OpenGems();
    }
}
