using System.Collections;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Put on a pooled prefab that returns itself to PrefabPool after a while, such as an effect.
	/// </summary>
	public class PrefabPoolItem : MonoBehaviour
	{
		/// <summary>
		/// Returns this object to the pool after delay seconds of game time.
		/// </summary>
		public void Release(float delay)
		{
			StartCoroutine(ReleaseCR(delay));
		}

		IEnumerator ReleaseCR(float delay)
		{
			yield return new WaitForSeconds(delay);
			PrefabPool.Release(gameObject);
		}
	}
}
