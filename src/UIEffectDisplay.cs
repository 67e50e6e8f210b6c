using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An active consumable effect: its icon, a text, the time left and how much of it has run out.
/// </summary>
public class UIEffectDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text descTxt = null;

    [SerializeField]
    Text timeLeftTxt = null;

    [SerializeField]
    UIProgressBar progress = null;

    //_____________________________________________________________________________________________
    /// <summary>
    /// Callers refill every frame; a null consumable leaves only the text.
    /// </summary>
    public void Fill(PlayerConsumable consumable, string descLoc)
    {
        if (descTxt != null)
        {
            descTxt.text = string.IsNullOrEmpty(descLoc) ? string.Empty : I2LocUtil.Get(descLoc);
        }

        if (consumable == null || consumable.Info == null)
        {
            return;
        }

        if (icon != null)
        {
            icon.sprite = consumable.Info.icon;
        }

        if (timeLeftTxt != null)
        {
            // Expired realtime effects can report a negative time, shown as zero.
            var seconds = Mathf.Max(consumable.CalcTimeLeft(), 0f);
            timeLeftTxt.text = Torrobex.Game.Util.FormatTime(System.TimeSpan.FromSeconds(seconds));
        }

        if (progress != null)
        {
            // The bar shows what is left, so it runs down from full.
            progress.SetProgress(1f - consumable.GetProgress());
        }
    }
}
