// Stand-in for F84GameCenterBinding, F84GameCenterManager, PlayerScore and PlayerAlias (studio Game Center plug-in): a local player signs in; reports are kept and printed; no friends.
using System;
using UnityEngine;

public class PlayerScore
{
	public string playerId;
	public long score;
}

public class PlayerAlias
{
	public string playerId;
	public string alias;
}

public static class F84GameCenterBinding
{
	static readonly ServiceRecords records = new ServiceRecords("Game Center");

	static F84GameCenterBinding()
	{
		Engine.OnReset += () =>
		{
			isPlayerAuthenticated = false;
			records.Clear();
		};
	}

	public static bool isGameCenterAvailable
	{
		get { return true; }
	}

	public static bool isPlayerAuthenticated { get; private set; }

	public static void AuthenticateLocalPlayer()
	{
		NativeCallbacks.Later(() =>
		{
			isPlayerAuthenticated = true;
			Debug.Log("[Game Center] signed in as the local player");
			F84GameCenterManager.PlayerAuthenticated();
		});
	}

	// Reports reach Game Center only from a signed-in player.
	public static void ReportScore(string leaderboardId, long score)
	{
		if (isPlayerAuthenticated)
			records.ReportScore(leaderboardId, score);
	}

	public static void ReportAchievement(string achievementId, float percentComplete)
	{
		if (isPlayerAuthenticated)
			records.ReportAchievement(achievementId, percentComplete);
	}

	public static void ShowLeaderboard()
	{
		records.ShowLeaderboards();
	}

	public static void ShowAchievements()
	{
		records.ShowAchievements();
	}

	public static void RetrieveTopTenFriendsScores(string leaderboardId)
	{
		NativeCallbacks.Later(() => F84GameCenterManager.FriendsScoresLoaded(new PlayerScore[0]));
	}

	public static void LoadPlayerData(string[] playerIds)
	{
		NativeCallbacks.Later(() => F84GameCenterManager.PlayerDataLoaded(new PlayerAlias[0]));
	}
}

public static class F84GameCenterManager
{
	public static event Action playerAuthenticated;
	public static event Action<PlayerScore[]> friendsScoresLoaded;
	public static event Action<PlayerAlias[]> playerDataLoaded;

	internal static void PlayerAuthenticated()
	{
		playerAuthenticated?.Invoke();
	}

	internal static void FriendsScoresLoaded(PlayerScore[] scores)
	{
		friendsScoresLoaded?.Invoke(scores);
	}

	internal static void PlayerDataLoaded(PlayerAlias[] aliases)
	{
		playerDataLoaded?.Invoke(aliases);
	}
}
