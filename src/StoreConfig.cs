/*
 * Store configuration asset loaded once from Resources and cached in a static field. Offer pools
 * are stored as item id strings and resolved against storeItems on each access. GetRotatingOffers
 * picks one random item from each non-empty pool, and OfferCategory rebuilds a category from the
 * item ids saved in the player's store data. IAP price strings are kept in a runtime-only
 * dictionary filled by SetIAPPrice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/StoreConfig", menuName = "Holy Ship Configs/Store Config")]
public class StoreConfig : ScriptableObject
{
    [System.Serializable]
    public class StoreItemCategory
    {
        public List<StoreItemInfo> list;
        public string locTitle;
    }

    private static StoreConfig instance;
    public static StoreConfig GetInstance()
    {
        return instance ?? (instance = Resources.Load<StoreConfig>("Data/Common/StoreConfig"));
    }

    [Header("All Items")]
    public List<StoreItemInfo> storeItems;

    [Header("Offer-Related")]
    public float offerResetSeconds;
    [StoreItemString]
    public List<string> adOfferItemStr;
    [StoreItemString]
    public List<string> gemOfferItemStr;
    [StoreItemString]
    public List<string> realMoneyOfferItemStr;

    [Header("Categories")]
    public StoreItemCategory tempOfferCategory;
    public StoreItemCategory crewCategory;
    public StoreItemCategory boostCategory;
    public StoreItemCategory gemCategory;

    [Header("Consumables")]
    public List<ConsumableInfo> consumablesForSale;

    public List<StoreItemInfo> AdOfferItems
    {
        get
        {
            // Rebuilt on every read; an id with no matching item yields a null entry.
            return adOfferItemStr.Select(str => GetStoreItem(str)).ToList();
        }
    }

    public List<StoreItemInfo> GemOfferItems
    {
        get
        {
            return gemOfferItemStr.Select(str => GetStoreItem(str)).ToList();
        }
    }

    public List<StoreItemInfo> RealMoneyOfferItems
    {
        get
        {
            return realMoneyOfferItemStr.Select(str => GetStoreItem(str)).ToList();
        }
    }

    [System.NonSerialized]
    Dictionary<string, string> iapPrices;

    public StoreItemInfo GetStoreItem(string id)
    {
        return storeItems.Find(x => x.id == id);
    }

    public void SetIAPPrice(string id, string price)
    {
        if (iapPrices == null) iapPrices = new Dictionary<string, string>();
        iapPrices[id] = price;
    }

    public string GetIAPPrice(Torrobex.Game.IAPProduct product)
    {
        // Before any SetIAPPrice call this returns null rather than the product's localized price;
        // afterwards, unknown ids fall back to product.locPrice.
        if (iapPrices == null) return null;
        if (iapPrices.ContainsKey(product.id))
            return iapPrices[product.id];
        return product.locPrice;
    }

    public List<StoreItemInfo> GetRotatingOffers()
    {
        List<StoreItemInfo> offers = new List<StoreItemInfo>();

        // Give 1 random ad thing
        if (AdOfferItems.Count > 0)
            offers.Add(AdOfferItems[Random.Range(0, AdOfferItems.Count)]);

        // Give 1 random gem thing
        if (GemOfferItems.Count > 0)
            offers.Add(GemOfferItems[Random.Range(0, GemOfferItems.Count)]);

        // Give 1 random IAP thing
        if (RealMoneyOfferItems.Count > 0)
            offers.Add(RealMoneyOfferItems[Random.Range(0, RealMoneyOfferItems.Count)]);

        return offers;
    }

    public StoreItemCategory OfferCategory
    {
        get
        {
            // Returns null without player data; otherwise builds a new category on each read,
            // titled like tempOfferCategory.
            if (PlayerData.Instance == null)
                return null;

            StoreItemCategory cat = new StoreItemCategory();
            cat.list = new List<StoreItemInfo>();
            cat.locTitle = tempOfferCategory.locTitle;
            foreach (string id in PlayerData.Instance.store.storeItemIDs)
                cat.list.Add(GetStoreItem(id));
            return cat;
        }
    }
}
