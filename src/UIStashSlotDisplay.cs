/*
 * One stash slot row. Fill binds a ChestStashSlot, fills its chest display, shows the remove
 * button only in removing mode and starts a refresh coroutine. Every half second of real time the
 * coroutine updates the empty, locked and price visuals and refills the chest display when the
 * slot holds a different chest. The remove button empties the slot and raises StashChestRemoved
 * with the removed chest. When EventBus reports a chest opening, the row holding that chest
 * empties its slot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIStashSlotDisplay : MonoBehaviour
{
    [SerializeField]
    GameObject emptyRoot = null;

    [SerializeField]
    GameObject lockedRoot = null;

    [SerializeField]
    UIPriceDisplay unlockPrice = null;

    [SerializeField]
    UIPlayerChestDisplay chestDisplay = null;

    [SerializeField]
    private Button removeButton = null;

    /// <summary>
    /// Set by Fill; the coroutine, the buttons and the open handler all read it directly.
    /// </summary>
    private ChestStashSlot slot = null;

    //_____________________________________________________________________________________________
    private void OnEnable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnStashChestOpen += OnStashChestOpen;
    }

    //_____________________________________________________________________________________________
    private void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnStashChestOpen -= OnStashChestOpen;
    }

    //_____________________________________________________________________________________________
    public void Fill(ChestStashSlot stashSlot, bool forRemoving)
    {
        slot = stashSlot;
        if (slot == null)
        {
            // With a null slot, nothing is filled and no refresh coroutine starts.
            return;
        }

        if (chestDisplay != null)
        {
            chestDisplay.Fill(slot.chest);
        }

        if (removeButton != null)
        {
            removeButton.gameObject.SetActive(forRemoving);
        }

        StartCoroutine(UpdateUICR());
    }

    //_____________________________________________________________________________________________
    public void Enable(bool enable)
    {
        if (chestDisplay != null)
        {
            chestDisplay.Enable(enable);
        }
    }

    //_____________________________________________________________________________________________
    IEnumerator UpdateUICR()
    {
        while (true)
        {
            if (emptyRoot != null)
            {
                emptyRoot.SetActive(slot.empty);
            }

            if (unlockPrice != null)
            {
                // The price is the next slot's price from the player's chest data, the same value
                // for every row.
                unlockPrice.Fill(PlayerData.Instance.chests.GetNextSlotPrice());
            }

            if (lockedRoot != null)
            {
                lockedRoot.SetActive(slot.locked);
            }

            if (chestDisplay != null)
            {
                chestDisplay.gameObject.SetActive(!slot.empty);
                if (!slot.empty)
                {
                    // Refills only when the shown chest differs from the slot's chest, for example
                    // after a chest is replaced.
                    if (chestDisplay.Chest != slot.chest)
                    {
                        chestDisplay.Fill(slot.chest);
                    }
                }
            }

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    //_____________________________________________________________________________________________
    public void OnUnlockBtn()
    {
        UIExpandConfirm.Open(slot);
    }

    //_____________________________________________________________________________________________
    public void OnRemoveBtn()
    {
        // Captured before RemoveChest so the event can carry the chest that was removed.
        PlayerChest removedChest = slot.chest;
        slot.RemoveChest();
        EventBus.Instance.StashChestRemoved(slot, removedChest);
    }

    //_____________________________________________________________________________________________
    void OnStashChestOpen(PlayerChest playerChest, ChestFlow chestFlow)
    {
        // Every row gets this event; only the row whose slot holds the opening chest empties it.
        if (slot.chest != playerChest)
        {
            return;
        }

        slot.RemoveChest();
    }
}
