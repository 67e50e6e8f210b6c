using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Waits the given seconds of gameplay time, so a slowed or paused game waits longer.
	/// </summary>
	public class WaitGameplayTime : CustomYieldInstruction
	{
		readonly float duration;
		readonly int startFrame;
		float elapsed;

		public WaitGameplayTime(float seconds)
		{
			duration = seconds;
			startFrame = Time.frameCount;
		}

		/// <summary>
		/// Asked once a frame; each frame after the one it started in adds its gameplay time.
		/// </summary>
		public override bool keepWaiting
		{
			get
			{
				if (Time.frameCount != startFrame)
					elapsed += GameplayTime.DeltaTime;
				return elapsed < duration;
			}
		}
	}
}
