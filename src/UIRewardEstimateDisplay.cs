using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Estimated chest contents as ranges of gold, gems, crowns and crew contracts; a currency the
/// chest can't hold is hidden.
/// </summary>
public class UIRewardEstimateDisplay : MonoBehaviour
{
    [SerializeField]
    Text goldTxt = null;

    [SerializeField]
    Text gemsTxt = null;

    [SerializeField]
    Text crownsTxt = null;

    [SerializeField]
    Text contractsTxt = null;

    //_____________________________________________________________________________________________
    /// <summary>
    /// A non-null gold range replaces the preset's own gold estimate.
    /// </summary>
    public void Fill(RewardPreset preset, MinMax gold)
    {
        if (preset == null)
        {
            return;
        }

        SetRange(goldTxt, gold ?? preset.EstimateGold);
        SetRange(gemsTxt, preset.EstimateGems);
        SetRange(crownsTxt, preset.EstimateCrown);
        SetRange(contractsTxt, preset.EstimateContracts);
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Shows 5 for a range of 5 to 5 and 3-10 for a range of 3 to 10.
    /// </summary>
    void SetRange(Text txt, MinMax range)
    {
        if (txt == null)
        {
            return;
        }

        bool show = range != null && range.max > 0;
        txt.gameObject.SetActive(show);
        if (!show)
        {
            return;
        }

        txt.text = range.min == range.max ? range.min.ToString() : string.Format("{0}-{1}", range.min, range.max);
    }
}
