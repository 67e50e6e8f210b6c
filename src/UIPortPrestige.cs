/*
 * Open and OpenPrestige set a static flag and open the screen by name. Start then fills the stat
 * displays from the inspector's perk slots, shows the root that matches the flag, writes the
 * crowns amount, and builds the milestone and upgrade lists from hidden prefabs. The lists are
 * built only in Start. While the screen is enabled, it listens for currency being spent or given,
 * and both handlers refresh only the crowns text. Each list is cleared under its root before being
 * built, and the prefab is hidden first so that the template itself never shows among the entries.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Port screen: the ship's stats, the player's crowns, the prestige milestones of this adventure
/// and every prestige upgrade, grouped by the level that unlocks it. Opened from the port button, it offers the return to port; opened after
/// a prestige, it welcomes the player back instead.
/// </summary>
public class UIPortPrestige : MonoBehaviour
{
    public static string uiName = "UIPortPrestige";

    /// <summary>
    /// Pairs a perk with the display that shows it; entries or displays left null are skipped in
    /// Start.
    /// </summary>
    [System.Serializable]
    public class StatSlot
    {
        public Perk.Type perk;
        public UIStatDisplay display;
    }

    /// <summary>
    /// Static because Open sets it before Start reads it.
    /// </summary>
    static bool afterPrestige = false;

    [SerializeField]
    StatSlot[] stats = null;

    [SerializeField]
    Text crownsTxt = null;

    [SerializeField]
    RectTransform itemsRoot = null;

    [SerializeField]
    Text groupHeaderPrefab = null;

    [SerializeField]
    UIPrestigeItemDisplay itemPrefab = null;

    [SerializeField]
    RectTransform milestonesRoot = null;

    [SerializeField]
    UIMilestoneDisplay milestonePrefab = null;

    [SerializeField]
    GameObject returnToPortRoot = null;

    [SerializeField]
    GameObject afterPrestigeRoot = null;

    //_____________________________________________________________________________________________
    public static void Open()
    {
        // Resetting the flag keeps a value left by an earlier OpenPrestige from carrying over to a
        // normal opening.
        afterPrestige = false;
        Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    public static Canvas OpenPrestige()
    {
        afterPrestige = true;
        // Unlike Open, this returns the Canvas that UIMgr hands back.
        return Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (stats != null)
        {
            foreach (var stat in stats)
            {
                if (stat != null && stat.display != null)
                {
                    stat.display.Fill(stat.perk);
                }
            }
        }

        if (returnToPortRoot != null)
        {
            // Exactly one of the two roots is shown, chosen by the flag.
            returnToPortRoot.SetActive(!afterPrestige);
        }

        if (afterPrestigeRoot != null)
        {
            afterPrestigeRoot.SetActive(afterPrestige);
        }

        UpdateCrowns();
        PopulateMilestones();
        PopulateItems();
    }

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        // Subscribed only while the screen is enabled and removed in OnDisable; with no bus, the
        // crowns text is set only once, by Start.
        bus.OnCurrencySpent += OnCurrencySpent;
        bus.OnCurrencyGiven += OnCurrencyGiven;
    }

    //_____________________________________________________________________________________________
    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnCurrencySpent -= OnCurrencySpent;
        bus.OnCurrencyGiven -= OnCurrencyGiven;
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Filling a milestone marks it seen, which clears the prestige button's alert.
    /// </summary>
    void PopulateMilestones()
    {
        if (milestonesRoot == null) return;
        if (milestonePrefab == null) return;

        // Hidden before cloning, so the template stays inactive and only the clones, activated one
        // by one, are shown.
        milestonePrefab.gameObject.SetActive(false);
        // Clears the displays built earlier under the root, so building again does not add
        // duplicates.
        Torrobex.Game.Util.DestroyAllChildrenClones(milestonesRoot.gameObject);

        foreach (var milestone in PlayerData.Instance.prestiges.milestones)
        {
            var display = Instantiate(milestonePrefab);
            display.gameObject.SetActive(true);
            // Passing false keeps the prefab's local layout instead of its world position, so the
            // layout group under the root can place each entry.
            display.transform.SetParent(milestonesRoot, false);
            display.Fill(milestone);
        }
    }

    //_____________________________________________________________________________________________
    void PopulateItems()
    {
        if (itemsRoot == null) return;
        if (itemPrefab == null) return;

        var config = PrestigeConfig.GetInstance();
        // Without a prestige config, no upgrades are listed.
        if (config == null) return;

        itemPrefab.gameObject.SetActive(false);
        if (groupHeaderPrefab != null)
        {
            groupHeaderPrefab.gameObject.SetActive(false);
        }
        Torrobex.Game.Util.DestroyAllChildrenClones(itemsRoot.gameObject);

        // Groups come in ascending unlock level, each headed by its level.
        foreach (var group in config.GetPrestigeGroups())
        {
            // Empty groups get no header, which also keeps group[0] in range. The header shows the
            // unlock level of the group's first item: a group whose first item unlocks at 5 gets
            // prestigeLevelLoc with 5.
            if (groupHeaderPrefab != null && group.Count > 0)
            {
                var header = Instantiate(groupHeaderPrefab);
                header.gameObject.SetActive(true);
                header.transform.SetParent(itemsRoot, false);
                header.text = I2LocUtil.GetParam(config.prestigeLevelLoc, group[0].unlockLevel);
            }

            foreach (var info in group)
            {
                var display = Instantiate(itemPrefab);
                display.gameObject.SetActive(true);
                display.transform.SetParent(itemsRoot, false);
                display.Fill(info);
            }
        }
    }

    //_____________________________________________________________________________________________
    void UpdateCrowns()
    {
        if (crownsTxt == null) return;

        // Start and both currency handlers all come here, so the text is the player's current
        // crown total.
        crownsTxt.text = PlayerData.Instance.currency.GetAmount(CcyType.Crowns).ToString();
    }

    //_____________________________________________________________________________________________
    void OnCurrencySpent(Price price)
    {
        // Upgrades are paid in crowns.
        UpdateCrowns();
    }

    //_____________________________________________________________________________________________
    void OnCurrencyGiven(Price price, Vector3 position, StoreItemInfo storeItemInfo)
    {
        // The price, position and store item are ignored; any given currency refreshes the crowns
        // text.
        UpdateCrowns();
    }

    //_____________________________________________________________________________________________
    public void OnReturnToPortBtn()
    {
        // Opens the return dialog; this screen is not closed here.
        UIReturnToPort.Open();
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
    }
}
