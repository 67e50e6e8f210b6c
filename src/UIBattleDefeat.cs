/*
 * Shows the defeat screen and offers a revive through a rewarded ad, a revive consumable the
 * player holds, or the store item that sells one. Any of these paths ends in Revive, which marks
 * the revive and closes the screen, and the close handler then raises either the revived or the
 * not-revived event. Buying a revive while the screen is open uses it on the next frame.
 */
using System.Collections;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.Events;


public class UIBattleDefeat : MonoBehaviour
{

    [SerializeField]
    UIStoreItemDisplay storeItemDisplay;
    
    [SerializeField]
    UIConsumableInfoDisplay reviveConsumableDisplay;

    public static string uiName = "UIBattleDefeat";

    private bool revived;

    public static Canvas Open()
    {
        // Opened without hiding the screens below it.
        return UIMgr.Open(uiName, false);
    }

    private void OnEnable()
    {
        var eventBus = EventBus.Instance;
        if (eventBus == null) return;

        eventBus.OnConsumableAddedToInventory += OnConsumableAddedToInventory;
    }

    private void OnDisable()
    {
        var eventBus = EventBus.Instance;
        if (eventBus == null) return;

        eventBus.OnConsumableAddedToInventory -= OnConsumableAddedToInventory;
    }

    private void Start()
    {
        // Check if a revive consumable is already in the inventory
        PlayerConsumable consumable = PlayerData.Instance.consumables.GetFirstOfTypeInventory(ConsumableInfo.Type.Revive);
        if (storeItemDisplay != null)
        {
            storeItemDisplay.Fill(GlobalConfig.GetInstance().reviveStoreItem);
            // The store offer is shown only when the player holds no revive; otherwise the held
            // revive is shown instead.
            storeItemDisplay.gameObject.SetActive(consumable == null);
        }

        if (reviveConsumableDisplay != null)
        {
            if (consumable != null)
            {
                reviveConsumableDisplay.Fill(consumable.Info, 1);
            }
            reviveConsumableDisplay.gameObject.SetActive(consumable != null);
        }
    }

    /// <summary>
    /// Revives only when the ad reports it was completed.
    /// </summary>
    public void OnWatchAdBtn()
    {
        VungleMgr.PlayAd(AdCompleted);
    }

    public void OnUseConsumableBtn()
    {
        var data = PlayerData.Instance;
        if (data == null) return;

        var consumable = data.consumables.GetFirstOfTypeInventory(ConsumableInfo.Type.Revive);
        if (consumable == null) return;

        // Uses up the held revive before the screen closes.
        data.consumables.UseConsumable(consumable);
        Revive();
    }

    private void AdCompleted(bool wasCompleted)
    {
        if (!wasCompleted) return;

        Revive();
    }

    private void Revive()
    {
        revived = true;
        UIMgr.Close(uiName);
    }

    /// <summary>
    /// Sent by UIMgr (SendMessage) on close. It reports exactly one of revived or not
    /// revived.
    /// </summary>
    private void OnUIClose()
    {
        if (revived)
            EventBus.Instance.PlayerRevived();
        else
            EventBus.Instance.PlayerNotRevived();
    }

    #region Eventbus methods

    private void OnConsumableAddedToInventory(PlayerConsumable consumable)
    {
        if (consumable == null || consumable.Info.type != ConsumableInfo.Type.Revive) return;
        // Waits one frame before using the revive that was just added.
        StartCoroutine(UseBoughtReviveCR());
    }

    private IEnumerator UseBoughtReviveCR()
    {
        yield return null;
        OnUseConsumableBtn();
    }
    #endregion
}
