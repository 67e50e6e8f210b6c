/*
 * Offers a mermando boost in return for a rewarded ad. Open keeps the source merman object in a
 * static field, and the no-argument Open reuses the last one stored. A finished ad records the
 * blessing time, applies the rolled boost, opens UIBlessed and raises the watched event; any other
 * destruction of this screen raises the decline event.
 */
using Torrobex.Game;
using UnityEngine;

public class UIBlessing : MonoBehaviour
{
    [SerializeField]
    UIConsumableInfoDisplay consumableDisplay;

    public static string uiName = "UIBlessing";

    private static MermanObject mermanObj;

    private bool adWatched;

    public static void Open(MermanObject sourceObj)
    {
        mermanObj = sourceObj;
        Open();
    }

    public static void Open()
    {
        UIMgr.Open(uiName, false);
    }

    private void Start()
    {
        if (mermanObj == null) return;

        if (consumableDisplay != null)
        {
            // Shows the boost already rolled on the merman object, with a count of one.
            consumableDisplay.Fill(mermanObj.RolledBoost, 1);
        }
    }

    private void OnDestroy()
    {
        // Also runs when the screen closes without an ad, so every exit without a finished ad
        // counts as a decline.
        if (!adWatched)
        {
            EventBus.Instance.MermandoDeclineWatchAd();
        }
    }

    public void OnWatchAdBtn()
    {
        VungleMgr.PlayAd(AdCompleted);
    }

    private void AdCompleted(bool wasCompleted)
    {
        if (!wasCompleted) return;

        // Set before closing so OnDestroy does not also report a decline.
        adWatched = true;
        UIMgr.Close(uiName);

        if (mermanObj == null) return;
        if (mermanObj.RolledBoost == null) return;

        PlayerData.Instance.mermando.lastMermandoBlessing = TimeMgr.Now;
        // A new consumable built from the rolled boost's id is applied straight away rather than
        // taken from the inventory.
        PlayerConsumable consumable = new PlayerConsumable() {consumableId = mermanObj.RolledBoost.id};
        PlayerData.Instance.consumables.UseConsumable(consumable);

        UIBlessed.Open(mermanObj.RolledBoost);

        EventBus.Instance.MermandoWatchAd();
    }
}
