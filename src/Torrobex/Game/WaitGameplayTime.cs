using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Waits the given seconds of gameplay time, so a slowed or paused game waits longer.
	/// </summary>
	public class WaitGameplayTime : CustomYieldInstruction
	{
		readonly float duration;
		float elapsed;

		public WaitGameplayTime(float seconds)
		{
			duration = seconds;
		}

		/// <summary>
		/// Asked once a frame, which adds that frame's gameplay time.
		/// </summary>
		public override bool keepWaiting
		{
			get
			{
				elapsed += GameplayTime.DeltaTime;
				return elapsed < duration;
			}
		}
	}
}
