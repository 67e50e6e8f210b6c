/*
 * Handles store purchases raised through the event bus. Real-money items go through PurchaseMgr
 * and are granted when the callback does not report failure, while other items are granted at
 * once. The first instance becomes the static Instance and survives scene loads. Start initialises
 * the purchase service, starts a loop that updates the player's store state four times a second,
 * and subscribes again. GiveStoreItem announces the purchase, removes the item from the player's
 * store list and grants its content by type.
 */
using System.Collections;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;

public class StoreSystem : MonoBehaviour
{
    private static StoreSystem instance;
    public static StoreSystem Instance => instance;

    public void OnEnable()
    {
        EventBus bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }

        // Removing before adding keeps exactly one subscription, since Start calls OnEnable again
        // after Unity's own OnEnable call.
        bus.OnStoreItemBeginPurchase -= OnStoreItemBeginPurchase;
        bus.OnStoreItemBeginPurchase += OnStoreItemBeginPurchase;
    }

    public void OnDisable()
    {
        EventBus bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }

        bus.OnStoreItemBeginPurchase -= OnStoreItemBeginPurchase;
    }

    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        if (instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }

        PurchaseMgr.InitializeObservers();
        PurchaseMgr.InitializeService();
        StartCoroutine(UpdateCR());
        OnEnable();
    }

    private void OnAcquire(SDKStatus status, string json)
    {
        IAPConfig iapConfig = IAPConfig.Instance;
        // Each key of the JSON object is passed to SetIAPPrice with its value cast to string; a
        // value that is not a string arrives as null.
        var result = Torrobex.Game.Json.Deserialize(json) as Dictionary<string, object>;
        StoreConfig storeConfig = StoreConfig.GetInstance();
        foreach(var key in result.Keys)
        {
            storeConfig.SetIAPPrice(key, result[key] as string);
        }
    }

    public void OnDestroy()
    {
        bfgPurchaseAndroid.stopUsingService();

        if (instance == this)
        {
            instance = null;
        }
    }

    IEnumerator UpdateCR()
    {
        while (true)
        {
            if (PlayerData.Exists())
            {
                PlayerData.Instance.store.Update();
            }

            // Realtime waiting uses unscaled time, so the store keeps updating while
            // Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }


    private void OnStoreItemBeginPurchase(StoreItemInfo storeItemInfo)
    {
        if (storeItemInfo.cost == StoreItemInfo.Cost.RealMoney)
        {
            IAPConfig iapConfig = IAPConfig.Instance;
            if (iapConfig != null)
            {
                // A missing IAPConfig, or an iapID that matches no configured product, ends the
                // purchase with nothing granted and no message.
                IAPProduct product = iapConfig.products.Find(x => x.id == storeItemInfo.iapID);
                if (product != null)
                {
                    PurchaseMgr.Purchase(product.id, MakePurchaseCallback(storeItemInfo));
                }
            }
        }
        else
        {
            GiveStoreItem(storeItemInfo);
        }
    }

    private System.Action<SDKStatus> MakePurchaseCallback(StoreItemInfo storeItemInfo)
    {
        return (SDKStatus status) =>
        {
            // Only Failed counts as failure; every other status grants the item.
            if(status == SDKStatus.Failed)
            {
                UIMgr.Open("UICantPurchase");
            }
            else
            {
                GiveStoreItem(storeItemInfo);
            }
        };
    }

    private void GiveStoreItem(StoreItemInfo storeItemInfo)
    {
        EventBus.Instance.StoreItemPurchased(storeItemInfo);

        if (PlayerData.Instance.store.storeItemIDs.Contains(storeItemInfo.id))
        {
            PlayerData.Instance.store.storeItemIDs.Remove(storeItemInfo.id);
        }

        if (storeItemInfo.type == StoreItemInfo.Type.Currency)
        {
            Price coins = new Price();
            // Currency items always grant 10000 coins, whatever the item.
            coins.Add(CcyType.Coins, 10000);

            PlayerData.Instance.GiveCurrency(coins, default, storeItemInfo);
            AnalyticsMgr.Instance.ReportCoinGiven(coins);
        }

        if (storeItemInfo.type == StoreItemInfo.Type.Consumable)
        {
            ConsumableInfo consumableInfo = ConsumablesConfig.GetInstance().GetInfo(storeItemInfo.referredID);
            PlayerData.Instance.consumables.AddToInventory(consumableInfo);
        }

        if (storeItemInfo.type == StoreItemInfo.Type.Crate)
        {
            ChestTierInfo tier = ChestTiersConfig.GetInstance().GetInfo(storeItemInfo.referredID);

            PlayerChest chest = new PlayerChest
            {
                lockType = PlayerChest.LockType.Unlocked,
                spawnerActorType = ActorType.All,
                tierId = tier.id,
            };

            // Crate items are not kept in the inventory; an unlocked chest of the referred tier is
            // handed to the event bus through StashChestOpen, and all UI is then closed.
            EventBus.Instance.StashChestOpen(chest, ChestFlow.CrewShard);
            UIMgr.CloseAll();
        }

        if (storeItemInfo.type == StoreItemInfo.Type.Reward)
        {
            StoreRewardsConfig.IStoreReward reward = StoreRewardsConfig.GetInstance().GetReward(storeItemInfo.referredID);
            PlayerData.Instance.GiveReward(reward.Reward);
        }
    }
}
