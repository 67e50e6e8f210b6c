namespace Torrobex.Game
{
	/// <summary>
	/// The same JSON as Flight.Utils.Json, under the game's namespace.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return Flight.Utils.Json.Deserialize(json);
		}

		public static string Serialize(object obj)
		{
			return Flight.Utils.Json.Serialize(obj);
		}
	}
}
