/*
 * Runs one combatant: its health, skills, buffs, stun state and the reactions to its own animation
 * events. An attack starts in PrepareAttackStance, which takes a queued manual skill index or else
 * the auto skill (or its override), then tweens the actor to face the enemy or to turn broadside.
 * PerformAttack then executes the skill. Clip events come back through EventBus to the OnAnimEvt
 * handlers, and each handler ignores events for other actors. Melee damage flows DealDamage to
 * target.Hit to health, then OnDie, and the die-end event deactivates the object. InitSkills must
 * run before the first Update, which reads skills.Count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using DG.Tweening;

namespace Torrobex.Game
{
	public class Actor : MonoBehaviour
	{
		[SerializeField] ActorType type = ActorType.Player;
		[SerializeField] ChestSpawnPreset lootPreset = null;
		[SerializeField] UIProgressBar hpProgress = null;
		[SerializeField] GameObject ripple = null;
		[SerializeField] bool godMode = false;
		[SerializeField] Transform buffVfxNode = null;
		[SerializeField] Transform boostVfxNode = null;
		[SerializeField] CapsuleCollider mainCollider = null;
		[SerializeField] InfoClip[] dieSoundSet = null;
		[SerializeField] InfoClip attackSound = null;

		[System.NonSerialized] public Reward riggedReward = null;

		ActorBehaviour behaviour = null;
		BaseMover mover = null;
		NavMeshAgent navMeshAgent = null;
		Collider[] colliders = null;
		ActorHealth health = null;
		Animator animator = null;
		Actor targetEnemy = null;
		PerksSystem perksSystem = null;
		Rigidbody body = null; //not always present
		int charLevel = 0;

		List<IngameSkill> skills = null;
		IngameSkill autoSkillOverride = null;
		IngameSkill autoSkill = null;
		IngameSkill currentSkill = null;
		/// <summary>
		/// Divisor for the animator speed: a value of 2 plays animations at half speed.
		/// </summary>
		float skillSlowdown = 0f;
		/// <summary>
		/// Stance tween built by PrepareAttackStance; it is killed before a new one starts and by
		/// CancelAttacks.
		/// </summary>
		Sequence attackStanceSeq = null;
		/// <summary>
		/// Becomes false when a skill's Execute returns true, and returns to true only through
		/// AnimStateIdle or ResetAll.
		/// </summary>
		bool idle = true;
		bool stunned = false;
		float stunEndTime = 0f;
		bool bossIntroActive = false;

		/// <summary>
		/// Animator parameter IDs, filled in Awake so triggers are not looked up by string on every
		/// call.
		/// </summary>
		int boardIdxHash = 0;
		int broadsideHash = 0;
		int meleeIdxHash = 0;
		int meleeHash = 0;
		int deadHash = 0;
		int sinkHash = 0;
		int appearHash = 0;

		/// <summary>
		/// Skill indices queued by PerformSkill; PrepareAttackStance consumes one per call through
		/// ExtractNextSkill.
		/// </summary>
		readonly Queue<int> skillsQueue = new Queue<int>();
		readonly List<Buff> activeBuffs = new List<Buff>();

		// PUBLIC:

		public int CharLevel
		{
			get { return charLevel; }
			set { SetCharLevel(value); }
		}
		public ActorBehaviour Behaviour
		{
			get { return behaviour; }
		}
		public BaseMover Mover
		{
			get { return mover; }
		}
		public Rigidbody Body
		{
			get { return body; }
		}
		public PerksSystem PerksSystem
		{
			get { return perksSystem; }
		}
		public ActorHealth Health
		{
			get { return health; }
		}
		public ActorType Type
		{
			get { return type; }
		}
		public bool IsAlive
		{
			get { return health != null && health.IsAlive(); }
		}
		public bool Idle
		{
			get { return idle; }
		}
		public float HPPercent
		{
			// Returns -1 when no health object exists yet, before Awake.
			get { return health != null ? health.HPPercent() : -1f; }
		}
		public bool IsAutoSkillAvailable
		{
			// Checks skills[0] even while an auto-skill override is set.
			get { return skills.Count > 0 && skills[0].IsChargeAvailable; }
		}
		public bool HasEnqueuedSkill
		{
			get { return skillsQueue.Count > 0; }
		}
		public ChestSpawnPreset LootPreset
		{
			get { return lootPreset; }
		}
		public bool ForcedKill
		{
			// Set to true only by ForceKill; Hit clears it before OnDie so a normal death reports
			// false to ActorDied.
			get; set;
		}
		public bool RebindingAnimator
		{
			// While true, Hit deals no HP damage and the appear-start event leaves behaviour
			// enabled.
			get; set;
		}
		public bool Stunned
		{
			get { return stunned; }
		}

		public List<IngameSkill> Skills
		{
			get { return skills; }
		}
		public Transform BuffVfxNode
		{
			get { return buffVfxNode; }
		}
		public Transform BoostVfxNode
		{
			get { return boostVfxNode; }
		}
		public InfoClip[] DieSoundSet
		{
			get { return dieSoundSet; }
		}
		public InfoClip AttackSound
		{
			get { return attackSound; }
		}
		public Coroutine SkillExecutionCR
		{
			get; set;
		}
		public Coroutine VolleyCR
		{
			get; set;
		}
		public float SkillSlowdown
		{
			get { return skillSlowdown; }
			set
			{
				skillSlowdown = value;
				if (animator != null)
				{
					// Example: skillSlowdown 1 gives speed 1, and 4 gives 0.25.
					animator.speed = 1f / skillSlowdown;
				}
			}
		}
		public bool IsPlayerTeam
		{
			get { return (type == ActorType.Player || type == ActorType.Support); }
		}

		/// <summary>
		/// Player and Support are allied with anything but Boss and Critter, and the reverse holds
		/// for Critter and Boss. For example, (Boss, Critter) gives true and (Player, Critter)
		/// gives false. Any other type1 falls through the switch and gives false.
		/// </summary>
		public static bool IsSameTeam(ActorType type1, ActorType type2)
		{
			bool result = false;
			switch (type1)
			{
			case ActorType.Player:
			case ActorType.Support:
				result = (type2 != ActorType.Boss && type2 != ActorType.Critter);
				break;

			case ActorType.Critter:
			case ActorType.Boss:
				result = (type2 != ActorType.Player && type2 != ActorType.Support);
				break;
			}

			return result;
		}

		// MonoBehaviour overrides:

		void Awake()
		{
			// Components are cached once; body and navMeshAgent may be null and are checked at
			// each use.
			behaviour = GetComponent<ActorBehaviour>();
			mover = GetComponent<BaseMover>();
			animator = GetComponent<Animator>();
			perksSystem = GetComponent<PerksSystem>();
			body = GetComponent<Rigidbody>();
			navMeshAgent = GetComponent<NavMeshAgent>();
			colliders = GetComponentsInChildren<Collider>();

			health = new ActorHealth(this);

			// Runs after the animator lookup so the setter can reset animator.speed to 1.
			SkillSlowdown = 1.0f;

			boardIdxHash = Animator.StringToHash("BoardIdx");
			broadsideHash = Animator.StringToHash("Broadside");
			meleeIdxHash = Animator.StringToHash("MeleeIdx");
			meleeHash = Animator.StringToHash("Melee");
			deadHash = Animator.StringToHash("Dead");
			sinkHash = Animator.StringToHash("Sink");
			appearHash = Animator.StringToHash("Appear");
		}

		void Start()
		{
			if (hpProgress != null)
			{
				hpProgress.SetProgress(HPPercent);
			}
		}

		/// <summary>
		/// Every actor subscribes to every event, so each handler compares the event's actor with
		/// this. If EventBus.Instance is null here, nothing is subscribed.
		/// </summary>
		void OnEnable()
		{
			EventBus eventBus = EventBus.Instance;
			if (eventBus == null)
			{
				return;
			}
			eventBus.OnAnimEvtStartJump += OnAnimEvtStartJump;
			eventBus.OnAnimEvtMeleeDamage += OnAnimEvtMeleeDamage;
			eventBus.OnAnimEvtShootCannons += OnAnimEvtShootCannons;
			eventBus.OnAnimEvtActorDieEnd += OnAnimEvtActorDieEnd;
			eventBus.OnAnimEvtActorAppearStart += OnAnimEvtActorAppearStart;
			eventBus.OnAnimEvtActorAppearEnd += OnAnimEvtActorAppearEnd;
			eventBus.OnStartBossIntro += OnStartBossIntro;
			eventBus.OnBossIntroUIDone += OnBossIntroUIDone;
		}
		void OnDisable()
		{
			EventBus eventBus = EventBus.Instance;
			if (eventBus == null)
			{
				return;
			}
			eventBus.OnAnimEvtStartJump -= OnAnimEvtStartJump;
			eventBus.OnAnimEvtMeleeDamage -= OnAnimEvtMeleeDamage;
			eventBus.OnAnimEvtShootCannons -= OnAnimEvtShootCannons;
			eventBus.OnAnimEvtActorDieEnd -= OnAnimEvtActorDieEnd;
			eventBus.OnAnimEvtActorAppearStart -= OnAnimEvtActorAppearStart;
			eventBus.OnAnimEvtActorAppearEnd -= OnAnimEvtActorAppearEnd;
			eventBus.OnStartBossIntro -= OnStartBossIntro;
			eventBus.OnBossIntroUIDone -= OnBossIntroUIDone;
		}

		void Update()
		{
			UpdateHPProgress();

			// Update buffs and remove useless ones.
			for (int i = 0; i < activeBuffs.Count; i++)
			{
				Buff buff = activeBuffs[i];
				buff.Update();
				if (buff.IsDone)
				{
					// Removing shifts later buffs down one slot, so i-- revisits the same index
					// and no buff is skipped.
					activeBuffs.Remove(buff);
					i--;
				}
			}

			for (int i = 0; i < skills.Count; i++)
			{
				skills[i].Update();
			}
			if (autoSkillOverride != null)
			{
				autoSkillOverride.Update();
			}

			// Stun expiry is polled here, so it ends on the first frame after stunEndTime.
			if (stunned && Time.time > stunEndTime)
			{
				StunEnd();
			}
		}

		// PRIVATE METHODS:

		void UpdateHPProgress(bool tween = true)
		{
			if (hpProgress == null)
			{
				return;
			}

			hpProgress.SetProgress(HPPercent, tween);
			// The bar stays hidden while dead and during a boss intro.
			hpProgress.gameObject.SetActive(IsAlive && !bossIntroActive);
		}

		// Set char level and update health.
		void SetCharLevel(int value)
		{
			// Setting the level also calls health.RefillHP whenever health exists, which is after
			// Awake.
			charLevel = value;
			if (health != null)
			{
				health.RefillHP();
			}
		}
		public void InitSkills(List<IngameSkill> ingameSkills)
		{
			skills = ingameSkills;
			// Element 0 becomes the auto skill; a null or empty list leaves the previous autoSkill
			// in place.
			if (ingameSkills != null && ingameSkills.Count > 0)
			{
				autoSkill = ingameSkills[0];
			}
		}
		bool CheckWalls(Vector3 enemyPos)
		{
			Vector3 hitPos;
			return CheckWalls(enemyPos, out hitPos);
		}
		/// <summary>
		/// Casts a ray from the actor to enemyPos on the opposing side's wall layer and returns
		/// true when blocked. hitPos holds the hit point, or enemyPos when nothing is hit.
		/// </summary>
		bool CheckWalls(Vector3 enemyPos, out Vector3 hitPos)
		{
			hitPos = enemyPos;
			string wallName = IsPlayerTeam ? "EnemyWall" : "PlayerWall";
			int mask = 1 << LayerMask.NameToLayer(wallName);

			Vector3 dir = enemyPos - transform.position;
			RaycastHit rayHit;
			bool hasHit = Physics.Raycast(transform.position, dir, out rayHit, dir.magnitude, mask);
			if (hasHit)
			{
				hitPos = rayHit.point;
			}
			Debug.DrawLine(transform.position, transform.position + dir, hasHit ? Color.red : Color.green, 1.0f);
			return hasHit;
		}

		public void CancelAttacks()
		{
			if (attackStanceSeq != null)
			{
				attackStanceSeq.Kill();
			}
			if (SkillExecutionCR != null)
			{
				StopCoroutine(SkillExecutionCR);
			}
			if (VolleyCR != null)
			{
				StopCoroutine(VolleyCR);
			}
		}

		public void PrepareAttackStance(Vector3 enemyPos)
		{
			if (!IsAlive)
			{
				return;
			}

			// A Player or Support actor that is busy with a skill other than skills[0] keeps that
			// skill. Enemies, and player-side actors on the auto skill, go on to pick a new skill
			// even when not idle.
			bool playerSideOffAutoSkill = (type == ActorType.Player || type == ActorType.Support) && currentSkill != skills[0];

			if (!idle && playerSideOffAutoSkill)
			{
				return;
			}

			//pick next skill
			currentSkill = ExtractNextSkill();
			// ExtractNextSkill has already dequeued any manual skill, so it is consumed even if
			// the stance below is skipped.
			if (currentSkill == null)
			{
				return;//nothing to do
			}

			//figure out what to do based on skill settings
			Vector3 lookAt = Vector3.zero;
			Vector3 dest = transform.position;
			bool prepareStance = false;

			// Side keeps the position and turns broadside. Front faces the enemy and moves to a
			// point behind it toward this actor, at the melee node's distance. For example, with
			// the enemy at the origin, the actor at (10,0,0) and a node magnitude of 3, dest is
			// (3,0,0). A Land hit at 2 shortens it to (2,0,0).
			switch (currentSkill.Config.facingType)
			{
			case FacingType.Side:
				lookAt = HSUtil.GetSideLookAt(transform, enemyPos);
				dest = transform.position;
				prepareStance = true;
				break;
			case FacingType.Front:
				//look at target
				lookAt = enemyPos;
				//move forward if appropriate node is available
				GameObject melee = currentSkill.MeleeFront;
				if (melee != null)
				{
					float dist = melee.transform.localPosition.magnitude;

					//check walls
					Vector3 dir = (transform.position - enemyPos).normalized;
					dir.y = 0;
					int layerMask = 1 << LayerMask.NameToLayer("Land");
					RaycastHit hit;
					if (Physics.Raycast(enemyPos, dir, out hit, dist, layerMask))
					{
						dest = enemyPos + (dir * hit.distance);
					}
					else
						dest = enemyPos + (dir * dist);
				}
				prepareStance = true;
				break;
			}

			//check walls
			if (prepareStance && !CheckWalls(enemyPos))
			{
				//stop the collider mover
				if (mover != null)
				{
					// The mover is off while the tween moves the transform; AttackStanceDone turns
					// it back on.
					mover.enabled = false;
				}

				//cancel UI and stance timeout
				if (attackStanceSeq != null)
				{
					attackStanceSeq.Kill();
				}

				//prepare attack stance
				attackStanceSeq = DOTween.Sequence();

				//move/look at fast speed
				float stanceMoveSpeed = 90f;
				//settle on last mm speed
				float stanceSettleSpeed = 10f;

				if (perksSystem != null)
				{
					stanceMoveSpeed = perksSystem.ModifySpeed(stanceMoveSpeed);
					stanceSettleSpeed = perksSystem.ModifySpeed(stanceSettleSpeed);
				}

				// Stops any other tween on this transform, such as an earlier look-at, before the
				// new ones join.
				DOTween.Kill(transform);

				attackStanceSeq.Join(HSUtil.DoLookAt(transform, lookAt, stanceMoveSpeed));

				attackStanceSeq.Join(HSUtil.DoMove(transform, dest, stanceSettleSpeed));

				attackStanceSeq.OnComplete(AttackStanceDone);
			}
		}

		void AttackStanceDone()
		{
			// While stunned, StunEnd turns the mover back on instead.
			if (mover != null && !stunned)
			{
				mover.enabled = true;
			}
		}

		public IngameSkill GetSkill(int skillIdx)
		{
			if (skills == null)
			{
				return null;
			}
			if (skillIdx < 0 || skillIdx >= skills.Count)
			{
				return null;
			}

			return skills[skillIdx];
		}
		public bool IsSkillActive(int skillIdx)
		{
			if (skillIdx < 0 || skillIdx >= skills.Count)
			{
				return false;
			}
			return skills[skillIdx].IsChargeAvailable;
		}

		/// <summary>
		/// Out-of-range indices and stunned actors are ignored. Otherwise the skill runs at once or
		/// waits in the queue for the next stance.
		/// </summary>
		public void PerformSkill(int skillIdx, bool immediate = false)
		{
			if (skillIdx < 0 || skillIdx >= skills.Count)
			{
				return;
			}

			if (Stunned)
			{
				return;
			}

			if (immediate)
			{
				PerformSkillImmediate(skills[skillIdx]);
			}
			else
				skillsQueue.Enqueue(skillIdx);
		}
		public void PerformSkillImmediate(IngameSkill skill)
		{
			// Skips the queue and, because immediate is true, the idle check in PerformAttack.
			// enemyCheck is false, so a null or dead target is allowed.
			currentSkill = skill;

			//check if we have a target
			if (Behaviour.CurrentEnemy == null)
			{
				Behaviour.ChooseNewTarget();
			}

			// PerformAttack executes nothing while dead or without a charge, and then no use is sent.
			bool used = IsAlive && currentSkill != null && currentSkill.IsChargeAvailable;
			PerformAttack(Behaviour.CurrentEnemy, false, true);

			//send skill used event
			if (used)
				EventBus.Instance.PlayerSkillUsed(currentSkill);
		}
		public void ResetAllSkillCooldown()
		{
			for (int i = 0; i < skills.Count; i++)
			{
				IngameSkill skill = GetSkill(i);
				if (skill != null)
				{
					skill.ResetCooldown();
				}
			}
		}
		public void SetAutoSkillOverride(IngameSkill overrideSkill)
		{
			// Until cleared with null, this skill replaces autoSkill whenever the queue is empty.
			autoSkillOverride = overrideSkill;
		}
		IngameSkill ExtractAutoSkill()
		{
			IngameSkill skill = autoSkill;
			if (autoSkillOverride != null)
			{
				skill = autoSkillOverride;
			}

			return skill;
		}
		IngameSkill ExtractNextSkill()
		{
			if (skillsQueue == null || skillsQueue.Count == 0)
			{
				//auto skill
				return ExtractAutoSkill();
			}
			//manual skill
			int nextSkillIdx = skillsQueue.Dequeue();

			// An invalid queued index is dropped and the auto skill is used instead.
			if (nextSkillIdx < 0 || nextSkillIdx >= skills.Count)
			{
				return ExtractAutoSkill();
			}

			return skills[nextSkillIdx];
		}

		public void AnimStateIdle()
		{
			idle = true;
			currentSkill = null;
		}
		/// <summary>
		/// The guards run in order: alive, a current skill, a charge, an optional live-enemy check,
		/// then idle unless immediate. Execute returning true leaves the actor busy until
		/// AnimStateIdle.
		/// </summary>
		public void PerformAttack(Actor enemy, bool enemyCheck, bool immediate)
		{
			if (!IsAlive)
			{
				return;//character dead!
			}
			if (currentSkill == null)
			{
				return;//no skill to execute
			}
			if (!currentSkill.IsChargeAvailable)
			{
				return;//no charge available
			}
			if (enemyCheck && (enemy == null || !enemy.IsAlive))
			{
				return;//check enemy
			}
			if (!immediate && !idle)
			{
				return;//busy animating
			}
			targetEnemy = enemy;
			idle = !currentSkill.Execute(targetEnemy);
		}


		// ANIMATION EVENTS:

		public void OnAnimEvtShootCannons(Actor sourceActor)
		{
			if (sourceActor != this)
			{
				return;//wrong source
			}
			if (!IsAlive)
			{
				return;//character dead!
			}
			if (currentSkill == null)
			{
				return;//no skill to execute
			}

			// The cannon coroutine runs on this actor; its handle is not stored in VolleyCR here.
			StartCoroutine(currentSkill.ShootCannons(this, targetEnemy, 0f, true));
		}
		void OnAnimEvtMeleeDamage(Actor sourceActor)
		{
			if (sourceActor != this)
			{
				return;//wrong source
			}
			if (currentSkill == null)
			{
				return;//no skill to execute
			}
			if (!IsAlive)
			{
				return;//character dead!
			}
			// A wall between the two actors cancels everything below, including splash, particles
			// and the execution event.
			if (targetEnemy != null && CheckWalls(targetEnemy.transform.position))
			{
				return;//don't damage target because an obstacle blocks the hit
			}

			currentSkill.MeleeDamageDealt(targetEnemy);
			if (targetEnemy != null)
			{
				DealDamage(currentSkill, targetEnemy);
			}
			// Splash or push-back is centred on this actor, not on the target, and also runs when
			// targetEnemy is null.
			if (currentSkill.Config.pushBackRadius > 0 || currentSkill.Config.splashRadius > 0)
			{
				EventBus.Instance.SplashExplosion(sourceActor, sourceActor.transform.position, currentSkill, null, null);
			}

			if (currentSkill.Config.meleeParticles != null)
			{
				GameObject melee = Util.Find(gameObject, currentSkill.Config.meleeFront);
				if (melee != null)
				{
					ParticleSystem particle = Instantiate(currentSkill.Config.meleeParticles);
					particle.transform.position = melee.transform.position;

					// The particle object is destroyed once its main duration has passed.
					Destroy(particle.gameObject, particle.main.duration);
				}
			}

			EventBus.Instance.SkillExecutionMoment(this, targetEnemy, currentSkill);
		}

		/// <summary>
		/// Damage is the skill's damage, or the base player damage when forced, times
		/// damagePortion; for example, 100 × 0.5 gives 50. Only a Player target has a dodge chance,
		/// taken from GlobalConfig and then adjusted by the target's perks. Returns false on a
		/// miss. target must not be null.
		/// </summary>
		public bool DealDamage(IngameSkill skill, Actor target, float damagePortion = 1f, Volley volley = null, bool forceBaseDamage = false)
		{
			if (skill == null)
			{
				return false;
			}

			bool hitLanded = true;
			
			float damage = forceBaseDamage ? IngameSkill.CalcPlayerSkillDamage() * damagePortion : skill.GetDamage() * damagePortion;
			float missChance = 0f;
			if (target.type == ActorType.Player)
			{
				GlobalConfig globalConfig = GlobalConfig.GetInstance();
				missChance = globalConfig.dodgeChance;
			}
			//damage tweak based on team
			if (IsPlayerTeam)
			{
				//apply perks with this perk system, or player perks system
				if (perksSystem != null)
				{
					damage = perksSystem.ModifyDamageOut(damage, skill.IsAuto, target);
				}
				else
				{
					// A player-side actor without its own perks uses the player's perks, with
					// isAuto always false.
					PerksSystem plPerks = HSUtil.GetPlayerPerksSystem();
					damage = plPerks.ModifyDamageOut(damage, false, target);
				}
			}
			//miss tweak
			if (target.perksSystem != null)
			{
				missChance = target.perksSystem.ModifyDodgeChance(missChance);
			}
			//miss or not miss
			if (Random.value < missChance)
			{
				EventBus.Instance.Miss(this, target, skill);
				hitLanded = false;
			}
			else
			{
				target.Hit(this, damage, skill, volley);
			}
			return hitLanded;
		}
		/// <summary>
		/// The target's ModifyDamageIn runs first, then the source's perks adjust the crit chance
		/// and percent. A crit adds dmg × criticalPerc; for example, 50 with 0.5 gives 75. With no
		/// GlobalConfig nothing happens. source must not be null.
		/// </summary>
		public void Hit(Actor source, float damage, IngameSkill skill, Volley volley = null)
		{
			if (!IsAlive)
			{
				return;
			}

			float dmg = damage;

			//critical damage applies perks of source
			GlobalConfig globalConfig = GlobalConfig.GetInstance();
			if (globalConfig == null)
			{
				return;
			}

			float criticalPerc = globalConfig.criticalPercent;
			float criticalChance = globalConfig.criticalChance;
			if (perksSystem != null)
			{
				dmg = perksSystem.ModifyDamageIn(dmg);
			}

			//critical applies source perks in a different pass
			if (source.perksSystem != null)
			{
				criticalPerc = source.perksSystem.ModifyCriticalPercent(criticalPerc);
				criticalChance = source.perksSystem.ModifyCriticalChance(criticalChance);
			}

			//volley can force crits
			if (volley != null && volley.forceCrit)
			{
				criticalChance = 1.0f;
			}
			
		  bool criticalRolled = false;

			//crits suck
			if (Random.value < criticalChance)
			{
				dmg = dmg + (dmg * criticalPerc);
				criticalRolled = true;

				EventBus.Instance.CriticalRolled(source, this, skill, dmg);
			}
			
			// In godMode or while rebinding, the damage event and particles still fire, but HP
			// stays unchanged.
			if (!godMode && !RebindingAnimator)
			{
				health.Hit(dmg);
			}

			if (skill != null && skill.Config.hitParticles != null)
			{
				ParticleSystem particle = Instantiate(skill.Config.hitParticles);
				particle.transform.position = transform.position;

				Destroy(particle.gameObject, particle.main.duration);
			}

			EventBus.Instance.DamageDealt(source, this, skill, dmg, criticalRolled, volley);

			// Later hits return at the top once dead, so OnDie runs once per life through this
			// path.
			if (!IsAlive)
			{
				ForcedKill = false;
				OnDie(source, skill);
			}
		}
		public void ForceKill()
		{
			// Sets HP to zero directly, with no damage event, and reports the death as forced with
			// no killer or skill.
			if (health != null)
			{
				health.hp = 0.0f;
			}
			ForcedKill = true;
			OnDie(null, null);
		}
		public void EditorKill()
		{
			if (health != null)
			{
				// Like ForceKill, but ForcedKill keeps its current value.
				health.hp = 0.0f;
			}
			OnDie(null, null);
		}
		public void PlayShotFeedback(Cannon.Side side)
		{
			if (animator == null)
			{
				return;
			}
			if (!IsAlive)
			{
				return;//character dead!
			}

			// The board index is written before the trigger so the transition reads the right
			// side.
			animator.SetInteger(boardIdxHash, ((int)side));
			animator.SetTrigger(broadsideHash);
		}
		public void PlayMelee(int index)
		{
			if (animator == null)
			{
				return;
			}
			if (!IsAlive)
			{
				return;//character dead!
			}

			animator.SetInteger(meleeIdxHash, index);
			animator.SetTrigger(meleeHash);
		}

		/// <summary>
		/// Jump-in toward the target, or forward when there is none, is limited by two Land checks.
		/// One is a capsule cast whose axis lies along the jump direction. The other is a centre
		/// ray shortened by half the height. For example, a jump of 5, a height of 2 and a ray hit
		/// at 3 give 2 when the capsule hits nothing.
		/// </summary>
		public void OnAnimEvtStartJump(Actor actor)
		{
			if (actor != this)
			{
				return;//events refer to other actors!
			}
			if (currentSkill == null)
			{
				return;//no skill
			}
			if (!currentSkill.Config.doJumpIn)
			{
				return;//jump off
			}
			if (body == null)
			{
				return;//no rigidbody
			}

			//jump
			float jumpInDistance = currentSkill.Config.jumpInDistance;
			Vector3 dir = transform.forward;

			//jump direction from target
			if (targetEnemy != null)
			{
				dir = targetEnemy.transform.position - transform.position;
			}
			dir.y = 0;

			//limit jump distance if target is solid
			if (mainCollider != null)
			{
				int layerMask = 1 << LayerMask.NameToLayer("Land");

				//main capsule cast
				float radius = mainCollider.radius * mainCollider.transform.lossyScale.x;
				// Height is scaled by the x scale, as the radius is.
				float height = mainCollider.height * mainCollider.transform.lossyScale.x;
				Vector3 p1 = transform.position + dir.normalized * height * 0.5f;
				Vector3 p2 = transform.position - dir.normalized * height * 0.5f;
				Debug.DrawLine(p1, p2, Color.green, 5f);
				Debug.DrawLine(p1, p1 + Vector3.up * radius, Color.green, 5f);
				Debug.DrawLine(p2, p2 + Vector3.up * radius, Color.green, 5f);
				RaycastHit hit;

				float capsuleCastDistance = float.MaxValue;
				if (Physics.CapsuleCast(p1, p2, radius, dir, out hit, jumpInDistance, layerMask))
				{
					capsuleCastDistance = hit.distance;
					Debug.DrawLine(transform.position, transform.position + dir.normalized * jumpInDistance, Color.red, 5f);
					Debug.DrawLine(hit.point, hit.point + Vector3.up * 10f, Color.red, 5f);
				}

				//central ray cast
				float raycastDistance = float.MaxValue;
				if (Physics.Raycast(transform.position, dir, out hit, jumpInDistance, layerMask))
				{
					// Subtracting half the height keeps the capsule short of a wall hit by the
					// centre ray; a wall nearer than that leaves no jump, never a backward one.
					raycastDistance = Mathf.Max(0f, hit.distance - (height * 0.5f));
				}

				//limit jump distance if obstacle is less than capsule height (don't go underneath walls)
				float colDist = Mathf.Min(capsuleCastDistance, raycastDistance);
				jumpInDistance = Mathf.Min(jumpInDistance, colDist);
			}

			//disable collider
			foreach (Collider col in colliders)
			{
				col.enabled = false;
			}
			//disable agent
			if (navMeshAgent != null)
			{
				navMeshAgent.enabled = false;
			}

			Sequence seq = DOTween.Sequence();
			seq.Join(body.DOMove(transform.position + dir.normalized * jumpInDistance, 0.75f));

			if (targetEnemy != null)
			{
				DOTween.Kill(transform);
				// Turns at speed 360 toward where the target stands when the jump starts.
				seq.Join(HSUtil.DoLookAt(transform, targetEnemy.transform.position, 360));
			}

			seq.OnComplete(()=>
			{
				//enable all colliders
				foreach (Collider col in colliders)
				{
					col.enabled = true;
				}
				//enable agent
				if (navMeshAgent != null)
				{
					navMeshAgent.enabled = true;
				}
			});
		}

		public void PlayDeathAnim()
		{
			animator.SetBool(deadHash, true);
			animator.SetTrigger(sinkHash);
			// Clears a pending Appear so it cannot fire after the death animation.
			animator.ResetTrigger(appearHash);
		}

		void OnDie(Actor killer, IngameSkill skill)
		{
			// For ForceKill and EditorKill, killer and skill are null.
			PlayDeathAnim();
			if (ripple != null)
			{
				ripple.SetActive(false);
			}

			EventBus.Instance.ActorDied(this, killer, skill, ForcedKill);
		}

		public void OnAnimEvtActorDieEnd(Actor actor)
		{
			if (actor != this)
			{
				return; //events refer to other actors!	
			}

			// Buffs are told about the death but stay in the list until ResetAll clears them.
			foreach (Buff buff in activeBuffs)
			{
				buff.OnActorDieAnimEnd();
			}

			// Deactivating runs OnDisable, which unsubscribes this actor from the EventBus.
			gameObject.SetActive(false);
		}
		public void OnAnimEvtActorAppearStart(Actor actor)
		{
			if (actor != this)
			{
				return;//events refer to other actors!	
			}
			if (actor.RebindingAnimator)
			{
				return;//animator is being rebound, don't disable behaviour
			}
			//disable behaviour while spawning
			if (behaviour != null)
			{
				// Behaviour stays off during the spawn animation and returns at appear end.
				behaviour.enabled = false;
			}
		}
		public void OnAnimEvtActorAppearEnd(Actor actor)
		{
			if (actor != this)
			{
				return;//events refer to other actors!	
			}
			// OnBossIntroUIDone turns behaviour back on in this case.
			if (bossIntroActive)
			{
				return;//boss intro is still active, keep behaviour disabled
			}

			//re-enable behaviour after spawning
			if (behaviour != null)
			{
				behaviour.enabled = true;
			}
		}

		public void RefillHP()
		{
			if (health != null)
			{
				health.RefillHP();
			}
		}

		/// <summary>
		/// Revives the actor for reuse. It clears Dead and fires Appear, refills HP, and shows the
		/// bar without a tween. It also resets behaviour and waypoints, drops stun and buffs
		/// without buff callbacks, and restores normal animation speed.
		/// </summary>
		public void ResetAll()
		{
			idle = true;
			ForcedKill = false;

			if (animator != null)
			{
				animator.SetBool(deadHash, false);
				animator.SetTrigger(appearHash);
			}

			RefillHP();
			UpdateHPProgress(false);

			targetEnemy = null;

			// Behaviour is dereferenced without a null check.
			Behaviour.Reset();

			if (mover != null)
			{
				mover.ResetCurrentWp();
				mover.enabled = true;
			}

			stunned = false;
			stunEndTime = 0f;

			activeBuffs.Clear();

			SkillSlowdown = 1f;
		}

		public void Stun(float time)
		{
			// Stuns do not add up: while stunned until t=10, a new stun ending at 8 is ignored,
			// and one ending at 12 moves the end to 12.
			float endTime = Time.time + time;

			//don't accumulate, just use the longest stun
			if (stunned)
			{
				//still in..
				if (endTime < stunEndTime)
				{
					return;
				}
			}

			//prepare for longer stun

			//stop mover
			if (mover != null)
			{
				mover.enabled = false;
			}

			stunned = true;
			stunEndTime = endTime;
		}
		void StunEnd()
		{
			stunned = false;
			//resume mover
			if (mover != null)
			{
				mover.enabled = true;
			}
		}

		public bool HasBuff(Buff.Type buffType)
		{
			return activeBuffs.Any(x => x.config.type.Equals(buffType));
		}
		//create and add buff with config
		//this is a generic call invoked from potentially any skill config
		public void AddBuff(BuffConfig buffConfig, Actor sourceActor, IngameSkill sourceSkill)
		{
			if (buffConfig == null)
			{
				return;
			}

			//override check?
			if (activeBuffs.Exists(x => x.config.type == buffConfig.type))
			{
				return;
			}
			//roll chance to activate
			if (Random.value > buffConfig.activateChance)
			{
				return; //no luck
			}

			Buff buff = buffConfig.GenerateBuff(sourceActor, this, sourceSkill);
			if (buff != null)
			{
				activeBuffs.Add(buff);

				buff.OnStart();
			}
		}

		//boss intro handling
		void OnStartBossIntro(BaseEnemy boss)
		{
			//switch off mover and behaviour
			if (mover != null)
			{
				// Every enabled actor freezes, and bossIntroActive also hides its HP bar.
				mover.enabled = false;
			}
			if (behaviour != null)
			{
				behaviour.enabled = false;
			}
			bossIntroActive = true;
		}
		void OnBossIntroUIDone()
		{
			//re-enable mover and behaviour
			if (mover != null)
			{
				mover.enabled = true;
			}
			if (behaviour != null)
			{
				behaviour.enabled = true;
			}

			//reset velocity
			if (body != null)
			{
				// Zeroing velocity stops motion from before the freeze from carrying on.
				body.velocity = Vector3.zero;
			}

			bossIntroActive = false;
		}
	}
}
