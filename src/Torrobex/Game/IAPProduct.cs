using System;

namespace Torrobex.Game
{
	/// <summary>
	/// A product sold for real money: its store id and the price shown until the store tells one.
	/// </summary>
	[Serializable]
	public class IAPProduct
	{
		public string id;
		public string locPrice;
	}
}
