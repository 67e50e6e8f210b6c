/*
 * A tappable creature that turns to watch the ship while the ship is within the ship's own sight
 * range, and grants a boost when tapped. OnUpdate switches between Idle and Attention based on
 * that distance, and SetState fires the matching animator trigger. A tap rolls a boost once, opens
 * the blessing UI with this object and reports the merman's destruction on the event bus.
 */
using UnityEngine;

public class MermanObject : Tappable
{
    public enum State
    {
        None,
        Idle,
        Attention
    }

    public ConsumableInfo riggedBoost;

    /// <summary>
    /// Starts in Idle. State None makes OnUpdate do nothing until another state is set.
    /// </summary>
    private State currState = State.Idle;

    private AudioSource attentionSound;
    private Animator animator;

    private ConsumableInfo rolledBoost;
    public ConsumableInfo RolledBoost { get { return rolledBoost; } }

    private void Awake()
    {
        attentionSound = GetComponent<AudioSource>();
        animator = GetComponent<Animator>();
    }

    protected override void OnUpdate()
    {
        if (done)
        {
            return;
        }

        var ship = Level.current.TheShip;

        // In range means strictly closer than the ship's SightRange; with no ship it counts as out
        // of range.
        var isPlayerInRange = ship != null && Vector3.Distance(ship.transform.position, transform.position) < ship.Behaviour.SightRange;

        switch (currState)
        {
            case State.None: break;
            case State.Idle:
                if (isPlayerInRange)
                {
                    SetState(State.Attention);
                }
                break;
            case State.Attention:
                if (!isPlayerInRange)
                {
                    SetState(State.Idle);
                }
                else
                {
                    transform.LookAt(ship.transform);
                }
                break;
        }
    }

    public override void HandleTouchDown(Vector2 screenPos)
    {
        if (rolledBoost == null)
        {
            // The boost is rolled only on the first tap and reused by later taps. A set
            // riggedBoost wins; otherwise a random entry from the config's boost pool is taken.
            rolledBoost = riggedBoost != null ? riggedBoost : MermandoConfig.GetInstance().boostsPool.Random();
        }

        UIBlessing.Open(this);
        EventBus.Instance.MermanDestroy(this);
    }

    public void SetState(State state)
    {
        // Requests for the current state return early, so each animator trigger fires only on a
        // real change.
        if (currState == state)
        {
            return;
        }

        currState = state;

        if (animator == null)
        {
            return;
        }

        switch (currState)
        {
            case State.Idle:
                animator.SetTrigger("Idle");
                break;
            case State.Attention:
                animator.SetTrigger("Attention");
                break;
        }
    }

    public void AnimEvtAttention()
    {
        if (attentionSound != null)
        {
            attentionSound.Play();
        }
    }
}
