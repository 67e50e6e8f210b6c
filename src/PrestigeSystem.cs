/*
 * Carries out a prestige reset when the event bus reports one, and updates prestige milestones
 * after each completed level. The handler wipes the player data selected by PrestigeConfig and
 * grants starting currency. It also runs a coroutine that closes all UI, plays the prestige
 * cinematic at the ship's current cell, and opens a chest holding the pending rewards scaled by
 * the prestige multiplier. The coroutine then shows the prestige screen, saves and loads the next
 * level. Subscriptions are made in OnEnable and removed in OnDisable, and both are skipped when no
 * bus exists.
 */
using System.Collections;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;

public class PrestigeSystem : MonoBehaviour
{
    private void OnEnable()
    {
        EventBus bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }

        bus.OnPrestigeTriggered += OnPrestigeTriggered;
        bus.OnLevelCompleted += OnLevelCompleted;
    }

    private void OnDisable()
    {
        EventBus bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }

        bus.OnPrestigeTriggered -= OnPrestigeTriggered;
        bus.OnLevelCompleted -= OnLevelCompleted;
    }

    private void OnLevelCompleted()
    {
        var gameLevel = PlayerData.Instance.GetCurrentGameLevel();
        var prestigesData = PlayerData.Instance.prestiges;
        prestigesData.UpdateMilestones(gameLevel);
    }

    private void OnPrestigeTriggered(int level)
    {
        PrestigeConfig config = PrestigeConfig.GetInstance();
        if (config == null)
        {
            return;
        }

        PlayerData playerData = PlayerData.Instance;
        if (playerData == null)
        {
            return;
        }

        if (config.clearCoins)
        {
            playerData.currency.ClearCcy(CcyType.Coins);
        }

        if (config.clearGems)
        {
            playerData.currency.ClearCcy(CcyType.Gems);
        }

        if (config.clearParts)
        {
            playerData.parts.parts.Clear();
            playerData.ship.Reset();
        }

        if (config.clearCrew)
        {
            playerData.crewDeck.Reset();
        }

        if (config.clearChests)
        {
            playerData.chests.Reset();
        }

        playerData.prestiges.ResetMilestones();

        // StartCoroutine runs PrestigeCR synchronously up to its first yield, the wait for UIs to
        // close, so the start currency below is granted after all UIs are asked to close but
        // before the cinematic and the chest.
        StartCoroutine(PrestigeCR(level));

        var startCurrency = GlobalConfig.GetInstance().startCurrencyAfterPrestige;
        playerData.GiveCurrency(startCurrency);
        AnalyticsMgr.Instance.ReportCoinGiven(startCurrency);
    }

    public IEnumerator PrestigeCR(int level)
    {
        PrestigeConfig config = PrestigeConfig.GetInstance();
        if (config == null)
        {
            yield break;
        }

        PlayerData playerData = PlayerData.Instance;
        if (playerData == null)
        {
            yield break;
        }

        // Close all open UIs and wait until none is active before starting the prestige cinematic.
        Torrobex.Game.UIMgr.CloseAll();
        yield return new WaitUntil(() => Torrobex.Game.UIMgr.GetActiveUICount() == 0);

        //Prestige cinematic
        {
            WorldCell destinationCell = Level.current.TheShip.CurrentCell;
            if (destinationCell == null)
            {
                // An early exit here ends the coroutine, so no chest is opened, pending rewards
                // are not cleared and the next level is not loaded.
                yield break;
            }

            if (config.prestigeObject == null)
            {
                yield break;
            }

            PrestigeDirector prestigeIsland = Instantiate(config.prestigeObject);
            // The island is parented to the port node and then given its world position and
            // rotation, so it sits exactly at the port and moves with it.
            prestigeIsland.transform.SetParent(destinationCell.PortNode);
            prestigeIsland.transform.position = destinationCell.PortNode.position;
            prestigeIsland.transform.rotation = destinationCell.PortNode.rotation;
            prestigeIsland.StartAnimation();

            UIBase.current.SetPanelActive(false);

            yield return new WaitUntil(() => prestigeIsland.IsCinematicInProgress == false);
        }

        float multiplier = config.GetMultiplier(level);

        //Create and open the prestige chest containing the player's pending rewards scaled by the prestige multiplier.
        {
            Reward totalReward = new Reward();
            // Only the currency part of each pending reward is summed, and the sum is multiplied
            // once by the level's multiplier; e.g. 100 and 50 coins with multiplier 2 give 300.
            foreach (Reward reward in playerData.pendingRewards.rewards)
            {
                totalReward.currency.Add(reward.currency);
            }

            totalReward.currency.Scale(multiplier);

            ChestTierInfo tier = config.prestigeChest;
            PlayerChest chest = new PlayerChest
            {
                lockType = PlayerChest.LockType.Unlocked,
                spawnerActorType = ActorType.All,
                tierId = tier.id,
            };

            yield return ChestOpenSystem.Current.PrestigeChestCR(totalReward, chest);
        }

        yield return null;

        // Pending rewards are cleared only after the chest coroutine has finished with them.
        playerData.pendingRewards.rewards.Clear();

        Level.current.EnqueueUI(UIPortPrestige.OpenPrestige, false);

        // Wait for UI to open and then wait for it to close
        yield return new WaitUntil(() => UIMgr.IsOpen(UIPortPrestige.uiName));
        yield return new WaitUntil(() => !UIMgr.IsOpen(UIPortPrestige.uiName));

        // Saving waits until the prestige screen has opened and then closed, so the saved state
        // already holds the reset data and the chest results.
        CloudSystem.OnSave();

        Level.current.StartLoadNextLevel();
    }
}
