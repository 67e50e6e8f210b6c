using System;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// A background music in two parts: an intro played once, then the part that repeats.
	/// Either part may be missing.
	/// </summary>
	[Serializable]
	public class BGMParts
	{
		public AudioClip intro;
		public AudioClip loop;
		[Range(0, 1)]
		public float volume = 1f;
	}
}
