/*
 * Popup shown when a chest cannot be placed because the stash is full. Open stores the chest and a
 * discard callback statically and returns the UI name. The player can expand the stash at its
 * first locked slot, or reopen the stash in removing mode. A chest removal or a slot unlock event
 * marks the chest as placed and closes the popup, and OnUIClosing runs the discard callback only
 * when neither happened.
 */
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;

public class UIStashFull : MonoBehaviour
{
    public static string uiName = "UIStashFull";

    [SerializeField]
    Image chestIcon = null;

    [SerializeField]
    Button expandButton = null;

    /// <summary>
    /// Static like chest, so the values set in Open reach the instance UIMgr creates; the next Open
    /// replaces them.
    /// </summary>
    static System.Action onDiscard = null;
    static PlayerChest chest = null;
    /// <summary>
    /// Per instance and false until a removal or unlock event arrives.
    /// </summary>
    bool placed = false;

    //_____________________________________________________________________________________________
    public static string Open(PlayerChest placingChest, System.Action onDiscardAct)
    {
        chest = placingChest;
        onDiscard = onDiscardAct;
        UIMgr.Open(uiName);
        return uiName;
    }

    //_____________________________________________________________________________________________
    private void OnEnable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnStashChestRemoved += OnStashChestRemove;
        bus.OnStashSlotUnlocked += OnStashChestUnlocked;
    }

    //_____________________________________________________________________________________________
    private void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnStashChestRemoved -= OnStashChestRemove;
        bus.OnStashSlotUnlocked -= OnStashChestUnlocked;
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (chest == null)
        {
            return;
        }

        if (chestIcon != null)
        {
            chestIcon.sprite = chest.Icon;
        }

        if (expandButton != null)
        {
            // Expand is offered only when the chest data says the stash can grow.
            expandButton.gameObject.SetActive(PlayerData.Instance.chests.CanExpand());
        }
    }

    //_____________________________________________________________________________________________
    public void OnExpandBtn()
    {
        UIExpandConfirm.Open(PlayerData.Instance.chests.GetFirstLockedSlot());
    }

    //_____________________________________________________________________________________________
    public void OnReplaceBtn()
    {
        // Opens the stash with remove buttons; removing a chest there raises the event that
        // OnStashChestRemove handles here.
        UIStash.Open(true);
    }

    //_____________________________________________________________________________________________
    void OnStashChestRemove(ChestStashSlot slot, PlayerChest playerChest)
    {
        placed = true;
        UIMgr.Close(uiName);
    }

    //_____________________________________________________________________________________________
    void OnStashChestUnlocked(ChestStashSlot slot)
    {
        placed = true;
        UIMgr.Close(uiName);
    }

    //_____________________________________________________________________________________________
    void OnUIClosing()
    {
        // The discard callback runs only if the chest was never given room.
        if (!placed && onDiscard != null)
        {
            onDiscard();
        }
    }
}
