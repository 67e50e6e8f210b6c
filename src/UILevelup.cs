/*
 * Opens the UI registered as "UIFanfare" through UIMgr and returns its canvas. It holds an
 * optional price display reference.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UILevelup : MonoBehaviour
{
    static string uiName = "UIFanfare";

    [SerializeField]
    UIPriceDisplay priceDisplay;

    public static Canvas Open()
    {
        return UIMgr.Open(uiName, false);
    }

    void Start()
    {
        if(priceDisplay != null)
        {

        }
    }

    void OnUIClose()
    {

    }
}
