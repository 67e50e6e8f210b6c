/*
 * Awards experience to the player for each actor they kill, listening on the event bus between
 * OnEnable and OnDisable.
 */
using Torrobex.Game;
using UnityEngine;

public class XpGainSystem : MonoBehaviour
{
    private void OnEnable()
    {
        EventBus bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }

        bus.OnActorDied += OnActorDied;
    }

    private void OnDisable()
    {
        EventBus bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }

        bus.OnActorDied -= OnActorDied;
    }

    private void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
    {
        if (forced)
        {
            return;
        }

        if (killer == null || killer.Type != ActorType.Player)
        {
            return;
        }

        PlayerData playerData = PlayerData.Instance;
        if (playerData == null)
        {
            return;
        }
        
        // Only critters and bosses give XP; any other actor type leaves xpGain at 0, which skips
        // both the perk modifier and the award. Boss XP grows with the current game level and is
        // multiplied when the level is played for the first time.
        int xpGain = 0;
        switch (actor.Type)
        {
            case ActorType.Critter: xpGain = Progression.CritterKillXp(); break;
            case ActorType.Boss: xpGain = Progression.BossKillXp(playerData.GetCurrentGameLevel(), playerData.IsCurrentLevelFirstTime()); break;
        }
        
        if (xpGain != 0)
        {
            var perksSystem = HSUtil.GetPlayerPerksSystem();
            if (perksSystem != null)
            {
                xpGain = perksSystem.ModifyXp(xpGain);
            }
            
            playerData.xp.GainXp(xpGain, actor.transform.position);
        } 
    }
}
