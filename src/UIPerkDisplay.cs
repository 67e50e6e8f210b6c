/*
 * Draws one perk row. Fill stores the perk and picks the enabled or disabled root, then UpdateUI
 * sets the icon and texts from the perks config. UpdateUI can be called again later to redraw the
 * same perk.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIPerkDisplay : MonoBehaviour
{
    [SerializeField] private Text txt = null;
    [SerializeField] private Image icon = null;

    [SerializeField] private Text txtDisabled = null;
    [SerializeField] private GameObject enabledRoot = null;
    [SerializeField] private GameObject disabledRoot = null;

    private Perk perk = null;

    [SerializeField] private Color legendaryColor;

    /// <summary>
    /// A null perk is stored but leaves the roots and texts untouched.
    /// </summary>
    public void Fill(Perk displayPerk, bool disabled = false)
    {
        perk = displayPerk;
        if (perk == null)
            return;

        if(enabledRoot != null)
        {
            enabledRoot.SetActive(!disabled);
        }
        if (disabledRoot != null)
        {
            disabledRoot.SetActive(disabled);
        }

        UpdateUI();
    }

    public void UpdateUI()
    {
        if (perk == null)
            return;

        if(icon != null)
        {
            var iconSprite = PerksConfig.GetInstance().GetIcon(perk.type);
            // A buff perk uses its buff's own icon when it has a buff config; otherwise it falls
            // back to the icon for the perk type.
            if (perk.type == Perk.Type.Buff && perk.buffConfig != null)
                iconSprite = perk.buffConfig.iconForPerk;
            icon.sprite = iconSprite;
            // The tint is applied only for special perks; other perks keep whatever colour the
            // icon and text already have.
            if(perk.specialUIDisplay)
            {
                icon.color = legendaryColor;
            }
        }

        if (txt != null)
        {
            txt.text = PerksConfig.GetInstance().GetPerkText(perk);
            if(perk.specialUIDisplay)
            {
                txt.color = legendaryColor;
            }
        }
        if(txtDisabled != null)
        {
            txtDisabled.text = PerksConfig.GetInstance().GetPerkText(perk);
        }
    }
}
