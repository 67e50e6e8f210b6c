using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One prestige item in a collection: icon, title and the player's level of it, or a locked look
/// while not owned. Clicks are routed back to whoever filled it.
/// </summary>
public class UICollectionItemDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    Text levelTxt = null;

    [SerializeField]
    GameObject lockedRoot = null;

    private System.Action<UICollectionItemDisplay> onClickAction;

    //_____________________________________________________________________________________________
    public void Fill(PrestigeItemInfo info, System.Action<UICollectionItemDisplay> onClick)
    {
        onClickAction = onClick;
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
            titleTxt.text = I2LocUtil.Get(info.locTitle);
        }

        // The player's own item holds the level; a missing item counts as not owned.
        var item = PlayerData.Instance.prestiges.GetItem(info);
        bool owned = item != null && item.IsUnlocked();

        if (levelTxt != null)
        {
            levelTxt.gameObject.SetActive(owned);
            levelTxt.text = owned ? item.level.ToString() : string.Empty;
        }

        if (lockedRoot != null)
        {
            lockedRoot.SetActive(!owned);
        }
    }

    //_____________________________________________________________________________________________
    public void OnClick()
    {
        if (onClickAction != null)
        {
            onClickAction(this);
        }
    }
}
