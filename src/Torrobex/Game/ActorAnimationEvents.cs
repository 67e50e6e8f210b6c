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
	}
}
