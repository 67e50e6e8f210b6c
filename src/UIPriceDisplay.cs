/*
 * Shows a price as one currency icon per non-zero amount and keeps the owning button's
 * interactable flag in step with whether the player can afford it. Fill rebuilds the icons from a
 * Price. FillIAP and FillAds each show a single label instead, and they clear the price and
 * affordability check so the button is left alone. A coroutine re-checks affordability every half
 * second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIPriceDisplay : MonoBehaviour
{
    [SerializeField] private RectTransform currencyRoot;
    [SerializeField] private UICurrencyDisplay currencyDisplayPrefab;

    /// <summary>
    /// Taken from the same GameObject in Awake; without a Button there the display only draws and
    /// never changes interactability.
    /// </summary>
    Button button;
    Price price;
    bool checkAfford = true;

    /// <summary>
    /// A global switch shared by every instance; when it is false, no price display changes its
    /// button.
    /// </summary>
    public static bool checkAffordEnabled = true;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void Start()
    {
        if (currencyDisplayPrefab != null)
        {
            currencyDisplayPrefab.gameObject.SetActive(false);
        }

        if (checkAfford && button != null && checkAffordEnabled)
        {
            button.interactable = PlayerData.Instance.CanAfford(price);
        }

        StartCoroutine(UpdateCR());
    }

    public void Fill(Price fillPrice,bool check=true)
    {
        if (fillPrice == null) return;

        // The price and check flag are stored before the root checks, so the affordability refresh
        // keeps working even when there is nothing to draw.
        price = fillPrice;
        checkAfford = check;

        if (currencyRoot == null) return;
        if (currencyDisplayPrefab == null) return;

        // Removes the icons from the previous Fill so that calling it again does not add a second
        // set.
        Torrobex.Game.Util.DestroyAllChildrenClones(currencyRoot.gameObject);

        foreach (var amount in fillPrice.Amounts)
        {
            // Zero amounts are skipped, so a price of 100 of one currency and 0 of another shows a
            // single icon.
            if (amount.amount == 0) continue;

            var display = Instantiate(currencyDisplayPrefab);

            display.Fill(amount.type, amount.amount);

            display.transform.SetParent(currencyRoot);
            display.gameObject.SetActive(true);
            display.transform.localScale = Vector3.one;
            display.transform.localRotation = Quaternion.identity;
            // The local z is set to 0 so the clone lies flat in the canvas plane; x and y are
            // taken from the world position.
            display.transform.localPosition = new Vector3(display.transform.position.x, display.transform.position.y, 0);
        }

        UpdateUI();
    }

    public void FillIAP(string iapPrice)
    {
        if (iapPrice == null) return;

        price = null;
        // With no price and the check off, UpdateUI returns early and leaves the button as it was.
        checkAfford = false;

        Torrobex.Game.Util.DestroyAllChildrenClones(currencyRoot.gameObject);

        var display = Instantiate(currencyDisplayPrefab);

        display.FillFake(iapPrice , null);

        display.transform.SetParent(currencyRoot);
        display.gameObject.SetActive(true);
        display.transform.localScale = Vector3.one;
        display.transform.localRotation = Quaternion.identity;
        display.transform.localPosition = new Vector3(display.transform.position.x, display.transform.position.y, 0);
    }

    public void FillAds()
    {
        var currencyConfig = AllCurrencyConfigs.GetInstance();

        price = null;
        checkAfford = false;

        Torrobex.Game.Util.DestroyAllChildrenClones(currencyRoot.gameObject);

        var display = Instantiate(currencyDisplayPrefab);

        display.FillFake(I2.Loc.I2LocUtil.Get(currencyConfig.watchAdLoc), currencyConfig.watchAdIcon);

        display.transform.SetParent(currencyRoot);
        display.gameObject.SetActive(true);
        display.transform.localScale = Vector3.one;
        display.transform.localRotation = Quaternion.identity;
        display.transform.localPosition = new Vector3(display.transform.position.x, display.transform.position.y, 0);
    }

    private void UpdateUI()
    {
        if (button == null) return;       
        if (price == null) return;

        if (checkAfford && checkAffordEnabled)
        {
            button.interactable = PlayerData.Instance.CanAfford(price);
        }
    }

    /// <summary>
    /// Runs for the whole life of the component and also picks up balance changes that come from
    /// elsewhere.
    /// </summary>
    private IEnumerator UpdateCR()
    {
        while (true)
        {
            UpdateUI();

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }
}
