/*
 * Fires a skill's projectile from a muzzle, either at once or later from public handlers named for
 * animation events. Shoot stores the skill, volley, aim direction, horizontal range and height
 * drop in fields, then launches directly or sets the Animator's "Shoot" trigger. AnimEvtShootBegin
 * and AnimEvtShoot read those stored values: the first plays feedback once per volley and the
 * second launches. CalcAim picks a yaw-corrected, straight or piercing-seeking direction.
 * LaunchProjectile works out a speed, takes the projectile and muzzle effect from the prefab pool,
 * plays a sound and raises the skill execution event.
 */
using UnityEngine;
using Torrobex.Game;

public class Cannon : MonoBehaviour
{
    public enum Side
    {
        Right, // x > 0
        Left, // x < 0
        Any // regardless
    }
    [SerializeField] Transform      muzzle;

    [SerializeField] Side           side;

    [SerializeField] bool           ignoreAnim;

    [SerializeField] bool           noAim;
    [SerializeField] bool           straightShot;
    /// <summary>
    /// Default launch speed, used when neither a skill override nor the ballistic solve replaces it
    /// in LaunchProjectile.
    /// </summary>
    [SerializeField] float          straightShotSpeed = 1f;

    public Side HullSide { get { return side; } }

    Animator        animator;

    IngameSkill     currentSkill;
    Volley          currentVolley;
    
    Actor           actor;

    /// <summary>
    /// These hold the last Shoot's results, so a launch delayed until an animation event still uses
    /// the range, height drop and aim computed at Shoot time.
    /// </summary>
    float           shotDistance;
    float           heightDelta;
    Vector3         aimVector;
    

    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    void Start()
    {
        actor = GetComponentInParent<Actor>();
    }
    public void Shoot(IngameSkill skill, float distance, float distanceAdjust, Collider target, bool immediate, Volley volley)
    {
        if (muzzle == null)
            return;

        // Stored before CalcAim runs, because CalcAim reads currentSkill's config flags.
        currentSkill = skill;
        currentVolley = volley;

        shotDistance = distance;
        // Without a target the shot is taken as landing at the muzzle's height.
        heightDelta = 0f;
        aimVector = CalcAim(target);
        
        if (target != null)
        {
            Vector3 targetPos = target.transform.position;
            Vector3 cannonPos = muzzle.position;

            // This is positive when the muzzle is above the centre of the target's bounds, which
            // lowers the speed the ballistic solve asks for.
            heightDelta = cannonPos.y - target.bounds.center.y;

            // Heights are zeroed so shotDistance is range on the ground plane: a muzzle at (0,5,0)
            // and a target at (3,0,4) give 5.
            targetPos.y = 0;
            cannonPos.y = 0;

            shotDistance = (targetPos - cannonPos).magnitude;
        }
        
        shotDistance += distanceAdjust;
        
        // With no Animator, and with neither immediate nor ignoreAnim set, no shot is fired.
        if (immediate || ignoreAnim)
        {
            LaunchProjectile(aimVector);
        }
        else if (animator != null)
        {
            animator.SetTrigger("Shoot");
        }
    }


    /// <summary>
    /// Plays shot feedback and the optional camera shake at most once per Volley. The first cannon
    /// given a Volley sets feedbackDone and any others given the same Volley skip it; with no
    /// volley it plays on every call.
    /// </summary>
    public void AnimEvtShootBegin()
    {
        if (currentSkill == null || currentSkill.Config.noAnimations)
            return;
        
        if (actor == null)
            return;

        if (currentVolley != null && currentVolley.feedbackDone)
            return;

        actor.PlayShotFeedback(side);

        if (currentVolley != null)
            currentVolley.feedbackDone = true;

        if (currentSkill.Config.cameraShakeOnShot)
            HSUtil.ShakeMainCamera(1f,1f);
    }

    public void AnimEvtShoot()
    {
        if (muzzle == null)
            return;

        LaunchProjectile(aimVector);
    }


    Vector3 CalcAim(Collider target)
    {
        if (muzzle == null)
            return Vector3.forward;

        Vector3 aim = muzzle.forward;
        if (target == null)
            return aim;

        bool shouldShootStraight = currentSkill != null && currentSkill.Config.overrideStraightShot;

        if (straightShot || shouldShootStraight)
        {
            Vector3 dir = target.transform.position - muzzle.position;
            aim = dir.normalized;

            if (currentSkill != null && currentSkill.Config.tryMaxPiercing)
            {
                aim = CalcMaxPiercing();
            }

            if (currentSkill != null && currentSkill.Config.noY)
            {
                aim.y = 0f;
            }

        }
        else
        {
            bool noLockOn = currentSkill != null && currentSkill.Config.noAim;
            if (noAim || noLockOn)
            {
                // Flattened forward: the shot keeps the muzzle's heading and ignores where the
                // target is.
                aim.y = 0f;
                return aim;
            }

            Vector3 muzzleXZ = muzzle.forward;
            Vector3 targetXZ = target.transform.position - muzzle.position;
            muzzleXZ.y = 0;
            targetXZ.y = 0;

            // Signed yaw: with forward (0,0,1) and the target toward (1,0,0), Angle is 90 and the
            // cross product's y is +1, so the angle is +90.
            float angle = Vector3.Angle(muzzleXZ, targetXZ) * Mathf.Sign(Vector3.Cross(muzzleXZ, targetXZ).y);
            // Turning about world up keeps the muzzle's vertical component while facing the target
            // horizontally.
            aim = Quaternion.AngleAxis(angle, Vector3.up) * muzzle.forward;
        }
        
        return aim;
    }

    void LaunchProjectile(Vector3 direction)
    {
        if (currentSkill == null)
            return;

        if (currentSkill.Config.projectile == null)
            return;

        if (muzzle == null)
            return;
        
        float angle;
        
        {
            // The launch angle is the muzzle's own pitch, taken as an absolute value, not the
            // pitch of the aim direction.
            var nfwd = muzzle.forward.normalized;
            angle = Mathf.Abs(Mathf.Asin(nfwd.y));

            // Below 5 degrees the angle is raised to 5, because Clamp returns min when the value
            // is under it; this keeps sin a away from zero in the solve.
            angle = Mathf.Clamp(angle, 5 * Mathf.Deg2Rad, angle);
        }

        float projSpeed = straightShotSpeed;
        
        // A positive skill override wins over both the default and the ballistic speed; straight
        // shots otherwise keep straightShotSpeed.
        if (currentSkill.Config.overrideShootSpeed > 0)
        {
            projSpeed = currentSkill.Config.overrideShootSpeed;
        }
        else if (!straightShot && !currentSkill.Config.overrideStraightShot && shotDistance > 0f)
        {
            // Ballistic speed to land shotDistance away from heightDelta above: v = d * sqrt(g /
            // (2 cos a (h cos a + d sin a))); a negative root leaves the default speed.
            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);

            if (x > 0)
            {
                // Example: a=45 degrees, h=0, d=10 and g=9.81 give quadA = 9.81 / (2 * 0.707 *
                // 7.07) ≈ 0.981, so the speed is 10 * 0.99 ≈ 9.9.
                float quadA = -Physics.gravity.y / (2f * x * (heightDelta * x + shotDistance * y));
                if (quadA >= 0f)
                {
                    projSpeed = shotDistance * Mathf.Sqrt(quadA);
                }
            }
        }


        // The projectile is taken from the pool and activated before Launch gives it the muzzle
        // position and velocity.
        var projObj = Torrobex.Game.PrefabPool.Get(currentSkill.Config.projectile);
        Projectile proj = projObj.GetComponent<Projectile>();
        projObj.gameObject.SetActive(true);

        proj.Launch(actor, currentSkill, muzzle.position, projSpeed * direction, currentVolley);


        var particleObj = Torrobex.Game.PrefabPool.Get(currentSkill.Config.muzzleParticles);

        // The muzzle effect is optional, and a null from the pool skips it.
        if (particleObj != null)
        {
            particleObj.transform.position = muzzle.transform.position;
            particleObj.gameObject.SetActive(true);

            if (actor != null) particleObj.transform.localScale = actor.transform.localScale;

            var poolItem = particleObj.GetComponent<Torrobex.Game.PrefabPoolItem>();
            var pfx = particleObj.GetComponent<ParticleSystem>();
            if (poolItem != null)
            {
                // The effect goes back to the pool after the ParticleSystem's main duration.
                poolItem.Release(pfx.main.duration);
            }
        }




        // A random clip from shotSounds plays at the cannon, with a random factor between 0.8 and
        // 1.2.
        AudioMgr.Instance.PlaySFX(currentSkill.Config.shotSounds.Random(), transform.position, Random.Range(0.8f, 1.2f));


        // The reported enemy is the actor's current enemy, or null when no Actor was found in the
        // parents.
        EventBus.Instance.SkillExecutionMoment(actor, actor == null ? null : actor.Behaviour.CurrentEnemy, currentSkill);
    }

    /// <summary>
    /// Casts horizontal rays 50 units long on the Enemy layer at yaws 0, 15, -15, 30, -30 and so on
    /// up to ±75, looking for the ray that passes through the most enemies. Ties keep the earlier
    /// angle, which is the one closer to forward.
    /// </summary>
    Vector3 CalcMaxPiercing()
    {
        if (muzzle == null)
            return Vector3.forward;

        Vector3 dir = muzzle.forward;
        Vector3 ray = muzzle.forward;
        ray.y = 0;

        const float rayRange = 50f;
        const float angleStep = 15f;

        float outAngle = 0f;
        int count = 0;
        int mask = 1 << LayerMask.NameToLayer("Enemy");

        float angle = 0;

        int j = 0;
        while (Mathf.Abs(angle) < 90)
        {
            var rayDir = Quaternion.AngleAxis(angle, Vector3.up) * ray;

            var hits = Physics.RaycastAll(muzzle.position, rayDir, rayRange, mask);


            if (hits.Length > count)
            {
                count = hits.Length;
                outAngle = angle;
            }

            j++;

            // The step alternates: j=1 gives 15, j=2 gives -15 and j=3 gives 30; the loop stops
            // when the next angle reaches ±90.
            angle += angleStep * j * (j % 2 <= 0 ? -1 : 1);
        }

        // A single hit is not enough to leave forward; the best yaw is applied to the muzzle's
        // forward, so its pitch is kept.
        if (count > 1)
        {
            dir = Quaternion.AngleAxis(outAngle, Vector3.up) * muzzle.forward;   
        }


        return dir;
    }
}
