/*
 * Sets up an enemy unit. Awake builds the Actor's in-game skills from the configured list and
 * turns off motion vectors on every child renderer. OnSpawn resets per-spawn state, sets the
 * unit's level from the player's current game level and picks a display name key. Kill forces the
 * Actor's death. The RequireComponent attributes make Unity add the components the unit relies on,
 * including the Actor that Awake looks up.
 */
using Torrobex.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.CapsuleCollider))]
[RequireComponent(typeof(ActorBehaviour))]
[RequireComponent(typeof(UnityEngine.Animator))]
[RequireComponent(typeof(NodeCanvas.Framework.Blackboard))]
[RequireComponent(typeof(NodeCanvas.StateMachines.FSMOwner))]
[RequireComponent(typeof(UnityEngine.Rigidbody))]
[RequireComponent(typeof(Actor))]
public class BaseEnemy : MonoBehaviour
{
    public List<SkillConfig> skillConfigs;
    public bool hasMissileLock;
    public List<string> nameLocsPool;

    private Actor actor;
    private string rolledNameLoc;

    public Actor Actor { get { return actor; } }
    public string RolledNameLoc { get { return rolledNameLoc; } }

    private void Awake()
    {
        actor = GetComponent<Actor>();

        if (actor != null)
        {
            var skills = new List<IngameSkill>();
            // Only the first config gets true in GenerateIngame; for example, three configs pass
            // true, false, false in list order.
            var first = true;
            foreach (var skillConfig in skillConfigs)
            {
                skills.Add(skillConfig.GenerateIngame(actor, first));
                first = false;
            }

            actor.InitSkills(skills);
        }

        var skinned = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var renderer in skinned)
        {
            renderer.skinnedMotionVectors = false;
            renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        }

        var meshes = GetComponentsInChildren<MeshRenderer>();
        foreach (var renderer in meshes)
        {
            renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        }
    }

    public void OnSpawn()
    {
        hasMissileLock = false;

        if (actor != null)
        {
            // Enemy level is one above the current game level, so game level 0 gives CharLevel 1.
            actor.CharLevel = PlayerData.Instance.GetCurrentGameLevel() + 1;
        }

        var forcedBossNameLoc = Level.current.CurrentLevelConfig.locForcedBossName;
        // A non-empty forced boss name from the current level config wins over a random pick from
        // nameLocsPool.
        rolledNameLoc = string.IsNullOrEmpty(forcedBossNameLoc) ? nameLocsPool.Random() : forcedBossNameLoc;
    }

    public void Kill()
    {
        if (actor != null)
        {
            actor.ForceKill();
        }
    }
}
