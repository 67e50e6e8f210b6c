/*
 * NodeCanvas action that makes its ActorBehaviour agent approach an enemy and succeeds once the
 * agent reports the enemy in range.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

[Name("Approach Enemy")]
[Category("HS")]
public class ApproachTask : ActionTask<ActorBehaviour>
{
    private bool started;

    protected override string info
    {
        get { return "Approach Enemy"; }
    }

    protected override void OnExecute()
    {
        started = agent.Approach();
    }

    protected override void OnUpdate()
    {
        // Approach can return false when the task starts, so it is called again on every update
        // until it returns true.
        if (!started)
        {
            started = agent.Approach();
        }

        if (agent.EnemyInRange)
        {
            EndAction(true);
        }
    }
}
