/*
 * Shows which boost was granted; Open stores the boost in a static field that Start reads when the
 * screen is created.
 */
using Torrobex.Game;
using UnityEngine;

public class UIBlessed : MonoBehaviour
{
    [SerializeField]
    UIConsumableInfoDisplay consumableDisplay;

    public static string uiName = "UIBlessed";

    private static ConsumableInfo info;

    public static void Open(ConsumableInfo boostInfo)
    {
        info = boostInfo;
        UIMgr.Open(uiName, false);
    }

    private void Start()
    {
        if (consumableDisplay != null)
        {
            consumableDisplay.Fill(info, 1);
        }
    }
}
