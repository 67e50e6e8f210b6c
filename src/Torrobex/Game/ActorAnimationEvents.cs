/*
 * Forwards animation-clip event callbacks to EventBus, each tagged with the Actor found on this
 * GameObject in Awake. Every actor receives every event, and Actor's handlers act only when that
 * actor is themselves.
 */
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// purpose: event handling for animation triggers from animation clips
	/// </summary>
	public class ActorAnimationEvents : MonoBehaviour
	{
		Actor actor = null;

		void Awake()
		{
			actor = GetComponent<Actor>();
		}

		public void AnimEvtStartJump()
		{
			EventBus.Instance.AnimEvtStartJump(actor);
		}
		public void AnimEvtDealDamage()
		{
			EventBus.Instance.AnimEvtMeleeDamage(actor);
		}
		public void AnimEvtShootCannons()
		{
			EventBus.Instance.AnimEvtShootCannons(actor);
		}
		public void AnimEvtActorAppearStart()
		{
			EventBus.Instance.AnimEvtActorAppearStart(actor);
		}
		public void AnimEvtActorAppearEnd()
		{
			EventBus.Instance.AnimEvtActorAppearEnd(actor);
		}
		public void AnimEvtActorDieEnd()
		{
			EventBus.Instance.AnimEvtActorDieEnd(actor);
		}
	}
}
