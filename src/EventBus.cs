/*
 * Acts as one shared hub through which game objects announce events to each other without holding
 * direct references. Each event is a private delegate field behind an event with explicit add and
 * remove accessors, raised by a public method of the same name that does nothing when no handler
 * is subscribed. Awake records the first bus in a static field, Start marks only that bus to
 * survive scene loads, and OnDestroy clears the field when that bus goes away. The bus keeps no
 * other state and does not queue, replay or filter events, so handlers run synchronously, in
 * subscription order, inside whatever call raised the event.
 */
using Torrobex.Game;
using UnityEngine;


/// <summary>
/// A MonoBehaviour, so it lives on a GameObject and receives Unity's lifecycle callbacks. All
/// handler storage is per instance: handlers belong to the EventBus object they were added to, not
/// to the type.
/// </summary>
public class EventBus : MonoBehaviour
{
	/// <summary>
	/// Shared by every EventBus object. It holds the first bus whose Awake ran while the field was
	/// empty. It is null before that and after the registered bus is destroyed.
	/// </summary>
	private static EventBus instance;

	/// <summary>
	/// Only the first bus to wake registers. A later bus leaves the field alone and is not
	/// destroyed here, so it stays a separate object with its own handler lists that Instance never
	/// returns. The comparison uses Unity's overloaded equality, so a registered bus that was
	/// destroyed but not yet cleared also counts as null and is replaced.
	/// </summary>
	public void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}
		
	/// <summary>
	/// Clearing only when this bus is the registered one means destroying a duplicate leaves the
	/// real bus in place. When the registered bus is destroyed, its handler lists go with it. A bus
	/// that registers afterwards starts with no subscribers, so earlier subscriptions are not
	/// carried over.
	/// </summary>
	public void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Runs after this object's Awake, so the check sees the settled registration. Only the
	/// registered bus is kept across scene loads, and an unregistered one unloads with its scene.
	/// DontDestroyOnLoad applies to the whole GameObject, so any other components on it persist as
	/// well.
	/// </summary>
	public void Start()
	{
		if (instance == this)
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}

	/// <summary>
	/// Returns null until some bus has run Awake, and again once the registered bus is destroyed.
	/// Unity does not fix the Awake order between different objects unless a script execution order
	/// is set. Code that reads Instance from its own Awake can therefore find null, and subscribing
	/// or raising through it then fails with a null reference.
	/// </summary>
	public static EventBus Instance
	{
		get { return instance; }
	}
	/// <summary>
	/// Holds the combined handlers for one event. It is null while nothing is subscribed and goes
	/// back to null when the last handler is removed. That is why each raise method tests it before
	/// invoking.
	/// </summary>
	private EventList.PlayerLevelUp onPlayerLevelUp;
	/// <summary>
	/// The explicit accessors let other classes subscribe and unsubscribe, but not invoke or
	/// replace the delegate; raising goes through the matching public method. Adding the same
	/// handler twice makes it run twice per raise. Each removal takes out one occurrence, the most
	/// recently added. Removing a handler that is not present does nothing.
	/// </summary>
	public event EventList.PlayerLevelUp OnPlayerLevelUp
	{
		add { this.onPlayerLevelUp += value; }
		remove { this.onPlayerLevelUp -= value; }
	}

	/// <summary>
	/// Handlers run synchronously in the order they were added, and all finish before this method
	/// returns. An exception in one handler skips the remaining ones and propagates to the caller.
	/// Delegates are immutable, so a handler that unsubscribes itself or another during the call
	/// does not change who is called this time. This event carries no data, not even a level
	/// number.
	/// </summary>
	public void PlayerLevelUp()
	{
		if (this.onPlayerLevelUp != null)
		{
			this.onPlayerLevelUp();
		}
	}
	/// <summary>
	/// Each event in this class repeats the level-up shape: a private field, an event with explicit
	/// accessors, and a raise method whose parameters mirror the EventList delegate type. Changing
	/// a delegate's signature means changing the raise method's parameters and the argument list it
	/// forwards, or the class will not compile.
	/// </summary>
	private EventList.PlayerXpGained onPlayerXpGained;
	public event EventList.PlayerXpGained OnPlayerXpGained
	{
		add { this.onPlayerXpGained += value; }
		remove { this.onPlayerXpGained -= value; }
	}

	/// <summary>
	/// Amount and position reach handlers unchanged. Zero or negative amounts are not filtered or
	/// clamped, and nothing is summed here. For example, a call with 25 and an enemy's position
	/// gives each handler exactly 25 and its own copy of that Vector3, since Vector3 is a struct.
	/// </summary>
	public void PlayerXpGained( int amount , Vector3 position )
	{
		if (this.onPlayerXpGained != null)
		{
			this.onPlayerXpGained( amount , position );
		}
	}
	private EventList.PendingRewardAdded onPendingRewardAdded;
	public event EventList.PendingRewardAdded OnPendingRewardAdded
	{
		add { this.onPendingRewardAdded += value; }
		remove { this.onPendingRewardAdded -= value; }
	}

	/// <summary>
	/// Reward is a reference type, as the null default on SpawnLoot requires. Every handler
	/// therefore receives the same object, and a change one handler makes to it is visible to the
	/// handlers after it and to the caller.
	/// </summary>
	public void PendingRewardAdded( Reward reward , Vector3 position )
	{
		if (this.onPendingRewardAdded != null)
		{
			this.onPendingRewardAdded( reward , position );
		}
	}
	private EventList.CurrencyGiven onCurrencyGiven;
	public event EventList.CurrencyGiven OnCurrencyGiven
	{
		add { this.onCurrencyGiven += value; }
		remove { this.onCurrencyGiven -= value; }
	}

	/// <summary>
	/// All three arguments are required. Nothing here checks price or storeItemInfo for null, so
	/// whatever the caller passes, null included, reaches every handler unchanged.
	/// </summary>
	public void CurrencyGiven( Price price , Vector3 position , StoreItemInfo storeItemInfo)
	{
		if (this.onCurrencyGiven != null)
		{
			this.onCurrencyGiven( price , position, storeItemInfo);
		}
	}
	private EventList.CurrencySpent onCurrencySpent;
	public event EventList.CurrencySpent OnCurrencySpent
	{
		add { this.onCurrencySpent += value; }
		remove { this.onCurrencySpent -= value; }
	}

	/// <summary>
	/// Carries only the price, with no position or store item, unlike CurrencyGiven. Nothing here
	/// checks a balance or compares the spend with earlier CurrencyGiven calls.
	/// </summary>
	public void CurrencySpent( Price price )
	{
		if (this.onCurrencySpent != null)
		{
			this.onCurrencySpent( price );
		}
	}
	/// <summary>
	/// The animation events carry the actor that fired them, but the bus does not filter by actor.
	/// Every handler sees every actor's event, so a handler interested in one actor has to compare
	/// sourceActor itself.
	/// </summary>
	private EventList.AnimEvtMeleeDamage onAnimEvtMeleeDamage;
	public event EventList.AnimEvtMeleeDamage OnAnimEvtMeleeDamage
	{
		add { this.onAnimEvtMeleeDamage += value; }
		remove { this.onAnimEvtMeleeDamage -= value; }
	}

	public void AnimEvtMeleeDamage( Actor sourceActor )
	{
		if (this.onAnimEvtMeleeDamage != null)
		{
			this.onAnimEvtMeleeDamage( sourceActor );
		}
	}
		/// <summary>
		/// Same actor rule as melee damage: one shared event for every actor that shoots cannons,
		/// with no per-actor subscription.
		/// </summary>
		private EventList.AnimEvtShootCannons onAnimEvtShootCannons;
		public event EventList.AnimEvtShootCannons OnAnimEvtShootCannons
		{
			add { this.onAnimEvtShootCannons += value; }
			remove { this.onAnimEvtShootCannons -= value; }
		}

		public void AnimEvtShootCannons( Actor sourceActor )
		{
			if (this.onAnimEvtShootCannons != null)
			{
				this.onAnimEvtShootCannons( sourceActor );
			}
		}
		/// <summary>
		/// Nothing here ties a jump start to any later event, so a handler tracking the jump has to
		/// detect its end on its own.
		/// </summary>
		private EventList.AnimEvtStartJump onAnimEvtStartJump;
		public event EventList.AnimEvtStartJump OnAnimEvtStartJump
		{
			add { this.onAnimEvtStartJump += value; }
			remove { this.onAnimEvtStartJump -= value; }
		}

		public void AnimEvtStartJump( Actor sourceActor )
		{
			if (this.onAnimEvtStartJump != null)
			{
				this.onAnimEvtStartJump( sourceActor );
			}
		}
	private EventList.ActorDied onActorDied;
	public event EventList.ActorDied OnActorDied
	{
		add { this.onActorDied += value; }
		remove { this.onActorDied -= value; }
	}

	/// <summary>
	/// The four arguments pass through in order. Nothing here derives forced or checks that killer or
	/// skill are present.
	/// </summary>
	public void ActorDied( Actor actor, Actor killer, IngameSkill skill, bool forced )
	{
		if (this.onActorDied != null)
		{
			
			this.onActorDied( actor , killer, skill, forced);
		}
	}
		private EventList.AnimEvtActorAppearStart onAnimEvtActorAppearStart;
		public event EventList.AnimEvtActorAppearStart OnAnimEvtActorAppearStart
		{
			add { this.onAnimEvtActorAppearStart += value; }
			remove { this.onAnimEvtActorAppearStart -= value; }
		}

		/// <summary>
		/// Appear start and appear end are two unlinked events. The bus neither checks that an end
		/// follows a start for the same actor nor ignores an end that had no start.
		/// </summary>
		public void AnimEvtActorAppearStart( Actor sourceActor )
		{
			if (this.onAnimEvtActorAppearStart != null)
			{
				this.onAnimEvtActorAppearStart( sourceActor );
			}
		}
		private EventList.AnimEvtActorAppearEnd onAnimEvtActorAppearEnd;
		public event EventList.AnimEvtActorAppearEnd OnAnimEvtActorAppearEnd
		{
			add { this.onAnimEvtActorAppearEnd += value; }
			remove { this.onAnimEvtActorAppearEnd -= value; }
		}

		public void AnimEvtActorAppearEnd( Actor sourceActor )
		{
			if (this.onAnimEvtActorAppearEnd != null)
			{
				this.onAnimEvtActorAppearEnd( sourceActor );
			}
		}
		private EventList.AnimEvtActorDieEnd onAnimEvtActorDieEnd;
		public event EventList.AnimEvtActorDieEnd OnAnimEvtActorDieEnd
		{
			add { this.onAnimEvtActorDieEnd += value; }
			remove { this.onAnimEvtActorDieEnd -= value; }
		}

		/// <summary>
		/// Independent of ActorDied. Raising either one does not raise the other, so a handler that
		/// needs both the death and the end of its animation subscribes to both.
		/// </summary>
		public void AnimEvtActorDieEnd( Actor sourceActor )
		{
			if (this.onAnimEvtActorDieEnd != null)
			{
				this.onAnimEvtActorDieEnd( sourceActor );
			}
		}
	private EventList.CriticalRolled onCriticalRolled;
	public event EventList.CriticalRolled OnCriticalRolled
	{
		add { this.onCriticalRolled += value; }
		remove { this.onCriticalRolled -= value; }
	}

	/// <summary>
	/// CriticalRolled and DamageDealt are separate calls. The critical flag on DamageDealt is
	/// whatever its caller passes and is not derived from whether CriticalRolled was raised.
	/// finalDamage is forwarded as a float, with no rounding.
	/// </summary>
	public void CriticalRolled( Actor from , Actor to , IngameSkill skill , float finalDamage )
	{
		if (this.onCriticalRolled != null)
		{
			this.onCriticalRolled( from , to , skill , finalDamage );
		}
	}
	private EventList.DamageDealt onDamageDealt;
	public event EventList.DamageDealt OnDamageDealt
	{
		add { this.onDamageDealt += value; }
		remove { this.onDamageDealt -= value; }
	}

	/// <summary>
	/// volley defaults to null, and the compiler fills the default in at each call site, so a
	/// caller that omits it sends null. finalDamage and critical are forwarded unchecked, and a
	/// damage of 0 is still raised.
	/// </summary>
	public void DamageDealt( Actor from , Actor to , IngameSkill skill , float finalDamage , bool critical , Volley volley = null)
	{
		if (this.onDamageDealt != null)
		{
			this.onDamageDealt( from , to , skill , finalDamage , critical , volley );
		}
	}
	private EventList.BuffPerkActivated onBuffPerkActivated;
	public event EventList.BuffPerkActivated OnBuffPerkActivated
	{
		add { this.onBuffPerkActivated += value; }
		remove { this.onBuffPerkActivated -= value; }
	}

	/// <summary>
	/// Order is source, target, skill, then perk. Nothing here compares from and to or checks any
	/// of the four for null.
	/// </summary>
	public void BuffPerkActivated( Actor from , Actor to , IngameSkill skill , Perk perk )
	{
		if (this.onBuffPerkActivated != null)
		{
			this.onBuffPerkActivated( from , to , skill , perk );
		}
	}
	private EventList.Miss onMiss;
	public event EventList.Miss OnMiss
	{
		add { this.onMiss += value; }
		remove { this.onMiss -= value; }
	}

	/// <summary>
	/// A miss carries no damage value and is separate from DamageDealt, so a handler counting hits
	/// and misses needs both subscriptions.
	/// </summary>
	public void Miss( Actor from , Actor to , IngameSkill skill )
	{
		if (this.onMiss != null)
		{
			this.onMiss( from , to , skill );
		}
	}
	private EventList.ActorNoTargets onActorNoTargets;
	public event EventList.ActorNoTargets OnActorNoTargets
	{
		add { this.onActorNoTargets += value; }
		remove { this.onActorNoTargets -= value; }
	}

	/// <summary>
	/// Forwards the actor without checking it; the bus does not remember which actors had no
	/// targets.
	/// </summary>
	public void ActorNoTargets( Actor actor )
	{
		if (this.onActorNoTargets != null)
		{
			this.onActorNoTargets( actor );
		}
	}
	private EventList.PlayerNewContact onPlayerNewContact;
	public event EventList.PlayerNewContact OnPlayerNewContact
	{
		add { this.onPlayerNewContact += value; }
		remove { this.onPlayerNewContact -= value; }
	}

	/// <summary>
	/// The bus keeps no set of contacts. It does not count PlayerNewContact calls or check that the
	/// count reached zero before PlayerNoContacts, so the two events carry only what their callers
	/// decide.
	/// </summary>
	public void PlayerNewContact( BaseEnemy enemy )
	{
		if (this.onPlayerNewContact != null)
		{
			this.onPlayerNewContact( enemy);
		}
	}
	private EventList.PlayerNoContacts onPlayerNoContacts;
	public event EventList.PlayerNoContacts OnPlayerNoContacts
	{
		add { this.onPlayerNoContacts += value; }
		remove { this.onPlayerNoContacts -= value; }
	}

	public void PlayerNoContacts()
	{
		if (this.onPlayerNoContacts != null)
		{
			this.onPlayerNoContacts();
		}
	}
	private EventList.PlayerSkillUsed onPlayerSkillUsed;
	public event EventList.PlayerSkillUsed OnPlayerSkillUsed
	{
		add { this.onPlayerSkillUsed += value; }
		remove { this.onPlayerSkillUsed -= value; }
	}

	/// <summary>
	/// The skill is forwarded as is. Unlike the combat events, no actor is passed, so handlers
	/// cannot tell from this call who the target was.
	/// </summary>
	public void PlayerSkillUsed( IngameSkill skill )
	{
		if (this.onPlayerSkillUsed != null)
		{
			this.onPlayerSkillUsed( skill );
		}
	}
	private EventList.PlayerMultikill onPlayerMultikill;
	public event EventList.PlayerMultikill OnPlayerMultikill
	{
		add { this.onPlayerMultikill += value; }
		remove { this.onPlayerMultikill -= value; }
	}

	/// <summary>
	/// killsCount is forwarded as given, with no minimum applied, so a count of 0 or 1 still
	/// reaches every handler.
	/// </summary>
	public void PlayerMultikill( int killsCount )
	{
		if (this.onPlayerMultikill != null)
		{
			this.onPlayerMultikill( killsCount );
		}
	}
	private EventList.SkillRuneEquipped onSkillRuneEquipped;
	public event EventList.SkillRuneEquipped OnSkillRuneEquipped
	{
		add { this.onSkillRuneEquipped += value; }
		remove { this.onSkillRuneEquipped -= value; }
	}

	/// <summary>
	/// slotNum, lineId and skillNum pass through without range or null checks. Their numbering is
	/// whatever the caller uses. The same lineId and skillNum pair appears on SkillUnlocked, which
	/// drops the slot.
	/// </summary>
	public void SkillRuneEquipped( int slotNum, string lineId, int skillNum)
	{
		if (this.onSkillRuneEquipped != null)
		{
			this.onSkillRuneEquipped( slotNum, lineId, skillNum );
		}
	}
		private EventList.SkillExecutionMoment onSkillExecutionMoment;
		public event EventList.SkillExecutionMoment OnSkillExecutionMoment
		{
			add { this.onSkillExecutionMoment += value; }
			remove { this.onSkillExecutionMoment -= value; }
		}

		/// <summary>
		/// The parameters are named source and target here rather than from and to, but the order
		/// matches the combat events: acting actor, then target, then skill.
		/// </summary>
		public void SkillExecutionMoment( Actor source , Actor target , IngameSkill skill )
		{
			if (this.onSkillExecutionMoment != null)
			{
				this.onSkillExecutionMoment( source , target , skill );
			}
		}
	/// <summary>
	/// The four chest animation events (appear ended, open start, open end, done) are separate
	/// fields with no state between them. The bus raises them in whatever order callers choose and
	/// does not remember which stage a chest has reached.
	/// </summary>
	private EventList.AnimEvtChestAppearEnded onAnimEvtChestAppearEnded;
	public event EventList.AnimEvtChestAppearEnded OnAnimEvtChestAppearEnded
	{
		add { this.onAnimEvtChestAppearEnded += value; }
		remove { this.onAnimEvtChestAppearEnded -= value; }
	}

	public void AnimEvtChestAppearEnded( IngameChestObject chestObj )
	{
		if (this.onAnimEvtChestAppearEnded != null)
		{
			this.onAnimEvtChestAppearEnded( chestObj );
		}
	}
	private EventList.AnimEvtChestOpenStart onAnimEvtChestOpenStart;
	public event EventList.AnimEvtChestOpenStart OnAnimEvtChestOpenStart
	{
		add { this.onAnimEvtChestOpenStart += value; }
		remove { this.onAnimEvtChestOpenStart -= value; }
	}

	public void AnimEvtChestOpenStart( IngameChestObject chestObj )
	{
		if (this.onAnimEvtChestOpenStart != null)
		{
			this.onAnimEvtChestOpenStart( chestObj );
		}
	}
	private EventList.AnimEvtChestOpenEnd onAnimEvtChestOpenEnd;
	public event EventList.AnimEvtChestOpenEnd OnAnimEvtChestOpenEnd
	{
		add { this.onAnimEvtChestOpenEnd += value; }
		remove { this.onAnimEvtChestOpenEnd -= value; }
	}

	public void AnimEvtChestOpenEnd( IngameChestObject chestObj )
	{
		if (this.onAnimEvtChestOpenEnd != null)
		{
			this.onAnimEvtChestOpenEnd( chestObj );
		}
	}
	private EventList.AnimEvtChestDone onAnimEvtChestDone;
	public event EventList.AnimEvtChestDone OnAnimEvtChestDone
	{
		add { this.onAnimEvtChestDone += value; }
		remove { this.onAnimEvtChestDone -= value; }
	}

	public void AnimEvtChestDone( IngameChestObject chestObj )
	{
		if (this.onAnimEvtChestDone != null)
		{
			this.onAnimEvtChestDone( chestObj );
		}
	}
	private EventList.ChestTap onChestTap;
	public event EventList.ChestTap OnChestTap
	{
		add { this.onChestTap += value; }
		remove { this.onChestTap -= value; }
	}

	/// <summary>
	/// Tap, pickup, open, add to stash and destroy each pass an IngameChestObject reference. A
	/// handler following one chest through these stages can match the calls by comparing
	/// references.
	/// </summary>
	public void ChestTap( IngameChestObject chestObj )
	{
		if (this.onChestTap != null)
		{
			this.onChestTap( chestObj );
		}
	}
	private EventList.ChestPickup onChestPickup;
	public event EventList.ChestPickup OnChestPickup
	{
		add { this.onChestPickup += value; }
		remove { this.onChestPickup -= value; }
	}

	public void ChestPickup( IngameChestObject chestObj )
	{
		if (this.onChestPickup != null)
		{
			this.onChestPickup( chestObj );
		}
	}
	private EventList.ChestDrop onChestDrop;
	public event EventList.ChestDrop OnChestDrop
	{
		add { this.onChestDrop += value; }
		remove { this.onChestDrop -= value; }
	}

	/// <summary>
	/// Unlike the other chest events, a drop carries a ChestTierInfo instead of a chest object, so
	/// handlers receive no scene object from it.
	/// </summary>
	public void ChestDrop( ChestTierInfo tierInfo )
	{
		if (this.onChestDrop != null)
		{
			this.onChestDrop( tierInfo );
		}
	}
	private EventList.ChestOpen onChestOpen;
	public event EventList.ChestOpen OnChestOpen
	{
		add { this.onChestOpen += value; }
		remove { this.onChestOpen -= value; }
	}

	public void ChestOpen( IngameChestObject chestObj )
	{
		if (this.onChestOpen != null)
		{
			this.onChestOpen( chestObj );
		}
	}
	private EventList.ChestAddToStash onChestAddToStash;
	public event EventList.ChestAddToStash OnChestAddToStash
	{
		add { this.onChestAddToStash += value; }
		remove { this.onChestAddToStash -= value; }
	}

	public void ChestAddToStash( IngameChestObject chestObj )
	{
		if (this.onChestAddToStash != null)
		{
			this.onChestAddToStash( chestObj );
		}
	}
	private EventList.ChestOpenRewardsEnd onChestOpenRewardsEnd;
	public event EventList.ChestOpenRewardsEnd OnChestOpenRewardsEnd
	{
		add { this.onChestOpenRewardsEnd += value; }
		remove { this.onChestOpenRewardsEnd -= value; }
	}

	/// <summary>
	/// The chest and the reward arrive together in that order, and neither is checked for null
	/// before being forwarded.
	/// </summary>
	public void ChestOpenRewardsEnd( IngameChestObject chestObj, Reward reward )
	{
		if (this.onChestOpenRewardsEnd != null)
		{
			this.onChestOpenRewardsEnd( chestObj, reward );
		}
	}
	private EventList.ChestDestroy onChestDestroy;
	public event EventList.ChestDestroy OnChestDestroy
	{
		add { this.onChestDestroy += value; }
		remove { this.onChestDestroy -= value; }
	}

	public void ChestDestroy( IngameChestObject chestObj )
	{
		if (this.onChestDestroy != null)
		{
			this.onChestDestroy( chestObj );
		}
	}
	private EventList.StashChestRemoved onStashChestRemoved;
	public event EventList.StashChestRemoved OnStashChestRemoved
	{
		add { this.onStashChestRemoved += value; }
		remove { this.onStashChestRemoved -= value; }
	}

	/// <summary>
	/// Takes both the stash slot and the PlayerChest that left it. StashChestDiscarded takes an
	/// IngameChestObject instead, so the two events use different chest types and the bus does not
	/// link them.
	/// </summary>
	public void StashChestRemoved( ChestStashSlot slot , PlayerChest chest )
	{
		if (this.onStashChestRemoved != null)
		{
			this.onStashChestRemoved( slot, chest );
		}
	}
		private EventList.StashChestDiscarded onStashChestDiscarded;
		public event EventList.StashChestDiscarded OnStashChestDiscarded
		{
			add { this.onStashChestDiscarded += value; }
			remove { this.onStashChestDiscarded -= value; }
		}

		public void StashChestDiscarded( IngameChestObject chestObj )
		{
			if (this.onStashChestDiscarded != null)
			{
				this.onStashChestDiscarded( chestObj );
			}
		}
	private EventList.StashChestForceFinish onStashChestForceFinish;
	public event EventList.StashChestForceFinish OnStashChestForceFinish
	{
		add { this.onStashChestForceFinish += value; }
		remove { this.onStashChestForceFinish -= value; }
	}

	/// <summary>
	/// Forwards only the PlayerChest; unlike StashChestOpen, no ChestFlow accompanies a forced
	/// finish.
	/// </summary>
	public void StashChestForceFinish( PlayerChest playerChest )
	{
		if (this.onStashChestForceFinish != null)
		{
			this.onStashChestForceFinish( playerChest );
		}
	}
	private EventList.StashChestStartOpen onStashChestStartOpen;
	public event EventList.StashChestStartOpen OnStashChestStartOpen
	{
		add { this.onStashChestStartOpen += value; }
		remove { this.onStashChestStartOpen -= value; }
	}

	public void StashChestStartOpen( PlayerChest playerChest )
	{
		if (this.onStashChestStartOpen != null)
		{
			this.onStashChestStartOpen( playerChest );
		}
	}
	private EventList.StashChestOpen onStashChestOpen;
	public event EventList.StashChestOpen OnStashChestOpen
	{
		add { this.onStashChestOpen += value; }
		remove { this.onStashChestOpen -= value; }
	}

	/// <summary>
	/// StashChestOpen and StashChestOpenDone take the same pair of arguments. The bus keeps no
	/// record of an open in progress, so it does not check that Done follows Open for the same
	/// chest or flow.
	/// </summary>
	public void StashChestOpen( PlayerChest playerChest, ChestFlow chestFlow )
	{
		if (this.onStashChestOpen != null)
		{
			this.onStashChestOpen( playerChest, chestFlow );
		}
	}
	private EventList.StashChestOpenDone onStashChestOpenDone;
	public event EventList.StashChestOpenDone OnStashChestOpenDone
	{
		add { this.onStashChestOpenDone += value; }
		remove { this.onStashChestOpenDone -= value; }
	}

	public void StashChestOpenDone( PlayerChest playerChest, ChestFlow chestFlow )
	{
		if (this.onStashChestOpenDone != null)
		{
			this.onStashChestOpenDone( playerChest, chestFlow );
		}
	}
	private EventList.StashSlotUnlocked onStashSlotUnlocked;
	public event EventList.StashSlotUnlocked OnStashSlotUnlocked
	{
		add { this.onStashSlotUnlocked += value; }
		remove { this.onStashSlotUnlocked -= value; }
	}

	/// <summary>
	/// The slot is forwarded alone; nothing here records which slots are unlocked, so unlocking the
	/// same slot twice raises the event twice.
	/// </summary>
	public void StashSlotUnlocked( ChestStashSlot slot )
	{
		if (this.onStashSlotUnlocked != null)
		{
			this.onStashSlotUnlocked( slot );
		}
	}
	private EventList.PlayerDataLoaded onPlayerDataLoaded;
	public event EventList.PlayerDataLoaded OnPlayerDataLoaded
	{
		add { this.onPlayerDataLoaded += value; }
		remove { this.onPlayerDataLoaded -= value; }
	}

	/// <summary>
	/// Loaded and Reloaded are separate events. A handler subscribed only to PlayerDataLoaded is
	/// not called on a reload, and the reverse also holds.
	/// </summary>
	public void PlayerDataLoaded()
	{
		if (this.onPlayerDataLoaded != null)
		{
			this.onPlayerDataLoaded();
		}
	}
	private EventList.PlayerDataReloaded onPlayerDataReloaded;
	public event EventList.PlayerDataReloaded OnPlayerDataReloaded
	{
		add { this.onPlayerDataReloaded += value; }
		remove { this.onPlayerDataReloaded -= value; }
	}

	public void PlayerDataReloaded()
	{
		if (this.onPlayerDataReloaded != null)
		{
			this.onPlayerDataReloaded();
		}
	}
		/// <summary>
		/// The registered bus survives scene loads, so handlers added by objects of an earlier
		/// scene stay in these lists after those objects are destroyed unless they were removed. A
		/// raise still calls them, and LevelAwake reaches them too.
		/// </summary>
		private EventList.LevelAwake onLevelAwake;
		public event EventList.LevelAwake OnLevelAwake
		{
			add { this.onLevelAwake += value; }
			remove { this.onLevelAwake -= value; }
		}

		public void LevelAwake()
		{
			if (this.onLevelAwake != null)
			{
				this.onLevelAwake();
			}
		}
	private EventList.GameplayStarted onGameplayStarted;
	public event EventList.GameplayStarted OnGameplayStarted
	{
		add { this.onGameplayStarted += value; }
		remove { this.onGameplayStarted -= value; }
	}

	public void GameplayStarted()
	{
		if (this.onGameplayStarted != null)
		{
			this.onGameplayStarted();
		}
	}
		private EventList.LevelGoalReached onLevelGoalReached;
		public event EventList.LevelGoalReached OnLevelGoalReached
		{
			add { this.onLevelGoalReached += value; }
			remove { this.onLevelGoalReached -= value; }
		}

		public void LevelGoalReached()
		{
			if (this.onLevelGoalReached != null)
			{
				this.onLevelGoalReached();
			}
		}
		private EventList.LevelCompleted onLevelCompleted;
		public event EventList.LevelCompleted OnLevelCompleted
		{
			add { this.onLevelCompleted += value; }
			remove { this.onLevelCompleted -= value; }
		}

		public void LevelCompleted()
		{
			if (this.onLevelCompleted != null)
			{
				this.onLevelCompleted();
			}
		}
		private EventList.BeforeNextLevelLoad onBeforeNextLevelLoad;
		public event EventList.BeforeNextLevelLoad OnBeforeNextLevelLoad
		{
			add { this.onBeforeNextLevelLoad += value; }
			remove { this.onBeforeNextLevelLoad -= value; }
		}

		/// <summary>
		/// Handlers finish before this method returns, so their work is done before the caller
		/// continues toward the next load. A handler that throws skips the rest, and the exception
		/// reaches the caller.
		/// </summary>
		public void BeforeNextLevelLoad()
		{
			if (this.onBeforeNextLevelLoad != null)
			{
				this.onBeforeNextLevelLoad();
			}
		}
		private EventList.FadeInDone onFadeInDone;
		public event EventList.FadeInDone OnFadeInDone
		{
			add { this.onFadeInDone += value; }
			remove { this.onFadeInDone -= value; }
		}

		public void FadeInDone()
		{
			if (this.onFadeInDone != null)
			{
				this.onFadeInDone();
			}
		}
	private EventList.PrestigeTriggered onPrestigeTriggered;
	public event EventList.PrestigeTriggered OnPrestigeTriggered
	{
		add { this.onPrestigeTriggered += value; }
		remove { this.onPrestigeTriggered -= value; }
	}

	/// <summary>
	/// The level number passes through unchanged. PrestigeStart carries no level, so this is the
	/// only prestige event in this class that gives handlers one.
	/// </summary>
	public void PrestigeTriggered( int level )
	{
		if (this.onPrestigeTriggered != null)
		{
			this.onPrestigeTriggered( level );
		}
	}
	private EventList.PrestigeStart onPrestigeStart;
	public event EventList.PrestigeStart OnPrestigeStart
	{
		add { this.onPrestigeStart += value; }
		remove { this.onPrestigeStart -= value; }
	}

	public void PrestigeStart()
	{
		if (this.onPrestigeStart != null)
		{
			this.onPrestigeStart();
		}
	}
	private EventList.BossSummoned onBossSummoned;
	public event EventList.BossSummoned OnBossSummoned
	{
		add { this.onBossSummoned += value; }
		remove { this.onBossSummoned -= value; }
	}

	public void BossSummoned()
	{
		if (this.onBossSummoned != null)
		{
			this.onBossSummoned();
		}
	}
	private EventList.UnpausedLogAvailable onUnpausedLogAvailable;
	public event EventList.UnpausedLogAvailable OnUnpausedLogAvailable
	{
		add { this.onUnpausedLogAvailable += value; }
		remove { this.onUnpausedLogAvailable -= value; }
	}

	public void UnpausedLogAvailable()
	{
		if (this.onUnpausedLogAvailable != null)
		{
			this.onUnpausedLogAvailable();
		}
	}
	private EventList.CaptainsLogUIClosed onCaptainsLogUIClosed;
	public event EventList.CaptainsLogUIClosed OnCaptainsLogUIClosed
	{
		add { this.onCaptainsLogUIClosed += value; }
		remove { this.onCaptainsLogUIClosed -= value; }
	}

	/// <summary>
	/// The report is forwarded without any null check; closing the log UI with no report still
	/// reaches handlers with null.
	/// </summary>
	public void CaptainsLogUIClosed( CaptainsLogReport report )
	{
		if (this.onCaptainsLogUIClosed != null)
		{
			this.onCaptainsLogUIClosed( report );
		}
	}
		private EventList.ServerTimeSynced onServerTimeSynced;
		public event EventList.ServerTimeSynced OnServerTimeSynced
		{
			add { this.onServerTimeSynced += value; }
			remove { this.onServerTimeSynced -= value; }
		}

		/// <summary>
		/// Synced and SyncFailed are separate, and the bus stores no result. A handler that
		/// subscribes after either was raised does not hear it, because no event here is replayed
		/// to late subscribers.
		/// </summary>
		public void ServerTimeSynced()
		{
			if (this.onServerTimeSynced != null)
			{
				this.onServerTimeSynced();
			}
		}
		private EventList.ServerTimeSyncFailed onServerTimeSyncFailed;
		public event EventList.ServerTimeSyncFailed OnServerTimeSyncFailed
		{
			add { this.onServerTimeSyncFailed += value; }
			remove { this.onServerTimeSyncFailed -= value; }
		}

		public void ServerTimeSyncFailed()
		{
			if (this.onServerTimeSyncFailed != null)
			{
				this.onServerTimeSyncFailed();
			}
		}
	private EventList.SpawnPointTriggered onSpawnPointTriggered;
	public event EventList.SpawnPointTriggered OnSpawnPointTriggered
	{
		add { this.onSpawnPointTriggered += value; }
		remove { this.onSpawnPointTriggered -= value; }
	}

	/// <summary>
	/// Triggered and UnTriggered take the same SpawnPoint. Nothing here tracks which points are
	/// triggered, so an untrigger with no earlier trigger still reaches handlers.
	/// </summary>
	public void SpawnPointTriggered( SpawnPoint point )
	{
		if (this.onSpawnPointTriggered != null)
		{
			this.onSpawnPointTriggered( point );
		}
	}
		private EventList.SpawnPointUnTriggered onSpawnPointUnTriggered;
		public event EventList.SpawnPointUnTriggered OnSpawnPointUnTriggered
		{
			add { this.onSpawnPointUnTriggered += value; }
			remove { this.onSpawnPointUnTriggered -= value; }
		}

		public void SpawnPointUnTriggered( SpawnPoint point )
		{
			if (this.onSpawnPointUnTriggered != null)
			{
				this.onSpawnPointUnTriggered( point );
			}
		}
	private EventList.SpawnEnemy onSpawnEnemy;
	public event EventList.SpawnEnemy OnSpawnEnemy
	{
		add { this.onSpawnEnemy += value; }
		remove { this.onSpawnEnemy -= value; }
	}

	public void SpawnEnemy( SpawnPoint point )
	{
		if (this.onSpawnEnemy != null)
		{
			this.onSpawnEnemy( point );
		}
	}
	private EventList.SpawnChest onSpawnChest;
	public event EventList.SpawnChest OnSpawnChest
	{
		add { this.onSpawnChest += value; }
		remove { this.onSpawnChest -= value; }
	}

	public void SpawnChest( SpawnPoint point )
	{
		if (this.onSpawnChest != null)
		{
			this.onSpawnChest( point );
		}
	}
	private EventList.SpawnChest2 onSpawnChest2;
	public event EventList.SpawnChest2 OnSpawnChest2
	{
		add { this.onSpawnChest2 += value; }
		remove { this.onSpawnChest2 -= value; }
	}

	/// <summary>
	/// Takes a position and a preset instead of a SpawnPoint. Its order is position then preset,
	/// the reverse of SpawnLoot; the types differ, so a swapped argument list does not compile.
	/// </summary>
	public void SpawnChest2( Vector3 position , ChestSpawnPreset preset)
	{
		if (this.onSpawnChest2 != null)
		{
			this.onSpawnChest2( position , preset);
		}
	}
	private EventList.SpawnCrew onSpawnCrew;
	public event EventList.SpawnCrew OnSpawnCrew
	{
		add { this.onSpawnCrew += value; }
		remove { this.onSpawnCrew -= value; }
	}

	/// <summary>
	/// SpawnCrew carries a CrewInfo and CrewSpawned a CrewRescueObject. The bus does not pair the
	/// two calls or raise one from the other.
	/// </summary>
	public void SpawnCrew( CrewInfo crewInfo)
	{
		if (this.onSpawnCrew != null)
		{
			this.onSpawnCrew( crewInfo );
		}
	}
	private EventList.CrewSpawned onCrewSpawned;
	public event EventList.CrewSpawned OnCrewSpawned
	{
		add { this.onCrewSpawned += value; }
		remove { this.onCrewSpawned -= value; }
	}

	public void CrewSpawned( CrewRescueObject crewRescueObject )
	{
		if (this.onCrewSpawned != null)
		{
			this.onCrewSpawned( crewRescueObject );
		}
	}
	private EventList.SpawnPassenger onSpawnPassenger;
	public event EventList.SpawnPassenger OnSpawnPassenger
	{
		add { this.onSpawnPassenger += value; }
		remove { this.onSpawnPassenger -= value; }
	}

	public void SpawnPassenger( SpawnPoint point )
	{
		if (this.onSpawnPassenger != null)
		{
			this.onSpawnPassenger( point );
		}
	}
	private EventList.SpawnMerman onSpawnMerman;
	public event EventList.SpawnMerman OnSpawnMerman
	{
		add { this.onSpawnMerman += value; }
		remove { this.onSpawnMerman -= value; }
	}

	public void SpawnMerman( SpawnPoint point )
	{
		if (this.onSpawnMerman != null)
		{
			this.onSpawnMerman( point );
		}
	}
	private EventList.SpawnLoot onSpawnLoot;
	public event EventList.SpawnLoot OnSpawnLoot
	{
		add { this.onSpawnLoot += value; }
		remove { this.onSpawnLoot -= value; }
	}

	/// <summary>
	/// riggedReward defaults to null at each call site, so a caller that leaves it out sends null.
	/// When a reward is given, the same Reward object reaches every handler.
	/// </summary>
	public void SpawnLoot( ChestSpawnPreset preset, Vector3 position , Reward riggedReward = null)
	{
		if (this.onSpawnLoot != null)
		{
			this.onSpawnLoot( preset, position, riggedReward );
		}
	}
	private EventList.SpawnBoss onSpawnBoss;
	public event EventList.SpawnBoss OnSpawnBoss
	{
		add { this.onSpawnBoss += value; }
		remove { this.onSpawnBoss -= value; }
	}

	public void SpawnBoss( SpawnPoint point )
	{
		if (this.onSpawnBoss != null)
		{
			this.onSpawnBoss( point );
		}
	}
	private EventList.SpawnScenery onSpawnScenery;
	public event EventList.SpawnScenery OnSpawnScenery
	{
		add { this.onSpawnScenery += value; }
		remove { this.onSpawnScenery -= value; }
	}

	public void SpawnScenery( SpawnPoint point )
	{
		if (this.onSpawnScenery != null)
		{
			this.onSpawnScenery( point );
		}
	}
	private EventList.LootSpawned onLootSpawned;
	public event EventList.LootSpawned OnLootSpawned
	{
		add { this.onLootSpawned += value; }
		remove { this.onLootSpawned -= value; }
	}

	public void LootSpawned( IngameChestObject chestObject )
	{
		if (this.onLootSpawned != null)
		{
			this.onLootSpawned( chestObject );
		}
	}
	private EventList.EnemySpawned onEnemySpawned;
	public event EventList.EnemySpawned OnEnemySpawned
	{
		add { this.onEnemySpawned += value; }
		remove { this.onEnemySpawned -= value; }
	}

	public void EnemySpawned( BaseEnemy enemy )
	{
		if (this.onEnemySpawned != null)
		{
			this.onEnemySpawned( enemy);
		}
	}
	private EventList.BossSpawned onBossSpawned;
	public event EventList.BossSpawned OnBossSpawned
	{
		add { this.onBossSpawned += value; }
		remove { this.onBossSpawned -= value; }
	}

	/// <summary>
	/// EnemySpawned and BossSpawned both take a BaseEnemy but are separate events. An EnemySpawned
	/// handler hears a boss only if some caller raises both.
	/// </summary>
	public void BossSpawned( BaseEnemy boss)
	{
		if (this.onBossSpawned != null)
		{
			this.onBossSpawned( boss);
		}
	}
	private EventList.SupportSpawned onSupportSpawned;
	public event EventList.SupportSpawned OnSupportSpawned
	{
		add { this.onSupportSpawned += value; }
		remove { this.onSupportSpawned -= value; }
	}

	public void SupportSpawned( BaseSupport support )
	{
		if (this.onSupportSpawned != null)
		{
			this.onSupportSpawned( support);
		}
	}
	private EventList.EnemyDestroyed onEnemyDestroyed;
	public event EventList.EnemyDestroyed OnEnemyDestroyed
	{
		add { this.onEnemyDestroyed += value; }
		remove { this.onEnemyDestroyed -= value; }
	}

	public void EnemyDestroyed( BaseEnemy enemy )
	{
		if (this.onEnemyDestroyed != null)
		{
			this.onEnemyDestroyed( enemy);
		}
	}
	private EventList.BossDestroyed onBossDestroyed;
	public event EventList.BossDestroyed OnBossDestroyed
	{
		add { this.onBossDestroyed += value; }
		remove { this.onBossDestroyed -= value; }
	}

	/// <summary>
	/// Same split as spawning: BossDestroyed does not raise EnemyDestroyed, so handlers that count
	/// every destroyed enemy need both subscriptions.
	/// </summary>
	public void BossDestroyed( BaseEnemy boss)
	{
		if (this.onBossDestroyed != null)
		{
			this.onBossDestroyed( boss);
		}
	}
	private EventList.SupportDestroyed onSupportDestroyed;
	public event EventList.SupportDestroyed OnSupportDestroyed
	{
		add { this.onSupportDestroyed += value; }
		remove { this.onSupportDestroyed -= value; }
	}

	public void SupportDestroyed( BaseSupport support )
	{
		if (this.onSupportDestroyed != null)
		{
			this.onSupportDestroyed( support);
		}
	}
	private EventList.SplashExplosion onSplashExplosion;
	public event EventList.SplashExplosion OnSplashExplosion
	{
		add { this.onSplashExplosion += value; }
		remove { this.onSplashExplosion -= value; }
	}

	/// <summary>
	/// directHitTarget and overrides default to null at the call site, so a splash that omits them
	/// sends null for both. Nothing here derives position from source; the caller's Vector3 is
	/// forwarded as a copy.
	/// </summary>
	public void SplashExplosion( Actor source, Vector3 position , IngameSkill skill , Actor directHitTarget = null, SplashOverrides overrides = null)
	{
		if (this.onSplashExplosion != null)
		{
			this.onSplashExplosion( source, position, skill, directHitTarget, overrides );
		}
	}
	private EventList.CrewDestroy onCrewDestroy;
	public event EventList.CrewDestroy OnCrewDestroy
	{
		add { this.onCrewDestroy += value; }
		remove { this.onCrewDestroy -= value; }
	}

	public void CrewDestroy( CrewRescueObject crewObject )
	{
		if (this.onCrewDestroy != null)
		{
			this.onCrewDestroy( crewObject );
		}
	}
	private EventList.MermanDestroy onMermanDestroy;
	public event EventList.MermanDestroy OnMermanDestroy
	{
		add { this.onMermanDestroy += value; }
		remove { this.onMermanDestroy -= value; }
	}

	public void MermanDestroy( MermanObject mermanObject )
	{
		if (this.onMermanDestroy != null)
		{
			this.onMermanDestroy( mermanObject );
		}
	}
	private EventList.CastawayRescued onCastawayRescued;
	public event EventList.CastawayRescued OnCastawayRescued
	{
		add { this.onCastawayRescued += value; }
		remove { this.onCastawayRescued -= value; }
	}

	/// <summary>
	/// CastawayRescued and CrewDestroy both pass a CrewRescueObject and are unrelated here. The bus
	/// does not stop both from being raised for the same object.
	/// </summary>
	public void CastawayRescued( CrewRescueObject crewObject )
	{
		if (this.onCastawayRescued != null)
		{
			this.onCastawayRescued( crewObject );
		}
	}
	private EventList.CrewUnlocked onCrewUnlocked;
	public event EventList.CrewUnlocked OnCrewUnlocked
	{
		add { this.onCrewUnlocked += value; }
		remove { this.onCrewUnlocked -= value; }
	}

	/// <summary>
	/// The unlock and deck events all take a PlayerCrew. Nothing here tracks which crew is on deck,
	/// so taken and removed calls are not checked against each other.
	/// </summary>
	public void CrewUnlocked( PlayerCrew playerCrew )
	{
		if (this.onCrewUnlocked != null)
		{
			this.onCrewUnlocked( playerCrew );
		}
	}
		private EventList.CrewTakenToDeck onCrewTakenToDeck;
		public event EventList.CrewTakenToDeck OnCrewTakenToDeck
		{
			add { this.onCrewTakenToDeck += value; }
			remove { this.onCrewTakenToDeck -= value; }
		}

		public void CrewTakenToDeck( PlayerCrew playerCrew )
		{
			if (this.onCrewTakenToDeck != null)
			{
				this.onCrewTakenToDeck( playerCrew );
			}
		}
		private EventList.CrewRemovedFromDeck onCrewRemovedFromDeck;
		public event EventList.CrewRemovedFromDeck OnCrewRemovedFromDeck
		{
			add { this.onCrewRemovedFromDeck += value; }
			remove { this.onCrewRemovedFromDeck -= value; }
		}

		public void CrewRemovedFromDeck( PlayerCrew playerCrew )
		{
			if (this.onCrewRemovedFromDeck != null)
			{
				this.onCrewRemovedFromDeck( playerCrew );
			}
		}
	private EventList.ContractAdded onContractAdded;
	public event EventList.ContractAdded OnContractAdded
	{
		add { this.onContractAdded += value; }
		remove { this.onContractAdded -= value; }
	}

	/// <summary>
	/// crewId is a plain string forwarded without null or empty checks.
	/// </summary>
	public void ContractAdded( string crewId )
	{
		if (this.onContractAdded != null)
		{
			this.onContractAdded( crewId );
		}
	}
	private EventList.PlayerDefeated onPlayerDefeated;
	public event EventList.PlayerDefeated OnPlayerDefeated
	{
		add { this.onPlayerDefeated += value; }
		remove { this.onPlayerDefeated -= value; }
	}

	public void PlayerDefeated()
	{
		if (this.onPlayerDefeated != null)
		{
			this.onPlayerDefeated();
		}
	}
	private EventList.PlayerRevived onPlayerRevived;
	public event EventList.PlayerRevived OnPlayerRevived
	{
		add { this.onPlayerRevived += value; }
		remove { this.onPlayerRevived -= value; }
	}

	public void PlayerRevived()
	{
		if (this.onPlayerRevived != null)
		{
			this.onPlayerRevived();
		}
	}
	private EventList.PlayerNotRevived onPlayerNotRevived;
	public event EventList.PlayerNotRevived OnPlayerNotRevived
	{
		add { this.onPlayerNotRevived += value; }
		remove { this.onPlayerNotRevived -= value; }
	}

	public void PlayerNotRevived()
	{
		if (this.onPlayerNotRevived != null)
		{
			this.onPlayerNotRevived();
		}
	}
	private EventList.RespawnPlayer onRespawnPlayer;
	public event EventList.RespawnPlayer OnRespawnPlayer
	{
		add { this.onRespawnPlayer += value; }
		remove { this.onRespawnPlayer -= value; }
	}

	/// <summary>
	/// RespawnPlayer and PlayerRespawned carry the same revive flag, forwarded unchanged. The bus
	/// does not raise PlayerRespawned after RespawnPlayer, so the second event happens only if some
	/// caller raises it.
	/// </summary>
	public void RespawnPlayer( bool revive )
	{
		if (this.onRespawnPlayer != null)
		{
			this.onRespawnPlayer( revive );
		}
	}
	private EventList.PlayerRespawned onPlayerRespawned;
	public event EventList.PlayerRespawned OnPlayerRespawned
	{
		add { this.onPlayerRespawned += value; }
		remove { this.onPlayerRespawned -= value; }
	}

	public void PlayerRespawned( bool revive )
	{
		if (this.onPlayerRespawned != null)
		{
			this.onPlayerRespawned( revive );
		}
	}
	private EventList.BossAvailable onBossAvailable;
	public event EventList.BossAvailable OnBossAvailable
	{
		add { this.onBossAvailable += value; }
		remove { this.onBossAvailable -= value; }
	}

	public void BossAvailable()
	{
		if (this.onBossAvailable != null)
		{
			this.onBossAvailable();
		}
	}
	private EventList.Pause onPause;
	public event EventList.Pause OnPause
	{
		add { this.onPause += value; }
		remove { this.onPause -= value; }
	}

	/// <summary>
	/// Pause and Resume only notify handlers. Nothing here changes Time.timeScale or keeps a paused
	/// flag, so two Pause calls in a row reach handlers twice.
	/// </summary>
	public void Pause()
	{
		if (this.onPause != null)
		{
			this.onPause();
		}
	}
	private EventList.Resume onResume;
	public event EventList.Resume OnResume
	{
		add { this.onResume += value; }
		remove { this.onResume -= value; }
	}

	public void Resume()
	{
		if (this.onResume != null)
		{
			this.onResume();
		}
	}
	private EventList.ProgressionChanged onProgressionChanged;
	public event EventList.ProgressionChanged OnProgressionChanged
	{
		add { this.onProgressionChanged += value; }
		remove { this.onProgressionChanged -= value; }
	}

	public void ProgressionChanged()
	{
		if (this.onProgressionChanged != null)
		{
			this.onProgressionChanged();
		}
	}
	private EventList.PartAdded onPartAdded;
	public event EventList.PartAdded OnPartAdded
	{
		add { this.onPartAdded += value; }
		remove { this.onPartAdded -= value; }
	}

	/// <summary>
	/// The part events pass the PartInstance reference they were given. PartIdentify passes
	/// nothing, so its handlers receive no part.
	/// </summary>
	public void PartAdded( PartInstance part )
	{
		if (this.onPartAdded != null)
		{
			this.onPartAdded( part );
		}
	}
	private EventList.PartLevelUp onPartLevelUp;
	public event EventList.PartLevelUp OnPartLevelUp
	{
		add { this.onPartLevelUp += value; }
		remove { this.onPartLevelUp -= value; }
	}

	public void PartLevelUp( PartInstance part )
	{
		if (this.onPartLevelUp != null)
		{
			this.onPartLevelUp( part );
		}
	}
	private EventList.PartEquip onPartEquip;
	public event EventList.PartEquip OnPartEquip
	{
		add { this.onPartEquip += value; }
		remove { this.onPartEquip -= value; }
	}

	public void PartEquip( PartInstance part )
	{
		if (this.onPartEquip != null)
		{
			this.onPartEquip( part );
		}
	}
	private EventList.PartIdentify onPartIdentify;
	public event EventList.PartIdentify OnPartIdentify
	{
		add { this.onPartIdentify += value; }
		remove { this.onPartIdentify -= value; }
	}

	public void PartIdentify()
	{
		if (this.onPartIdentify != null)
		{
			this.onPartIdentify();
		}
	}
	private EventList.ConsumableAddedToInventory onConsumableAddedToInventory;
	public event EventList.ConsumableAddedToInventory OnConsumableAddedToInventory
	{
		add { this.onConsumableAddedToInventory += value; }
		remove { this.onConsumableAddedToInventory -= value; }
	}

	public void ConsumableAddedToInventory( PlayerConsumable consumable )
	{
		if (this.onConsumableAddedToInventory != null)
		{
			this.onConsumableAddedToInventory( consumable );
		}
	}
	private EventList.ConsumableUsed onConsumableUsed;
	public event EventList.ConsumableUsed OnConsumableUsed
	{
		add { this.onConsumableUsed += value; }
		remove { this.onConsumableUsed -= value; }
	}

	public void ConsumableUsed( PlayerConsumable consumable )
	{
		if (this.onConsumableUsed != null)
		{
			this.onConsumableUsed( consumable );
		}
	}
		private EventList.ConsumableEffectEnded onConsumableEffectEnded;
		public event EventList.ConsumableEffectEnded OnConsumableEffectEnded
		{
			add { this.onConsumableEffectEnded += value; }
			remove { this.onConsumableEffectEnded -= value; }
		}

		/// <summary>
		/// Added, used and effect-ended each forward a PlayerConsumable, and nothing here checks
		/// that an end follows a use.
		/// </summary>
		public void ConsumableEffectEnded( PlayerConsumable consumable )
		{
			if (this.onConsumableEffectEnded != null)
			{
				this.onConsumableEffectEnded( consumable );
			}
		}
	private EventList.StoreItemBeginPurchase onStoreItemBeginPurchase;
	public event EventList.StoreItemBeginPurchase OnStoreItemBeginPurchase
	{
		add { this.onStoreItemBeginPurchase += value; }
		remove { this.onStoreItemBeginPurchase -= value; }
	}

	/// <summary>
	/// Begin and completion are separate events. The bus tracks no purchase in progress, so a begin
	/// that never completes leaves nothing pending here.
	/// </summary>
	public void StoreItemBeginPurchase( StoreItemInfo storeItemInfo )
	{
		if (this.onStoreItemBeginPurchase != null)
		{
			this.onStoreItemBeginPurchase( storeItemInfo );
		}
	}
	private EventList.StoreItemPurchased onStoreItemPurchased;
	public event EventList.StoreItemPurchased OnStoreItemPurchased
	{
		add { this.onStoreItemPurchased += value; }
		remove { this.onStoreItemPurchased -= value; }
	}

	public void StoreItemPurchased( StoreItemInfo storeItemInfo )
	{
		if (this.onStoreItemPurchased != null)
		{
			this.onStoreItemPurchased( storeItemInfo );
		}
	}
	private EventList.StoreTimerRefreshed onStoreTimerRefreshed;
	public event EventList.StoreTimerRefreshed OnStoreTimerRefreshed
	{
		add { this.onStoreTimerRefreshed += value; }
		remove { this.onStoreTimerRefreshed -= value; }
	}

	public void StoreTimerRefreshed()
	{
		if (this.onStoreTimerRefreshed != null)
		{
			this.onStoreTimerRefreshed();
		}
	}
	private EventList.StoreReachabilityChanged onStoreReachabilityChanged;
	public event EventList.StoreReachabilityChanged OnStoreReachabilityChanged
	{
		add { this.onStoreReachabilityChanged += value; }
		remove { this.onStoreReachabilityChanged -= value; }
	}

	/// <summary>
	/// Carries no value; the new reachability state is not passed to handlers.
	/// </summary>
	public void StoreReachabilityChanged()
	{
		if (this.onStoreReachabilityChanged != null)
		{
			this.onStoreReachabilityChanged();
		}
	}
	private EventList.DailyQuestsRefreshed onDailyQuestsRefreshed;
	public event EventList.DailyQuestsRefreshed OnDailyQuestsRefreshed
	{
		add { this.onDailyQuestsRefreshed += value; }
		remove { this.onDailyQuestsRefreshed -= value; }
	}

	public void DailyQuestsRefreshed()
	{
		if (this.onDailyQuestsRefreshed != null)
		{
			this.onDailyQuestsRefreshed();
		}
	}
	private EventList.PrestigeItemUpgrade onPrestigeItemUpgrade;
	public event EventList.PrestigeItemUpgrade OnPrestigeItemUpgrade
	{
		add { this.onPrestigeItemUpgrade += value; }
		remove { this.onPrestigeItemUpgrade -= value; }
	}

	/// <summary>
	/// itemId and level pass through unchanged, with no range check on level and no null check on
	/// itemId.
	/// </summary>
	public void PrestigeItemUpgrade( string itemId , int level )
	{
		if (this.onPrestigeItemUpgrade != null)
		{
			this.onPrestigeItemUpgrade( itemId , level );
		}
	}
	private EventList.PlayerQuestCompleted onPlayerQuestCompleted;
	public event EventList.PlayerQuestCompleted OnPlayerQuestCompleted
	{
		add { this.onPlayerQuestCompleted += value; }
		remove { this.onPlayerQuestCompleted -= value; }
	}

	public void PlayerQuestCompleted( string questId )
	{
		if (this.onPlayerQuestCompleted != null)
		{
			this.onPlayerQuestCompleted( questId );
		}
	}
	private EventList.SkillUnlocked onSkillUnlocked;
	public event EventList.SkillUnlocked OnSkillUnlocked
	{
		add { this.onSkillUnlocked += value; }
		remove { this.onSkillUnlocked -= value; }
	}

	/// <summary>
	/// Takes the lineId and skillNum pair used by SkillRuneEquipped, without a slot number.
	/// </summary>
	public void SkillUnlocked( string lineId, int skillNum)
	{
		if (this.onSkillUnlocked != null)
		{
			this.onSkillUnlocked(lineId, skillNum);
		}
	}
	private EventList.StartBossIntro onStartBossIntro;
	public event EventList.StartBossIntro OnStartBossIntro
	{
		add { this.onStartBossIntro += value; }
		remove { this.onStartBossIntro -= value; }
	}

	/// <summary>
	/// The boss intro uses four separate events, and only this one carries the boss. Handlers of
	/// the later steps that need it must keep it from this call. The bus does not enforce the order
	/// of the steps.
	/// </summary>
	public void StartBossIntro( BaseEnemy boss )
	{
		if (this.onStartBossIntro != null)
		{
			this.onStartBossIntro( boss );
		}
	}
	private EventList.BossIntroCameraReady onBossIntroCameraReady;
	public event EventList.BossIntroCameraReady OnBossIntroCameraReady
	{
		add { this.onBossIntroCameraReady += value; }
		remove { this.onBossIntroCameraReady -= value; }
	}

	public void BossIntroCameraReady()
	{
		if (this.onBossIntroCameraReady != null)
		{
			this.onBossIntroCameraReady();
		}
	}
	private EventList.BossIntroUIDone onBossIntroUIDone;
	public event EventList.BossIntroUIDone OnBossIntroUIDone
	{
		add { this.onBossIntroUIDone += value; }
		remove { this.onBossIntroUIDone -= value; }
	}

	public void BossIntroUIDone()
	{
		if (this.onBossIntroUIDone != null)
		{
			this.onBossIntroUIDone();
		}
	}
	private EventList.BossIntroCompleted onBossIntroCompleted;
	public event EventList.BossIntroCompleted OnBossIntroCompleted
	{
		add { this.onBossIntroCompleted += value; }
		remove { this.onBossIntroCompleted -= value; }
	}

	public void BossIntroCompleted()
	{
		if (this.onBossIntroCompleted != null)
		{
			this.onBossIntroCompleted();
		}
	}
	private EventList.TopPanelChanged onTopPanelChanged;
	public event EventList.TopPanelChanged OnTopPanelChanged
	{
		add { this.onTopPanelChanged += value; }
		remove { this.onTopPanelChanged -= value; }
	}

	/// <summary>
	/// The flag is forwarded as is; raising true twice reaches handlers twice, since no previous
	/// value is kept.
	/// </summary>
	public void TopPanelChanged( bool enabled )
	{
		if (this.onTopPanelChanged != null)
		{
			this.onTopPanelChanged( enabled );
		}
	}
	private EventList.FeatureLockChanged onFeatureLockChanged;
	public event EventList.FeatureLockChanged OnFeatureLockChanged
	{
		add { this.onFeatureLockChanged += value; }
		remove { this.onFeatureLockChanged -= value; }
	}

	/// <summary>
	/// isUnlocked and isVisible are independent flags. Any of the four combinations is forwarded
	/// without checks; for example, false then true passes a feature that is locked but visible.
	/// </summary>
	public void FeatureLockChanged( PlayerFeature feature , bool isUnlocked, bool isVisible )
	{
		if (this.onFeatureLockChanged != null)
		{
			this.onFeatureLockChanged( feature , isUnlocked, isVisible );
		}
	}
	private EventList.LockedChestPickup onLockedChestPickup;
	public event EventList.LockedChestPickup OnLockedChestPickup
	{
		add { this.onLockedChestPickup += value; }
		remove { this.onLockedChestPickup -= value; }
	}

	/// <summary>
	/// Separate from ChestPickup. Picking up a locked chest raises only this event unless a caller
	/// also raises the other.
	/// </summary>
	public void LockedChestPickup( IngameChestObject chestObj )
	{
		if (this.onLockedChestPickup != null)
		{
			this.onLockedChestPickup( chestObj );
		}
	}
	private EventList.CaptainsLogWatchAd onCaptainsLogWatchAd;
	public event EventList.CaptainsLogWatchAd OnCaptainsLogWatchAd
	{
		add { this.onCaptainsLogWatchAd += value; }
		remove { this.onCaptainsLogWatchAd -= value; }
	}

	/// <summary>
	/// Watch and decline are unpaired events. The captain's log watch event carries a Price, while
	/// its decline and both Mermando events carry nothing.
	/// </summary>
	public void CaptainsLogWatchAd( Price price )
	{
		if (this.onCaptainsLogWatchAd != null)
		{
			this.onCaptainsLogWatchAd( price );
		}
	}
	private EventList.CaptainsLogDeclineWatchAd onCaptainsLogDeclineWatchAd;
	public event EventList.CaptainsLogDeclineWatchAd OnCaptainsLogDeclineWatchAd
	{
		add { this.onCaptainsLogDeclineWatchAd += value; }
		remove { this.onCaptainsLogDeclineWatchAd -= value; }
	}

	public void CaptainsLogDeclineWatchAd()
	{
		if (this.onCaptainsLogDeclineWatchAd != null)
		{
			this.onCaptainsLogDeclineWatchAd();
		}
	}
	private EventList.MermandoWatchAd onMermandoWatchAd;
	public event EventList.MermandoWatchAd OnMermandoWatchAd
	{
		add { this.onMermandoWatchAd += value; }
		remove { this.onMermandoWatchAd -= value; }
	}

	public void MermandoWatchAd()
	{
		if (this.onMermandoWatchAd != null)
		{
			this.onMermandoWatchAd();
		}
	}
	private EventList.MermandoDeclineWatchAd onMermandoDeclineWatchAd;
	public event EventList.MermandoDeclineWatchAd OnMermandoDeclineWatchAd
	{
		add { this.onMermandoDeclineWatchAd += value; }
		remove { this.onMermandoDeclineWatchAd -= value; }
	}

	public void MermandoDeclineWatchAd()
	{
		if (this.onMermandoDeclineWatchAd != null)
		{
			this.onMermandoDeclineWatchAd();
		}
	}
	private EventList.ChestWatchAd onChestWatchAd;
	public event EventList.ChestWatchAd OnChestWatchAd
	{
		add { this.onChestWatchAd += value; }
		remove { this.onChestWatchAd -= value; }
	}

	/// <summary>
	/// ChestWatchAd forwards a PlayerChest and StoreWatchAd a StoreItemInfo. Neither is checked for
	/// null.
	/// </summary>
	public void ChestWatchAd( PlayerChest chest )
	{
		if (this.onChestWatchAd != null)
		{
			this.onChestWatchAd( chest );
		}
	}
	private EventList.StoreWatchAd onStoreWatchAd;
	public event EventList.StoreWatchAd OnStoreWatchAd
	{
		add { this.onStoreWatchAd += value; }
		remove { this.onStoreWatchAd -= value; }
	}

	public void StoreWatchAd( StoreItemInfo info )
	{
		if (this.onStoreWatchAd != null)
		{
			this.onStoreWatchAd( info );
		}
	}

		private EventList.AnimEvtMermandoStopSpin onAnimEvtMermandoStopSpin;
		public event EventList.AnimEvtMermandoStopSpin OnAnimEvtMermandoStopSpin
		{
			add { this.onAnimEvtMermandoStopSpin += value; }
			remove { this.onAnimEvtMermandoStopSpin -= value; }
		}

		/// <summary>
		/// Unlike the other animation events, this one carries no actor or object, so handlers
		/// cannot tell from the call which spin stopped.
		/// </summary>
		public void AnimEvtMermandoStopSpin()
		{
			if (this.onAnimEvtMermandoStopSpin != null)
			{
				this.onAnimEvtMermandoStopSpin();
			}
		}
}
