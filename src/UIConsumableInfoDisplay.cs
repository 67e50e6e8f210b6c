/*
 * Fill copies a consumable kind's icon, localized title and description, and a count into
 * whichever UI fields are assigned, and keeps the kind. OnUseBtn later looks up the player's first
 * inventory consumable of that kind and uses it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One consumable kind with its icon, title, description and count; in the inventory its use
/// button spends one of that kind.
/// </summary>
public class UIConsumableInfoDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    Text descTxt = null;

    [SerializeField]
    Text countTxt = null;

    [SerializeField]
    Button useButton = null;

    private ConsumableInfo info = null;

    //_____________________________________________________________________________________________
    public void Fill(ConsumableInfo consumableInfo, int count)
    {
        // The kind is stored before the null check, so Fill(null) makes OnUseBtn do nothing while
        // the fields keep what they showed before.
        info = consumableInfo;
        if (info == null)
        {
            return;
        }

        if (icon != null)
        {
            icon.sprite = info.icon;
        }

        if (titleTxt != null)
        {
            titleTxt.text = I2LocUtil.Get(info.titleLoc);
        }

        if (descTxt != null)
        {
            descTxt.text = I2LocUtil.Get(info.descLoc);
        }

        if (countTxt != null)
        {
            // A count of 3 shows "x3"; zero is still shown, as "x0".
            countTxt.text = string.Format("x{0}", count);
        }

        if (useButton != null)
        {
            useButton.interactable = info.CanUseAnytime;
        }
    }

    //_____________________________________________________________________________________________
    public void OnUseBtn()
    {
        // This repeats the button's rule, so a call from elsewhere for a kind without
        // CanUseAnytime does nothing.
        if (info == null || !info.CanUseAnytime)
        {
            return;
        }

        var consumables = PlayerData.Instance.consumables;
        var consumable = consumables.GetFirstByInfoInventory(info);
        // When the inventory holds none of this kind, nothing is used.
        if (consumable == null)
        {
            return;
        }

        consumables.UseConsumable(consumable);
    }
}
