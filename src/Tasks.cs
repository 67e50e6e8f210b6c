/*
 * NodeCanvas action tasks that each call one ActorBehaviour method. Follow Player, Stop, Slowdown,
 * Start auto attack and Follow Path succeed in the same call. Face Enemy ends once no tween runs
 * on the agent's transform, and Wait for idle state ends once the agent is idle, so these two can
 * span several updates.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Name("Follow Player")]
[Category("HS")]
public class FollowPlayerTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Approach player"; }
    }

    protected override void OnExecute()
    {
        agent.ApproachPlayer();
        EndAction(true);
    }
}

[Name("Face Enemy")]
[Category("HS")]
public class FaceEnemyTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Face Enemy"; }
    }

    protected override void OnExecute()
    {
        agent.PrepareAttackStance();
    }

    protected override void OnUpdate()
    {
        // PrepareAttackStance counts as finished when DOTween has no active tween on the agent's
        // transform. If it started none, the task ends on its first update.
        if (DG.Tweening.DOTween.IsTweening(agent.transform))
        {
            return;
        }
        
        EndAction(true);
    }
}

[Name("Stop")]
[Category("HS")]
public class StopTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Stop"; }
    }

    protected override void OnExecute()
    {
        agent.Stop();
        EndAction(true);
    }
}

[Name("Slowdown")]
[Category("HS")]
public class SlowdownTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Slowdown"; }
    }

    protected override void OnExecute()
    {
        agent.SlowDown(true);
        EndAction(true);
    }
}

[Name("Start auto attack")]
[Category("HS")]
public class AutoAttackTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Start auto attack"; }
    }

    protected override void OnExecute()
    {
        agent.PerformAttack();

        EndAction(true);
    }
}

[Name("Wait for idle state")]
[Category("HS")]
public class WaitAttackEndTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Wait attack end"; }
    }

    /// <summary>
    /// There is no OnExecute, so the task only polls IsIdle each update and ends on the first
    /// update if the agent is already idle.
    /// </summary>
    protected override void OnUpdate()
    {
        if (!agent.IsIdle)
        {
            return;
        }

        EndAction(true);
    }
}

[Name("Follow Path")]
[Category("HS")]
public class FollowPathTask : ActionTask<ActorBehaviour>
{
    protected override string info
    {
        get { return "Follow path"; }
    }

    protected override void OnExecute()
    {
        agent.FollowPath();
        EndAction(true);
    }
}
