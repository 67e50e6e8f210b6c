/*
 * Tells the parent Actor it is idle each time the animator enters this state machine.
 */
using UnityEngine;
using Torrobex.Game;

public class IdleAnimBehaviour : StateMachineBehaviour
{
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        var actor = animator.GetComponentInParent<Actor>();
        if (actor != null)
            actor.AnimStateIdle();
    }
}
