/*
 * Daily quest screen. It lists the active quests and marks each of them as seen, and it rebuilds
 * the list whenever the event bus reports that the quests were refreshed. A coroutine polls the
 * quest state every quarter second. It switches between the quest header and the countdown to the
 * next batch, and between the claim button with the active chest and the close button with the
 * inactive chest. It also sets the text that shows how many quests are left. Claiming the main
 * reward or closing both close the screen through its UI name.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIQuests : MonoBehaviour
{
    /// <summary>
    /// The name the UI manager uses; it differs from the class name, and Open, OnMainRewardBtn and
    /// OnCloseBtn all rely on it.
    /// </summary>
    public static string uiName = "UIDailyQuest";
    [SerializeField] private UIPlayerQuestDisplay questDisplayPrefab;
    [SerializeField] private RectTransform questsRoot;
    [SerializeField] private Button mainRewardButton;
    [SerializeField] private Button mainCloseButton;
    [SerializeField] private Image[] chestIcons;
    [SerializeField] private Text mainHeaderTxt;
    [SerializeField] private GameObject nextQuestsRoot;
    [SerializeField] private Text newQuestsTimeLeft;
    [SerializeField] private Text questsLeftTxt;
    [SerializeField] private GameObject chestActiveRoot;
    [SerializeField] private GameObject chestInactiveRoot;

    public static void Open()
    {
        Torrobex.Game.UIMgr.Open(uiName,false);
    }

    private void OnEnable()
    {
        var eBus = EventBus.Instance;

        if (eBus == null) return;

        // The handler is added on enable and removed on disable, so a hidden or destroyed screen
        // does not rebuild its list.
        eBus.OnDailyQuestsRefreshed += OnDailyQuestsRefreshed;
    }

    private void OnDisable()
    {
        var eBus = EventBus.Instance;

        if (eBus == null) return;

        eBus.OnDailyQuestsRefreshed -= OnDailyQuestsRefreshed;
    }

    private void Start()
    {
        PopulateList();

        ChestTierInfo mainRewardChest = QuestsConfig.GetInstance().mainRewardChest;

        if (mainRewardChest != null && chestIcons!=null)
        {
            // Every chest icon, active and inactive, gets the same main reward sprite from the
            // config.
            foreach (var chestIcon in chestIcons)
            {
                chestIcon.sprite = mainRewardChest.Icon;
            }            
        }

        StartCoroutine(UpdateCR());
    }

    void PopulateList()
    {
        if (questsRoot == null) return;
        if (questDisplayPrefab == null) return;

        var playerData = PlayerData.Instance;

        if (playerData == null) return;

        //quests have been seen
        playerData.quests.seenByPlayer = true;

        //clear existing quests
        questDisplayPrefab.gameObject.SetActive(false);
        // The template is hidden and the earlier clones are destroyed before rebuilding, so a
        // refresh replaces the list and does not add to it.
        Torrobex.Game.Util.DestroyAllChildrenClones(questsRoot.gameObject);

        //populate with current daily quests
        foreach (var quest in playerData.quests.activeQuests)
        {
            var display = Instantiate(questDisplayPrefab);

            display.gameObject.SetActive(true);

            display.Fill(quest);

            display.transform.SetParent(questsRoot, false);

            quest.seenByPlayer = true;
        }
    }

    IEnumerator UpdateCR()
    {
        while(true)
        {
            var playerData = PlayerData.Instance;
            // If the player data or the config is missing on any pass, the coroutine ends for good
            // and the screen stops updating.
            if (playerData == null) yield break;

            var config = QuestsConfig.GetInstance();
            if (config == null) yield break;

            var questsAvailable = playerData.quests.Available;
            var mainRewardClaimed = playerData.quests.mainRewardClaimed;
            // The reward can be claimed only after every quest is completed and only once; after
            // the claim the close button comes back.
            var canClaimMainReward = playerData.quests.AllCompleted && !mainRewardClaimed;

            if (mainHeaderTxt != null)
            {
                mainHeaderTxt.gameObject.SetActive(questsAvailable);
            }

            if (nextQuestsRoot != null)
            {
                nextQuestsRoot.gameObject.SetActive(!questsAvailable);
            }

            if (newQuestsTimeLeft != null)
            {
                newQuestsTimeLeft.text = Torrobex.Game.Util.FormatTime(playerData.quests.TimeLeft);
            }

            if(mainRewardButton != null)
            {
                mainRewardButton.gameObject.SetActive(canClaimMainReward);
            }

            if (mainCloseButton != null)
            {
                mainCloseButton.gameObject.SetActive(!canClaimMainReward);
            }

            if (chestActiveRoot != null)
            {
                chestActiveRoot.SetActive(canClaimMainReward);
            }

            if (chestInactiveRoot != null)
            {
                chestInactiveRoot.SetActive(!canClaimMainReward);
            }

            if (questsLeftTxt != null)
            {
                int questsLeft = playerData.quests.UncompletedCount;

                // Example: 2 open quests gives the questsLeft text with 2; 0 open quests gives the
                // no-quests text until the main reward is claimed, and the claimed text after
                // that.
                if (questsLeft > 0)
                {
                    questsLeftTxt.text = I2LocUtil.GetParam(config.questsLeftLoc, questsLeft);
                }
                else
                {
                    if (!mainRewardClaimed)
                    {
                        questsLeftTxt.text = I2LocUtil.Get(config.noQuestsLeftLoc);
                    }
                    else
                    {
                        questsLeftTxt.text = I2LocUtil.Get(config.mainRewardClaimedLoc);
                    }
                }
            }

            // The shorter interval keeps the countdown text current; being realtime, it also runs
            // while the game is paused.
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }

    public void OnMainRewardBtn()
    {
        PlayerData.Instance.quests.ClaimMainReward();

        Torrobex.Game.UIMgr.Close(uiName);
    }

    public void OnCloseBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
    }

    void OnDailyQuestsRefreshed()
    {
        PopulateList();
    }
}
