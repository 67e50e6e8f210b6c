/*
 * Keeps the merman's times through string twins: OnBeforeSerialize writes each DateTime as an
 * invariant-culture string, and OnAfterDeserialize parses it back, since the serializer keeps no
 * DateTime.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// When the merman last appeared and blessed the player, and where his wheel stopped.
/// </summary>
[Serializable]
public class PlayerMermando : ISerializationCallbackReceiver
{
	[NonSerialized] public DateTime lastMermandoBlessing;
	public string lastMermandoBlessingStr;
	[NonSerialized] public DateTime lastMermandoSpawn;
	public string lastMermandoSpawnStr;
	public int lastMermandoWheelPosition;

	public void OnBeforeSerialize()
	{
		lastMermandoBlessingStr = lastMermandoBlessing.ToString(CultureInfo.InvariantCulture);
		lastMermandoSpawnStr = lastMermandoSpawn.ToString(CultureInfo.InvariantCulture);
	}

	public void OnAfterDeserialize()
	{
		// A missing or unparsable string leaves the time at DateTime.MinValue, because TryParse
		// sets its out value to the default when it fails.
		DateTime.TryParse(lastMermandoBlessingStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastMermandoBlessing);
		DateTime.TryParse(lastMermandoSpawnStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastMermandoSpawn);
	}
}
