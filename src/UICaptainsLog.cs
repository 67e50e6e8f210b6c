/*
 * Shows a report of levels completed, critters killed and coins earned, and lets the player double
 * the coin reward by watching an ad. The static Open stores the report before asking the UI
 * manager to open the window, so Start can read it once the instance exists. A finished ad scales
 * the reward's currency in place and refreshes the gold line. OnUIClosing then passes that same
 * reward object to PlayerData, so any doubling reaches the player.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Game = Torrobex.Game;

public class UICaptainsLog : MonoBehaviour
{
    public static string uiName = "UICaptainsLog";

    [SerializeField] string locLevels = "UI/capt_log_levels";
    [SerializeField] Text levelsTxt;
    [SerializeField] GameObject levelsRoot;

    [SerializeField] string locCritters = "UI/capt_log_critters";
    [SerializeField] Text crittersTxt;
    [SerializeField] GameObject crittersRoot;

    [SerializeField] string locGold = "UI/capt_log_gold";
    [SerializeField] Text goldTxt;
    [SerializeField] GameObject goldRoot;

    [SerializeField] Button watchAdBtn;
    [SerializeField] Button watchAdDoneBtn;
    [SerializeField] Button okSoloBtn;
    [SerializeField] GameObject dontDoubleTxt;
    [SerializeField] GameObject dontDoubleDoneTxt;

    /// <summary>
    /// Static so Open can set it before the window instance exists; it keeps its value until the
    /// next Open.
    /// </summary>
    static CaptainsLogReport logReport;
    /// <summary>
    /// Set only inside AdCompleted, after the ad callback reports a finished ad.
    /// </summary>
    bool adCompleted;

    public static Canvas Open(CaptainsLogReport report)
    {
        logReport = report;
        return Game.UIMgr.Open(uiName);
    }

    void Start()
    {
        // Without a report nothing is filled, and every row keeps the state it has in the prefab.
        if(logReport == null)
            return;

        int val = logReport.levelsCompleted;
        if(levelsTxt != null)
            levelsTxt.text = I2LocUtil.GetParam(locLevels, val);

        // A row whose count is zero is hidden, so a run with no completed levels shows no levels
        // line.
        if(levelsRoot != null)
            levelsRoot.SetActive(val > 0);

        UpdateRewardText();

        val = logReport.crittersKilled;
        if(crittersTxt != null)
            crittersTxt.text = I2LocUtil.GetParam(locCritters, val);

        if(crittersRoot != null)
            crittersRoot.SetActive(val > 0);

        // The watch button and the solo OK button are shown in turn. With an ad available, the
        // watch button and decline text show and OK hides; otherwise only OK shows.
        if (watchAdBtn != null && dontDoubleTxt != null && okSoloBtn != null) {
            bool adAvailable = VungleMgr.IsAdAvailable();
            watchAdBtn.gameObject.SetActive(adAvailable);
            dontDoubleTxt.SetActive(adAvailable);
            okSoloBtn.gameObject.SetActive(!adAvailable);
        }
    }

    public void OnWatchAdBtn() {
        VungleMgr.PlayAd(AdCompleted);
    }

    /// <summary>
    /// Receives whether the ad finished; a skipped or failed ad returns here and leaves reward and
    /// buttons unchanged.
    /// </summary>
    void AdCompleted(bool wasCompleted) {
        if(!wasCompleted)
            return;
        
        adCompleted = true;
        
        if (watchAdBtn != null && watchAdDoneBtn != null) {
            watchAdBtn.gameObject.SetActive(false);
            watchAdDoneBtn.gameObject.SetActive(true);
        }

        if(adCompleted) {
            // Scales the reward's currency by two in place, so 150 coins read as 300 after
            // UpdateRewardText and are granted that way in OnUIClosing.
            logReport.reward.currency.Scale(2);
        }

        UpdateRewardText();

        if (dontDoubleTxt != null && dontDoubleDoneTxt != null) {
            dontDoubleTxt.SetActive(false);
            dontDoubleDoneTxt.SetActive(true);
        }
        
        if(adCompleted) {
            EventBus.Instance.CaptainsLogWatchAd(logReport.reward.currency);
        }
    }

    public void OnDontDoubleBtn() {
        EventBus.Instance.CaptainsLogDeclineWatchAd();
        Game.UIMgr.Close(uiName);
    }

    void OnUIClosing()
    {
        if (logReport == null)
            return;
        
        // Grants the report's reward; AdCompleted changes this same object, so a doubled amount is
        // what is given.
        PlayerData.Instance.GiveReward(logReport.reward);
    }

    void OnUIClose() {
        EventBus.Instance.CaptainsLogUIClosed(logReport);
    }

    void UpdateRewardText() {
        if(logReport == null)
            return;
        
        // Coins are read as an int and formatted through BigDoubleToStr; the gold row hides when
        // the reward holds no coins.
        int val = logReport.reward.currency.GetAmount(CcyType.Coins);
        if(goldTxt != null) {
            goldTxt.text = I2LocUtil.GetParam(locGold, HSUtil.BigDoubleToStr(val));
        }

        if(goldRoot != null)
            goldRoot.SetActive(val > 0);
    }
}
