// Stand-in for F84GooglePlayGameServices (studio Google Play games plug-in): not connected until the player signs in; then reports are kept and printed.
using UnityEngine;

public static class F84GooglePlayGameServices
{
	static bool connected;
	static readonly ServiceRecords records = new ServiceRecords("Google Play");

	static F84GooglePlayGameServices()
	{
		Engine.OnReset += () =>
		{
			connected = false;
			records.Clear();
		};
	}

	public static bool IsConnected()
	{
		return connected;
	}

	public static void BeginUserInitiatedSignIn()
	{
		connected = true;
		Debug.Log("[Google Play] signed in");
	}

	public static void ReportLeaderboardScore(string leaderboardId, long score)
	{
		if (connected)
			records.ReportScore(leaderboardId, score);
	}

	public static void ReportAchievement(string achievementId, float progress)
	{
		if (connected)
			records.ReportAchievement(achievementId, progress);
	}

	public static void ShowLeaderboards()
	{
		records.ShowLeaderboards();
	}

	public static void ShowAchievements()
	{
		records.ShowAchievements();
	}
}
