/*
 * Shows one stat, chosen by Fill, as a number with an icon. Start runs a coroutine that calls
 * UpdateUI every quarter second of real time. UpdateUI gathers the player's prestige perks of the
 * tracked type, picks a base value for that type and adds each perk's effect computed from that
 * base. It then writes the formatted total, with a percent sign for percentage stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStatDisplay : MonoBehaviour
{
    [SerializeField]
    private Text amount = null;

    [SerializeField]
    private Image icon = null;

    /// <summary>
    /// Set only through Fill; until then it holds the enum's default value.
    /// </summary>
    [System.NonSerialized]
    private Perk.Type trackedPerk;

    //_____________________________________________________________________________________________
    void Start()
    {
        StartCoroutine(UpdateCR());
    }

    //_____________________________________________________________________________________________
    IEnumerator UpdateCR()
    {
        while (true)
        {
            UpdateUI();
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }

    //_____________________________________________________________________________________________
    public void Fill(Perk.Type statPerk)
    {
        trackedPerk = statPerk;
    }

    //_____________________________________________________________________________________________
    public void UpdateUI()
    {
        // A new list on each call, filled by GetPerks.
        var perks = new List<Perk>();
        var data = PlayerData.Instance;
        if (data == null)
        {
            return;
        }

        var config = GlobalConfig.GetInstance();
        var level = data.GetCurrentGameLevel();

        if (data.prestiges != null)
        {
            // With no prestiges the list stays empty and the total equals the base.
            data.prestiges.GetPerks(perks, trackedPerk, Perk.Condition.All, ActorType.All);
        }

        if (icon != null)
        {
            icon.sprite = PerksConfig.GetInstance().GetIcon(trackedPerk);
        }

        float baseAmount = 0f;
        bool isPercentage = false;
        // Ship stats are floored totals, and both reward stats use the next level's coin loot.
        // Defence and any unlisted type show as 100 percent. The critical chance is turned into a
        // percentage, for example 0.05 becomes 5.
        switch (trackedPerk)
        {
            case Perk.Type.Attack:
                baseAmount = Mathf.Floor(data.ship.shipBase.TotalAttack());
                break;
            case Perk.Type.Armor:
                baseAmount = Mathf.Floor(data.ship.shipBase.TotalArmor());
                break;
            case Perk.Type.Skill:
                baseAmount = Mathf.Floor(data.ship.shipBase.TotalSkillPower());
                break;
            case Perk.Type.Reward:
                baseAmount = Mathf.Floor((float)Progression.CritterCoinsLoot(level + 1));
                break;
            case Perk.Type.OfflineReward:
                baseAmount = Mathf.Floor((float)Progression.CritterCoinsLoot(level + 1));
                break;
            case Perk.Type.Defence:
                baseAmount = 100f;
                isPercentage = true;
                break;
            case Perk.Type.CriticalPercent:
                baseAmount = config.criticalPercent * 100f;
                isPercentage = true;
                break;
            default:
                baseAmount = 100f;
                isPercentage = true;
                break;
        }

        float total = baseAmount;
        foreach (var perk in perks)
        {
            // Each perk's effect is computed from the base, not from the running total. For
            // example, with a base of 100 and two perks that each return 10, the total is 120.
            total += perk.CalcEffect(baseAmount);
        }

        string finalString = HSUtil.BigDoubleToStr(total);
        if (isPercentage)
        {
            finalString += "%";
        }
        amount.text = finalString;
    }

    //_____________________________________________________________________________________________
    public void OpenCollection()
    {
        // Opens the prestige upgrade collection for this stat's perk type.
        UIPrestigeUpgradeCollection.Open(trackedPerk);
    }
}
