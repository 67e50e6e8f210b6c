using UnityEngine;

/// <summary>
/// Confirmation dialog for unlocking one more stash slot at the next slot's price; the slot is
/// handed over statically before the screen opens.
/// </summary>
public class UIExpandConfirm : MonoBehaviour
{
    public static string uiName = "UIExpandConfirm";

    static ChestStashSlot slot = null;

    [SerializeField]
    UIPriceDisplay priceDisplay = null;

    //_____________________________________________________________________________________________
    public static void Open(ChestStashSlot lockedSlot)
    {
        slot = lockedSlot;
        Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (priceDisplay != null)
        {
            priceDisplay.Fill(PlayerData.Instance.chests.GetNextSlotPrice());
        }
    }

    //_____________________________________________________________________________________________
    public void OnConfirmBtn()
    {
        // Nothing to unlock when no slot was given or it is already open.
        if (slot == null || !slot.locked)
        {
            return;
        }

        var unlockingSlot = slot;
        // The slot opens and the dialog closes only after the payment goes through.
        PlayerData.Instance.TryPay(PlayerData.Instance.chests.GetNextSlotPrice(), () =>
        {
            unlockingSlot.Unlock();

            Torrobex.Game.UIMgr.Close(uiName);
        });
    }
}
