// Stand-in for the leaderboard service (LeaderboardMgr, LeaderboardName): a posted score is a log line.
using UnityEngine;

public enum LeaderboardName
{
	HighestMapLevel
}

public static class LeaderboardMgr
{
	public static void PostScore(LeaderboardName leaderboard, long score)
	{
		Debug.Log("LeaderboardMgr.PostScore " + leaderboard + " " + score);
	}
}
