/*
 * Stash screen with two modes, chests and consumables. Start creates one slot display per player
 * chest slot and passes on the static removing flag set by Open, then applies the current mode.
 * While enabled it listens on EventBus: opening a chest disables every slot display until the open
 * finishes, and removing a chest closes the screen. UpdateMode switches the content roots and the
 * active and inactive tab visuals so that only the current mode looks selected.
 */
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;

public class UIStash : MonoBehaviour
{
    public static string uiName = "UI_v2_Stash";

    public enum Mode
    {
        Chests,
        Consumables
    };

    [SerializeField]
    Transform slotsRoot = null;

    [SerializeField]
    UIStashSlotDisplay slotPrefab = null;

    [SerializeField]
    RectTransform chestsRoot = null;

    [SerializeField]
    UIConsumablesInventoryDisplay consumablesRoot = null;

    [SerializeField]
    RectTransform chestsActive = null;

    [SerializeField]
    RectTransform chestsInactive = null;

    [SerializeField]
    RectTransform consumablesActive = null;

    [SerializeField]
    RectTransform consumablesInactive = null;


    /// <summary>
    /// Rebuilt by Start; EnableSlots and DisableSlots walk it.
    /// </summary>
    private readonly List<UIStashSlotDisplay> displays = new List<UIStashSlotDisplay>();
    /// <summary>
    /// Static because Open sets it before the instance exists; it keeps its value until the next
    /// Open and starts false.
    /// </summary>
    static private bool removing = false;
    /// <summary>
    /// Each new instance starts on chests.
    /// </summary>
    private Mode currentMode = Mode.Chests;

    //_____________________________________________________________________________________________
    public static void Open(bool forRemoving = false)
    {
        removing = forRemoving;
        UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        var bus = EventBus.Instance;
        // With no bus nothing is subscribed; OnDisable checks the same way before unsubscribing.
        if (bus == null) return;

        bus.OnStashChestOpen += OnStashChestOpen;
        bus.OnStashChestOpenDone += OnStashChestOpenDone;
        bus.OnStashChestRemoved += OnStashChestRemove;
    }

    //_____________________________________________________________________________________________
    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnStashChestOpen -= OnStashChestOpen;
        bus.OnStashChestOpenDone -= OnStashChestOpenDone;
        bus.OnStashChestRemoved -= OnStashChestRemove;
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        // If either reference is missing, no slots are built and UpdateMode does not run, so the
        // roots keep their prefab state.
        if (slotsRoot == null) return;
        if (slotPrefab == null) return;

        displays.Clear();
        Util.DestroyAllChildrenClones(slotsRoot.gameObject);

        // The template is hidden so that only the clones, activated one by one, show.
        slotPrefab.gameObject.SetActive(false);
        int count = PlayerData.Instance.chests.slots.Count;
        for (int i = 0; i < count; ++i)
        {
            var slot = PlayerData.Instance.chests.slots[i];
            var newEntry = Instantiate<UIStashSlotDisplay>(slotPrefab);
            // Appends the slot index, for example " 2" for the third slot.
            newEntry.name = string.Format("{0} {1}", newEntry.name, i);
            newEntry.gameObject.SetActive(true);
            // Passing false keeps the prefab's local layout values under the new parent.
            newEntry.transform.SetParent(slotsRoot, false);
            newEntry.Fill(slot, removing);
            displays.Add(newEntry);
        }

        UpdateMode();
    }

    //_____________________________________________________________________________________________
    void OnStashChestRemove(ChestStashSlot slot, PlayerChest playerChest)
    {
        // Any removal closes the stash, including one made from a remove button when it was opened
        // for removing.
        UIMgr.Close(uiName);
    }

    //_____________________________________________________________________________________________
    void EnableSlots()
    {
        foreach (UIStashSlotDisplay dis in displays)
        {
            dis.Enable(true);
        }
    }

    //_____________________________________________________________________________________________
    void DisableSlots()
    {
        foreach (UIStashSlotDisplay dis in displays)
        {
            dis.Enable(false);
        }
    }

    //_____________________________________________________________________________________________
    void OnStashChestOpen(PlayerChest chest, ChestFlow chestFlow)
    {
        // Slots stay disabled from the start of a chest opening until the matching done event.
        DisableSlots();
    }

    //_____________________________________________________________________________________________
    void OnStashChestOpenDone(PlayerChest chest, ChestFlow chestFlow)
    {
        EnableSlots();
    }

    //_____________________________________________________________________________________________
    public void SwitchToChests()
    {
        SetCurrentMode(Mode.Chests);
    }

    public void SwitchToConsumables()
    {
        SetCurrentMode(Mode.Consumables);
    }

    //_____________________________________________________________________________________________
    private void SetCurrentMode(Mode mode)
    {
        currentMode = mode;
        UpdateMode();
    }

    //_____________________________________________________________________________________________
    private void UpdateMode()
    {
        // For example, in Consumables mode the consumables root and consumablesActive show, while
        // the chests root and chestsActive are hidden and chestsInactive shows.
        if (consumablesRoot != null)
        {
            consumablesRoot.gameObject.SetActive(currentMode == Mode.Consumables);
        }

        if (chestsRoot != null)
        {
            chestsRoot.gameObject.SetActive(currentMode == Mode.Chests);
        }

        if (chestsActive != null)
        {
            chestsActive.gameObject.SetActive(currentMode == Mode.Chests);
        }

        if (chestsInactive != null)
        {
            chestsInactive.gameObject.SetActive(currentMode != Mode.Chests);
        }

        if (consumablesActive != null)
        {
            consumablesActive.gameObject.SetActive(currentMode == Mode.Consumables);
        }

        if (consumablesInactive != null)
        {
            consumablesInactive.gameObject.SetActive(currentMode != Mode.Consumables);
        }
    }
}
