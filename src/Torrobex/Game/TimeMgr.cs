using System;
using System.Globalization;
using Flight.Utils;
using Torrobex.API;

namespace Torrobex.Game
{
	/// <summary>
	/// The game's clock. It reads the device clock until the server's clock is known, then the
	/// device clock moved by the difference, so a changed device clock does not move game time.
	/// </summary>
	public static class TimeMgr
	{
		static TimeSpan serverOffset = TimeSpan.Zero;
		static bool synced;

		public static DateTime Now
		{
			get { return DateTime.Now + serverOffset; }
		}

		public static bool IsSyncedWithServer
		{
			get { return synced; }
		}

		//_____________________________________________________________________________________________
		/// <summary>
		/// Asks the platform server for its time, which it tells in the Date header of any answer.
		/// Without a server config or an answer the clock stays unsynced.
		/// </summary>
		public static void SyncWithServer()
		{
			PlatformConfig config = PlatformConfig.Instance;
			if (config == null || string.IsNullOrEmpty(config.TorrobexURL))
				return;

			Request request = new Request("GET", config.TorrobexURL, new byte[0]);
			request.Send((req) =>
			{
				if (req.response == null)
					return;

				string date = req.response.GetHeader("Date");
				DateTime serverUtc;
				if (string.IsNullOrEmpty(date) ||
					!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out serverUtc))
					return;

				serverOffset = serverUtc - DateTime.UtcNow;
				synced = true;
			});
		}
	}
}
