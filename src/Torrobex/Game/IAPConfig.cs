/*
 * Instance loads the product list asset from Resources on first access and caches it in a static
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// The products for sale. Loaded from Resources/IAPConfig.
	/// </summary>
	[CreateAssetMenu(fileName = "Assets/Resources/IAPConfig", menuName = "Torrobex Config/IAP")]
	public class IAPConfig : ScriptableObject
	{
		public List<IAPProduct> products = new List<IAPProduct>();

		static IAPConfig instance;

		public static IAPConfig Instance
		{
			get
			{
				// A missing asset leaves null here, so each later access tries the load again.
				if (instance == null)
				{
					instance = Resources.Load<IAPConfig>("IAPConfig");
				}
				return instance;
			}
		}
	}
}
