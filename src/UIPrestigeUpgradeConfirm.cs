/*
 * Confirmation screen for buying or upgrading a prestige item. Open puts the item in a static
 * field before it opens the screen, and Start reads that field once to fill the price, the effect
 * texts, the header and the icon. A locked item shows its description and title, and an unlocked
 * one shows the upgrade section. The unlock button passes the price to the player's payment call,
 * and the upgrade and the closing of the screen happen inside that call's callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPrestigeUpgradeConfirm : MonoBehaviour
{
    public static string uiName = "UIPrestigeUpgradeConfirm";

    [SerializeField] private UIPriceDisplay priceDisplay;
    [SerializeField] private Text txtCurrentValue;
    [SerializeField] private Text txtNextValue;
    [SerializeField] private Text txtDescription;
    [SerializeField] private GameObject upgradeRoot;
    [SerializeField] private Text txtHeader;
    [SerializeField] private Image icon;

    /// <summary>
    /// Static so that Open can pass the item to the instance the UI manager creates.
    /// </summary>
    static PrestigeItem item;

    public static void Open(PrestigeItem itemToUnlock)
    {
        item = itemToUnlock;

        Torrobex.Game.UIMgr.Open(uiName);
    }

    private void Start()
    {
        if (item == null) return;

        if (priceDisplay != null)
        {
            priceDisplay.Fill(item.GetPrice());
        }

        string effectTxt = PerksConfig.GetInstance().GetPerkText(item.ItemPerk);

        if(txtDescription != null)
        {
            txtDescription.text = effectTxt;

            txtDescription.gameObject.SetActive(!item.IsUnlocked());
        }
      
        if (txtCurrentValue != null)
        {
            txtCurrentValue.text = effectTxt;
        }

        if(txtNextValue != null)
        {
            // The format puts a sign in front: 0.15 becomes "+15%", -0.05 becomes "-5%", and zero
            // uses the first section, giving "+0%".
            txtNextValue.text = string.Format("{0:+0;-0}%", Mathf.RoundToInt(item.GetNextEffect() * 100));
        }

        if (txtHeader != null && !item.IsUnlocked())
        {
            txtHeader.text = I2.Loc.I2LocUtil.Get(item.Info.locTitle);
        }

        if (icon != null)
        {
            icon.sprite = item.Info.icon;
        }

        upgradeRoot.SetActive(item.IsUnlocked());
    }

    public void OnUnlockBtn()
    {
        var playerData = PlayerData.Instance;

        Price price = item.GetPrice();

        playerData.TryPay(price, () =>
        {
            item.Upgrade();

            Torrobex.Game.UIMgr.Close(uiName);
        });
    }
}
