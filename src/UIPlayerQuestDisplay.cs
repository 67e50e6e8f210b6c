/*
 * Fill stores the quest and sets the parts that do not change: the icon, the title, the
 * description with the target filled in, and the reward. UpdateUI sets the parts that change: the
 * progress text and bar, the claim button, and the completed and claimed markers. A coroutine,
 * started on each enable, reruns UpdateUI every 0.25 seconds of real time, so the display follows
 * the quest's progress without listening to any event. Until Fill has run, the coroutine finds no
 * quest and does nothing.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One daily quest: what to do, the player's progress toward it, its reward, and a claim button
/// once it is completed.
/// </summary>
public class UIPlayerQuestDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    Text descTxt = null;

    [SerializeField]
    Text progressTxt = null;

    [SerializeField]
    UIProgressBar progressBar = null;

    [SerializeField]
    UIRewardDisplay rewardDisplay = null;

    [SerializeField]
    Button claimButton = null;

    [SerializeField]
    GameObject completedRoot = null;

    [SerializeField]
    GameObject claimedRoot = null;

    /// <summary>
    /// Null until Fill is called; it stays set even when the quest has no Info, and in that case
    /// the display shows nothing.
    /// </summary>
    private PlayerQuest quest = null;

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        // Unity stops a coroutine when its object is disabled, so polling restarts here; it may
        // start before Fill, and it simply returns until a quest is set.
        StartCoroutine(UpdateCR());
    }

    //_____________________________________________________________________________________________
    public void Fill(PlayerQuest playerQuest)
    {
        quest = playerQuest;
        if (quest == null || quest.Info == null)
        {
            return;
        }

        var info = quest.Info;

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
            // The description takes the target, e.g. "Sink 10 ships".
            descTxt.text = I2LocUtil.GetParam(info.descLoc, info.targetValue);
        }

        // A quest with no reward leaves the reward display as it was.
        if (rewardDisplay != null && quest.reward != null)
        {
            rewardDisplay.Fill(quest.reward);
        }

        UpdateUI();
    }

    //_____________________________________________________________________________________________
    void UpdateUI()
    {
        // Progress reads the quest's info, so a quest without one shows nothing.
        if (quest == null || quest.Info == null)
        {
            return;
        }

        bool completed = quest.IsCompleted;

        if (progressTxt != null)
        {
            progressTxt.text = quest.ProgressText;
        }

        if (progressBar != null)
        {
            progressBar.SetProgress(quest.Progress);
        }

        if (claimButton != null)
        {
            // The button and the completed marker share one condition. A completed, unclaimed
            // quest shows both; once the reward is claimed, both hide and only the claimed marker
            // shows.
            claimButton.gameObject.SetActive(completed && !quest.rewardClaimed);
        }

        if (completedRoot != null)
        {
            completedRoot.SetActive(completed && !quest.rewardClaimed);
        }

        if (claimedRoot != null)
        {
            claimedRoot.SetActive(quest.rewardClaimed);
        }
    }

    //_____________________________________________________________________________________________
    IEnumerator UpdateCR()
    {
        while (true)
        {
            UpdateUI();

            // Real time, so progress keeps updating while timeScale is zero.
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }

    //_____________________________________________________________________________________________
    public void OnClaimBtn()
    {
        // ClaimReward itself doesn't guard against a second claim, so it is checked here.
        if (quest == null || !quest.IsCompleted || quest.rewardClaimed)
        {
            return;
        }

        quest.ClaimReward();
        // Refreshing here hides the claim button at once, instead of up to 0.25 seconds later on
        // the next poll.
        UpdateUI();
    }
}
