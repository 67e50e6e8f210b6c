/*
 * Asset of tuning numbers, loaded from Resources on the first GetInstance call and kept in a
 * static field so later calls skip the load.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/CaptainsLogConfig", menuName = "Holy Ship Configs/Captains Log Config")]
public class CaptainsLogConfig : ScriptableObject {

	public float minSeconds = 60f;
	public int maxCoinDrops = 1000;
	public int secondsPerCritter = 17;

	static CaptainsLogConfig instance;
	public static CaptainsLogConfig GetInstance()
	{
		if( instance != null )
			return instance;

		instance = Resources.Load<CaptainsLogConfig>("Data/Common/CaptainsLogConfig");
		return instance;
	}
}
