/*
 * Shows one prestige item in one of three states (owned, unlockable at the current player level,
 * or locked), together with its name, its perk text and its price. Fill resolves the item from the
 * player's prestige data. A coroutine started in Start then calls UpdateUI every half second, so
 * the state and price follow level-ups and purchases without any event. OnPurchase hands the item
 * to the upgrade confirmation screen.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPrestigeItemDisplay : MonoBehaviour
{
    /// <summary>
    /// Each state has its own root and icon, and UpdateUI shows exactly one of the three roots.
    /// </summary>
    [SerializeField] private ItemState activeState;
    [SerializeField] private ItemState inactiveState;
    [SerializeField] private ItemState lockedState;

    [SerializeField] private Text txtItemName;
    [SerializeField] private Text txtItemEffectName;
    [SerializeField] private Image icon;

    [SerializeField] private UIPriceDisplay priceDisplay;

    [System.Serializable]
    public class ItemState
    {
        public GameObject root;
        public Image icon;
    }

    /// <summary>
    /// Stays null until Fill finds a match; while it is null, UpdateUI and OnPurchase do nothing.
    /// </summary>
    private PrestigeItem item;

    private void Start()
    {
        StartCoroutine(UpdateCR());
    }

    public void Fill(PrestigeItemInfo displayInfo)
    {
        item = PlayerData.Instance.prestiges.GetItem(displayInfo);
        if (item == null) return;

        UpdateUI();
    }

    public void OnPurchase()
    {
        if (item == null) return;

        UIPrestigeUpgradeConfirm.Open(item);
    }

    public void UpdateUI()
    {
        if (item == null) return;

        var playerData = PlayerData.Instance;
        if (playerData == null) return;

        int playerLevel = playerData.xp.level;
        bool unlocked = item.IsUnlocked();
        // Example: with unlockLevel 5, a player at level 3 gets the locked state, and a player at
        // level 5 or above gets the inactive state until the item is unlocked.
        bool availableUnlock = item.Info.unlockLevel <= playerLevel;

        if (activeState == null ||
            inactiveState == null ||
            lockedState == null) return;

        // All three roots are hidden first so that the previous state cannot stay visible when the
        // state changes.
        activeState.root.SetActive(false);
        inactiveState.root.SetActive(false);
        lockedState.root.SetActive(false);

        if (unlocked)
        {
            activeState.root.SetActive(true);
            activeState.icon.sprite = item.Info.icon;
        }
        else if(availableUnlock)
        {
            inactiveState.root.SetActive(true);
            inactiveState.icon.sprite = item.Info.icon;
        }
        else
        {
            lockedState.root.SetActive(true);
            lockedState.icon.sprite = item.Info.icon;
        }
        
        if(txtItemEffectName != null)
        {
            txtItemEffectName.text = PerksConfig.GetInstance().GetPerkText(item.ItemPerk);
        }

        if (txtItemName != null)
        {
            txtItemName.text = I2LocUtil.Get(item.Info.locTitle);
        }

        if (priceDisplay != null)
        {
            priceDisplay.Fill(item.GetPrice());

            // The price is hidden for an item at max level and for one the player's level cannot
            // reach yet, so it only shows while a purchase is possible.
            priceDisplay.gameObject.SetActive(!(item.IsMaxLevel() || playerLevel < item.Info.unlockLevel));
        }

        if (icon != null)
        {
            icon.sprite = item.Info.icon;
        }
    }

    private IEnumerator UpdateCR()
    {
        while (true)
        {
            UpdateUI();

            // Realtime wait keeps the refresh running even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(0.5f);
        }
    }
}
