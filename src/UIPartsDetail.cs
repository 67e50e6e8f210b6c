/*
 * Opens the part detail window by name through UIMgr. The static fields carry the instance and
 * parent menu from Open to the new window's Start, which fills the embedded part display. Equip
 * and sell are forwarded to that display, and then the window closes.
 */
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;

public class UIPartsDetail : MonoBehaviour
{
    private static string uiName = "UI_v3_PartsDetail";

    /// <summary>
    /// These are static, so the window sees only the arguments of the most recent Open, and Open
    /// must run before the window's Start.
    /// </summary>
    private static PartInstance partInstance;
    private static UIShipUpgradeMenu shipUpgradeUI = null;

    [SerializeField] private UIPartDisplay partDisplay = null;

    public static void Open(PartInstance partInst, UIShipUpgradeMenu parentUI)
    {
        partInstance = partInst;
        shipUpgradeUI = parentUI;
        UIMgr.Open(uiName);
    }

    private void Start()
    {
        if (partDisplay != null)
            partDisplay.Fill(partInstance, shipUpgradeUI);
    }

    public void OnEquipBtn()
    {
        if(partDisplay != null)
            partDisplay.OnEquipBtn();
        UIMgr.Close(uiName);
    }

    public void OnSellBtn()
    {
		if (partDisplay != null) {            
            partDisplay.OnSellBtn();
        }
        UIMgr.Close(uiName);
    }
}
