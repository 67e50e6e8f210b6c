/*
 * Popup for a chest that is still opening. Open stores the chest statically, and Start fills the
 * chest display, the ad speedup text and a reward estimate from the chest's tier info. After that
 * it refreshes the price and ad buttons once a second. The player can pay the open price, or open
 * for free when freeOnNextOpen is set, to force-finish the chest through EventBus, or watch an ad
 * to speed it up. The popup closes itself once the chest is no longer opening.
 */
using I2.Loc;
using System;
using System.Collections;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;

public class UIStashBusy : MonoBehaviour
{
    public static string uiName = "UI_v2_StashBusy";
    /// <summary>
    /// Public static, so other code can grant one free force-open; OnForceUnlockBtn clears it after
    /// using it.
    /// </summary>
    public static bool freeOnNextOpen = false;

    [SerializeField]
    UIPriceDisplay unlockPrice = null;

    [SerializeField]
    UIPlayerChestDisplay playerChestDisplay = null;

    [SerializeField]
    Button watchAdButton = null;

    [SerializeField]
    UIRewardEstimateDisplay rewardEstimate = null;

    [SerializeField]
    Text watchAdTxt = null;

    [SerializeField]
    string watchAdLoc = null;

    [SerializeField]
    GameObject adButtonsRoot = null;

    [SerializeField]
    Button noAdButton = null;


    /// <summary>
    /// Static so Open can hand the chest to the instance that UIMgr creates.
    /// </summary>
    static PlayerChest chest = null;

    //_____________________________________________________________________________________________
    public static void Open(PlayerChest playerChest)
    {
        chest = playerChest;
        UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (chest == null)
        {
            return;
        }

        var tierInfo = ChestTiersConfig.GetInstance().GetInfo(chest.tierId);
        if (tierInfo != null)
        {
            if (playerChestDisplay != null)
            {
                playerChestDisplay.Fill(chest);
            }

            if (watchAdTxt != null)
            {
                // The speedup time in seconds is formatted and inserted as the parameter of the
                // watchAdLoc text.
                var timeStr = Util.FormatTime(TimeSpan.FromSeconds(chest.SpeedupTime()));
                watchAdTxt.text = I2LocUtil.GetParam(watchAdLoc, timeStr);
            }

            if (rewardEstimate != null)
            {
                //gold calculation
                MinMax gold = null;
                // Gold is estimated only when the tier has a positive multiplier; otherwise null
                // gold is passed to the estimate.
                if (tierInfo.GoldMultiplier > 0f)
                {
                    var currLevel = PlayerData.Instance.GetCurrentGameLevel();
                    // Based on coin loot for the next level, floored. For example, a multiplier of
                    // 2.5 and a loot of 40 give 100, used as both min and max.
                    var critterLoot = Progression.CritterCoinsLoot(currLevel + 1);
                    var goldAmount = Mathf.FloorToInt((float)(tierInfo.GoldMultiplier * critterLoot));
                    gold = new MinMax(goldAmount, goldAmount);
                }

                rewardEstimate.Fill(tierInfo.RewardPreset, gold);
            }
        }

        UpdateAdButton();
        UpdatePrice();
        StartCoroutine(UpdateCR());
    }

    //_____________________________________________________________________________________________
    IEnumerator UpdateCR()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(1f); //checking once per second should be enough

            // A cleared chest ends the refresh loop.
            if (chest == null)
            {
                yield break;
            }

            // Once the chest has stopped opening, the popup closes itself.
            if (!chest.IsOpening)
            {
                UIMgr.Close(uiName);
            }

            UpdatePrice();
            UpdateAdButton();
        }
    }

    //_____________________________________________________________________________________________
    void UpdatePrice()
    {
        if (unlockPrice == null)
        {
            return;
        }

        if (freeOnNextOpen)
        {
            // A zero-gem price so the display reads as free.
            var free = new Price();
            free.Add(CcyType.Gems, 0);
            unlockPrice.Fill(free);
        }
        else
        {
            unlockPrice.Fill(chest.OpenPrice);
        }
    }

    //_____________________________________________________________________________________________
    void UpdateAdButton()
    {
        if (chest == null)
        {
            return;
        }

        var available = VungleMgr.IsAdAvailable();

        if (adButtonsRoot != null)
        {
            // The whole ad area hides once the speedup has been used. Inside it, either the watch
            // button or the disabled no-ad button shows, depending on whether an ad is available.
            adButtonsRoot.SetActive(!chest.speedupDone);
        }

        if (watchAdButton != null)
        {
            watchAdButton.gameObject.SetActive(!chest.speedupDone && available);
        }

        if (noAdButton != null)
        {
            noAdButton.gameObject.SetActive(!chest.speedupDone && !available);
            // The no-ad button is always non-interactable and only tells the player that no ad is
            // ready.
            noAdButton.interactable = false;
        }
    }

    //_____________________________________________________________________________________________
    public void OnOfflineBtn()
    {
        UIMgr.Open("UICantPurchase");
    }

    //_____________________________________________________________________________________________
    public void OnForceUnlockBtn()
    {
        if (chest == null)
        {
            return;
        }

        // The free path skips payment, and the flag is cleared after DoOpen so it grants only one
        // free open.
        if (freeOnNextOpen)
        {
            DoOpen();
            freeOnNextOpen = false;
            return;
        }

        // DoOpen is handed to TryPay as the callback.
        PlayerData.Instance.TryPay(chest.OpenPrice, DoOpen);
    }

    //_____________________________________________________________________________________________
    public void OnWatchAdBtn()
    {
        VungleMgr.PlayAd(AdCompleted);
    }

    //_____________________________________________________________________________________________
    void DoOpen()
    {
        if (chest == null)
        {
            return;
        }

        // The force-finish request goes out on EventBus; this popup then closes.
        EventBus.Instance.StashChestForceFinish(chest);

        UIMgr.Close(uiName);
    }

    //_____________________________________________________________________________________________
    void AdCompleted(bool wasCompleted)
    {
        // A skipped or failed ad grants nothing and keeps the popup open.
        if (!wasCompleted || chest == null)
        {
            return;
        }

        // Speedup is applied first, then the buttons refresh, the ad event is raised and the popup
        // closes.
        chest.Speedup();
        UpdateAdButton();

        EventBus.Instance.ChestWatchAd(chest);

        UIMgr.Close(uiName);
    }
}
