/*
 * Sets up a support unit and manages its removal. Awake builds the Actor's skills and turns off
 * motion vectors on child renderers. Start sets the unit's level and reports the spawn on the
 * event bus. GoAway only plays the death animation; the unit is removed later, when the bus
 * reports that this Actor's die animation ended. At that point it reports its destruction and
 * destroys its GameObject.
 */
using Torrobex.Game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(NodeCanvas.Framework.Blackboard))]
[RequireComponent(typeof(NodeCanvas.StateMachines.FSMOwner))]
[RequireComponent(typeof(ActorBehaviour))]
[RequireComponent(typeof(UnityEngine.CapsuleCollider))]
[RequireComponent(typeof(Actor))]
[RequireComponent(typeof(UnityEngine.Animator))]
[RequireComponent(typeof(UnityEngine.Rigidbody))]
[RequireComponent(typeof(SupportMover))]
public class BaseSupport : MonoBehaviour
{
    public List<SkillConfig> skillConfigs;

    private Actor actor;

    public Actor Actor { get { return actor; } }

    private void Awake()
    {
        actor = GetComponent<Actor>();

        if (actor != null)
        {
            // Unlike the enemy setup, every config is generated with false as the second argument.
            var skills = skillConfigs.Select(skill => skill.GenerateIngame(actor, false)).ToList();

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

    private void Start()
    {
        if (actor != null)
        {
            // Level is one above the current game level; for example, game level 2 gives CharLevel
            // 3.
            actor.CharLevel = PlayerData.Instance.GetCurrentGameLevel() + 1;
        }

        var bus = EventBus.Instance;

        if (bus != null)
        {
            bus.SupportSpawned(this);
        }
    }

    private void OnEnable()
    {
        var bus = EventBus.Instance;

        if (bus == null)
        {
            return;
        }

        // The handler is added on enable and removed on disable, so a disabled support ignores
        // die-end events. With no bus, nothing is subscribed.
        bus.OnAnimEvtActorDieEnd += OnAnimEvtActorDieEnd;
    }

    private void OnDisable()
    {
        var bus = EventBus.Instance;

        if (bus == null)
        {
            return;
        }

        bus.OnAnimEvtActorDieEnd -= OnAnimEvtActorDieEnd;
    }

    public void GoAway()
    {
        if (actor == null)
        {
            return;
        }

        actor.PlayDeathAnim();
    }

    private void OnAnimEvtActorDieEnd(Actor diedActor)
    {
        // The bus event is raised for any Actor, so only the event for this unit's own Actor leads
        // to destruction.
        if (diedActor != actor)
        {
            return;
        }

        var bus = EventBus.Instance;

        if (bus != null)
        {
            bus.SupportDestroyed(this);
        }

        Destroy(gameObject);
    }
}
