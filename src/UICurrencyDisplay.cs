using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One currency entry of a price: the currency's icon and the amount, or a free text with its own
/// icon for IAP and watch-ad prices.
/// </summary>
public class UICurrencyDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text amountTxt = null;

    //_____________________________________________________________________________________________
    public void Fill(CcyType type, int amount)
    {
        var config = AllCurrencyConfigs.GetInstance().GetConfig(type);

        if (icon != null)
        {
            icon.gameObject.SetActive(config != null);
            if (config != null)
            {
                icon.sprite = config.uiImage;
            }
        }

        if (amountTxt != null)
        {
            amountTxt.text = amount.ToString();
        }
    }

    //_____________________________________________________________________________________________
    public void FillFake(string text, Sprite iconSprite)
    {
        // An IAP price comes without an icon, so the icon is hidden for it.
        if (icon != null)
        {
            icon.gameObject.SetActive(iconSprite != null);
            icon.sprite = iconSprite;
        }

        if (amountTxt != null)
        {
            amountTxt.text = text;
        }
    }
}
