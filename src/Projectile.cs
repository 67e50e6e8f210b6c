/*
 * Moves a pooled shot by physics and, on every fixed step, sweeps a ray or sphere from its
 * previous position to its current one, so a fast shot cannot skip past a collider between steps.
 * Launch has to run first: it sets the owner, skill, volley and the sweep's start point, and until
 * an owner is set the sweep does nothing. A hit on the opposing team's wall layer explodes the
 * shot, and a hit on a living enemy actor goes to OnTargetHit, which subclasses override. Explode
 * plays effects, raises a splash event, marks the volley and returns the object to the pool;
 * falling below yLimit also ends the shot.
 */
using UnityEngine;
using Torrobex.Game;

public class Projectile : MonoBehaviour
{
	[SerializeField] protected string explosion;
	[SerializeField] protected InfoClip explodeSound;
	[SerializeField] protected bool alwaysExplode;
	/// <summary>
	/// Height below which Update ends the shot; with alwaysExplode it explodes there, otherwise it
	/// is only returned to the pool.
	/// </summary>
	[SerializeField] protected float yLimit = -10;
	[SerializeField] protected bool sphereCollide;

	protected Rigidbody body;
	protected Missile missile;
	protected IngameSkill skill;
	protected Actor attacker;
	protected SphereCollider collider;
	protected Vector3 prevPosition;
	protected Volley parentVolley;

	/// <summary>
	/// Fixed buffer for the non-allocating casts, so any hits beyond ten in one step are not
	/// reported.
	/// </summary>
	readonly RaycastHit[] hits = new RaycastHit[10];

	private void Awake()
	{
		body = GetComponent<Rigidbody>();
		missile = GetComponent<Missile>();
		collider = GetComponent<SphereCollider>();
	}

	private void Update()
	{
		if (transform.position.y < yLimit)
		{
			if (alwaysExplode)
				Explode(transform.position, null);
			else
				ReleaseSelf();
		}
	}

	void FixedUpdate()
	{
		OnFixedUpdate();
	}

	protected virtual void OnFixedUpdate()
	{	
		if (body == null)
			return;

		if (attacker == null)
			return;

		// The delta must be taken before prevPosition is overwritten; the cast starts at the
		// previous position and sweeps the segment moved in this step.
		Vector3 delta = body.position - prevPosition;
		int hitsCount = 0;
		if (sphereCollide && collider != null)
		{
			// Only the x component of the world scale is applied to the radius, so a non-uniformly
			// scaled shot uses its x scale.
			float radius = collider.radius * transform.lossyScale.x;
			hitsCount = Physics.SphereCastNonAlloc(prevPosition, radius, delta.normalized, hits, delta.magnitude, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
		}
		else
		{			
			hitsCount = Physics.RaycastNonAlloc(prevPosition, delta.normalized, hits, delta.magnitude, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
		}
		prevPosition = body.position;
		// At most 10 hits are reported per step; once a hit has exploded the shot (and returned
		// it to the pool), the rest of the buffer is left.
		for (int i = 0; i < hitsCount && gameObject.activeSelf; i++)
		{
			ProcessHit(hits[i]);
		}
	}

	void ProcessHit(RaycastHit hit)
	{
		if (attacker == null)
			return;
		
		// A player-team attacker's shots stop at EnemyWall and every other attacker's at
		// PlayerWall.
		string wallLayerName = attacker.IsPlayerTeam ? "EnemyWall" : "PlayerWall";
		int wallLayer = LayerMask.NameToLayer(wallLayerName);
		if (hit.collider.gameObject.layer == wallLayer)
		{
			Explode(hit.point, null);
		}
		else
		{
			Actor target = hit.transform.GetComponent<Actor>();
			// Only a living actor that is neither the shooter nor on its team counts; any other
			// collider is ignored and the shot flies on.
			if (target != null && target.IsAlive && target != attacker &&
			!Actor.IsSameTeam(target.Type, attacker.Type))
			{
				OnTargetHit(target, hit.point);
			}
		}
	}

	protected virtual void OnTargetHit(Actor target, Vector3 pos)
	{
		// When DealDamage returns false the shot is neither exploded nor released and keeps
		// flying.
		if (!attacker.DealDamage(skill, target, 1, parentVolley))
			return;
		
		Explode(pos, target);
		PlayExplodeSound();
	}

	public void Explode(Vector3 position, Actor target)
	{
		PlayExplodeParticles(position);
		PlayExplodeSound();
		EventBus.Instance.SplashExplosion(attacker, position, skill, target, null);
		OnExplode();

		// Set after OnExplode, so the first shot of a volley to explode still sees hitDone unset
		// there and every later one sees it set.
		if (parentVolley != null) parentVolley.hitDone = true;
		
		ReleaseSelf();
	}

	protected virtual void OnExplode() { }

	protected void PlayExplodeParticles(Vector3 position)
	{
		GameObject expl_go = PrefabPool.Get(explosion);
		if (expl_go != null)
		{
			expl_go.transform.position = position;
			expl_go.gameObject.SetActive(true);
			PrefabPoolItem expl = expl_go.GetComponent<PrefabPoolItem>();
			ParticleSystem particle = expl_go.GetComponent<ParticleSystem>();
			if (expl != null)
			{
				// Hands the effect back through its pool item, passing the particle system's main
				// duration.
				expl.Release(particle.main.duration);
			}
		}
	}

	protected void PlayExplodeSound()
	{
		// The third argument varies randomly between 0.8 and 1.2 on each call.
		AudioMgr.Instance.PlaySFX(explodeSound, transform.position, Random.Range(0.8f, 1.2f));
	}

	protected void ReleaseSelf()
	{
		// Deactivating first also ends the hit loop in OnFixedUpdate, which checks activeSelf
		// before each further hit.
		gameObject.SetActive(false);
		PrefabPool.Release(gameObject);
	}

	public void Launch(Actor owner, IngameSkill ingameSkill, Vector3 position, Vector3 velocity, Volley volley)
	{
		parentVolley = volley;
		attacker = owner;
		skill = ingameSkill;
		transform.position = position;
		transform.LookAt(transform.position + velocity);
		// The first sweep after a launch starts from the launch point, not from wherever this
		// pooled object was last used.
		prevPosition = position;
		if (body != null)
		{	
			body.velocity = velocity;
		}
		if (missile != null)
		{
			missile.OnLaunch();
		}

		OnLaunch();
	}

	protected virtual void OnLaunch() { }
}
