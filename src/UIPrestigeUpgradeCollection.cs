/*
 * Lists every prestige item for a single perk type and shows a detail panel for the item the
 * player picks. The static Open shows the screen through the UI manager and then sets trackedPerk.
 * Unity runs Start later than that, so Start already sees the perk. Start fills the stats and
 * title, hides the prefab template and the detail panel, and adds one clone per item. Each clone's
 * click callback passes its own item to OpenItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPrestigeUpgradeCollection : MonoBehaviour
{
    public static string uiName = "UIPrestigeUpgradeCollection";

    [SerializeField] private UIStatDisplay stats;
    [SerializeField] private UICollectionItemDisplay collectionItemPrefab;
    [SerializeField] private GameObject collectionItemRoot;
    [SerializeField] private UIPrestigeItemDisplay itemDisplay;
    [SerializeField] private Text collectionTitle;

    /// <summary>
    /// Set by Open rather than serialized; Start reads it to choose the items and the title.
    /// </summary>
    [System.NonSerialized] public Perk.Type trackedPerk;

    public static void Open(Perk.Type perk)
    {
        var openedUI = Torrobex.Game.UIMgr.Open(uiName, false);
        if (openedUI == null) return;

        var collectionUI = openedUI.GetComponent<UIPrestigeUpgradeCollection>();
        if(collectionUI!=null)
        {
            collectionUI.trackedPerk = perk;
        }
    }

    private void Start()
    {
        stats.Fill(trackedPerk);

        if (collectionItemPrefab != null)
        {
            // The prefab is a template inside the scene, so it is hidden and only its active
            // clones show.
            collectionItemPrefab.gameObject.SetActive(false);
        }

        if (itemDisplay != null)
        {
            itemDisplay.gameObject.SetActive(false);
        }

        var config = PrestigeConfig.GetInstance();

        List<PrestigeItemInfo> itemsList = config.GetPrestigeItems(trackedPerk);
        collectionTitle.text = PerksConfig.GetInstance().GetTypeText(trackedPerk);

        foreach (PrestigeItemInfo item in itemsList)
        {
            if (collectionItemPrefab == null) continue;
            if (collectionItemRoot == null) continue;

            var display = Instantiate(collectionItemPrefab);
            display.gameObject.SetActive(true);
            display.transform.SetParent(collectionItemRoot.transform, false);
            // The foreach variable is a fresh copy on each pass, so each clone's callback opens
            // its own item and not the last one in the list.
            display.Fill(item, (clickedDisplay) => {
                OpenItem(item);
            });
        }
    }

    public void OpenItem(PrestigeItemInfo info)
    {
        if(itemDisplay != null)
        {
            itemDisplay.gameObject.SetActive(true);
            itemDisplay.Fill(info);
        }
    }

    /// <summary>
    /// Hides the detail panel; the list of items stays as it is.
    /// </summary>
    public void CloseItem()
    {
        if(itemDisplay != null)
        {
            itemDisplay.gameObject.SetActive(false);
        }
    }
}
