using System;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// A sound as the game plays it: the clip with its own volume and pitch.
	/// </summary>
	[Serializable]
	public class InfoClip
	{
		public AudioClip clip;
		[Range(0, 1)]
		public float volume = 1f;
		public float pitch = 1f;
	}
}
