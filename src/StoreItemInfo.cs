using UnityEngine;

/// <summary>
/// Store entry: what the player pays (cost, iapID, price) and what they get (type, referredID).
/// </summary>
[System.Serializable]
[CreateAssetMenu (fileName = "Assets/Resources/Data/StoreItems/new Item", menuName = "Holy Ship Configs/StoreItemInfo")]
public class StoreItemInfo : ScriptableObject {
	// What does the player pay with?
    public enum Cost {
        Currency,
        Ad,
        RealMoney,
    }

    // What does the store item give to the player?
    public enum Type {
        None,
        Currency,
        Consumable,
        Crate,
        Reward,
    }

    public string id;
    public string locTitle;
    public string locDescription;
    public Sprite icon;
    public bool isScaledReward;
    [Header("Get from Player")]
    public Cost cost;
    public string iapID;
    public Price price;

    [Header("Give to Player")]
    public Type type;
    /// <summary>
    /// Hidden from the default inspector; its meaning depends on type.
    /// </summary>
    [HideInInspector]
    public string referredID; // e.g. Currency ID, consumable ID, etc.
}
