/*
 * Return-to-port (prestige) screen. Every half second it refreshes the bosses, levels and chests
 * counts for the current adventure, the prestige multiplier for the current level and the pending
 * crowns. It enables confirm only at or above the config's minimum prestige floor. Confirm closes
 * the screen and then raises the prestige event with the current game level.
 */
using I2.Loc;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIReturnToPort : MonoBehaviour
{
    public static string uiName = "UIPort";

    [SerializeField] private Text bossesTxt;
    [SerializeField] private Text levelsTxt;
    [SerializeField] private Text chestsTxt;
    [SerializeField] private Text multiplierTxt;
    [SerializeField] private Text crownsTxt;
    [SerializeField] private Button confirmBtn;

    public static void Open()
    {
        Torrobex.Game.UIMgr.Open(uiName);
    }

    private void Start()
    {
        StartCoroutine(UpdateCR());
    }

    public void OnConfirmBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
        // The current level is read at confirm time, so the event carries the level the player had
        // when confirming.
        EventBus.Instance.PrestigeTriggered(PlayerData.Instance.GetCurrentGameLevel());
    }

    IEnumerator UpdateCR()
    {
        while (true)
        {
            var playerData = PlayerData.Instance;
            if (playerData == null) yield break;

            var config = PrestigeConfig.GetInstance();
            if (config == null) yield break;

            if (bossesTxt != null)
            {
                bossesTxt.text = playerData.stats.GetStat(StatType.BossesKilled , StatScope.Adventure).ToString();
            }

            if (levelsTxt != null)
            {
                levelsTxt.text = playerData.stats.GetStat(StatType.LevelReached, StatScope.Adventure).ToString();
            }

            if (chestsTxt != null)
            {
                chestsTxt.text = playerData.stats.GetStat(StatType.ChestsCollected, StatScope.Adventure).ToString();
            }

            if (multiplierTxt != null)
            {
                // Invariant culture makes the decimal point a dot whatever the device locale is,
                // for example "1.5" and not "1,5".
                multiplierTxt.text = config.GetMultiplier( playerData.GetCurrentGameLevel()).ToString(CultureInfo.InvariantCulture);               
            }

            if(crownsTxt != null)
            {
                crownsTxt.text = playerData.pendingRewards.GetTotalCurrency(CcyType.Crowns).ToString();
            }

            if (confirmBtn != null)
            {
                int minFloor = config.minPrestigeFloor;

                // Example: with minPrestigeFloor 10, level 9 leaves confirm disabled and level 10
                // enables it.
                confirmBtn.interactable = playerData.GetCurrentGameLevel() >= minFloor;
            }

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }    
}
