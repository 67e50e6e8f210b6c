using System.Linq;
using UnityEngine;

/// <summary>
/// Consumables tab of the stash: one entry per consumable kind in the player's inventory, with its
/// count; rebuilt whenever a consumable is added, used or ends.
/// </summary>
public class UIConsumablesInventoryDisplay : MonoBehaviour
{
    [SerializeField]
    RectTransform entriesRoot = null;

    [SerializeField]
    UIConsumableInfoDisplay entryPrefab = null;

    [SerializeField]
    GameObject emptyRoot = null;

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        var bus = EventBus.Instance;
        if (bus != null)
        {
            bus.OnConsumableAddedToInventory += OnConsumableChanged;
            bus.OnConsumableUsed += OnConsumableChanged;
            bus.OnConsumableEffectEnded += OnConsumableChanged;
        }

        // Rebuilt on every enable, since the tab is hidden while the chests tab shows.
        PopulateList();
    }

    //_____________________________________________________________________________________________
    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnConsumableAddedToInventory -= OnConsumableChanged;
        bus.OnConsumableUsed -= OnConsumableChanged;
        bus.OnConsumableEffectEnded -= OnConsumableChanged;
    }

    //_____________________________________________________________________________________________
    void OnConsumableChanged(PlayerConsumable consumable)
    {
        PopulateList();
    }

    //_____________________________________________________________________________________________
    void PopulateList()
    {
        if (entriesRoot == null) return;
        if (entryPrefab == null) return;

        var playerData = PlayerData.Instance;
        if (playerData == null) return;

        entryPrefab.gameObject.SetActive(false);
        Torrobex.Game.Util.DestroyAllChildrenClones(entriesRoot.gameObject);

        // One entry per kind, e.g. three of the same potion show once as x3.
        var groups = playerData.consumables.inventory
            .Where(x => x.Info != null)
            .GroupBy(x => x.consumableId)
            .ToList();

        foreach (var group in groups)
        {
            var display = Instantiate(entryPrefab);
            display.gameObject.SetActive(true);
            display.transform.SetParent(entriesRoot, false);
            display.Fill(group.First().Info, group.Count());
        }

        if (emptyRoot != null)
        {
            emptyRoot.SetActive(groups.Count == 0);
        }
    }
}
