// Stand-in helper for the game-service plug-ins (F84GameCenter*, F84GooglePlayGameServices): the scores and achievements a signed-in player reported, kept and printed.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

internal class ServiceRecords
{
	readonly string service;
	readonly SortedDictionary<string, long> scores = new SortedDictionary<string, long>();
	readonly SortedDictionary<string, float> achievements = new SortedDictionary<string, float>();

	public ServiceRecords(string service)
	{
		this.service = service;
	}

	public void Clear()
	{
		scores.Clear();
		achievements.Clear();
	}

	// The best score of each leaderboard is kept.
	public void ReportScore(string leaderboard, long score)
	{
		long best;
		if (!scores.TryGetValue(leaderboard, out best) || score > best)
			scores[leaderboard] = score;
		Debug.Log("[" + service + "] score " + score + " on " + leaderboard);
	}

	// Progress runs from 0 to 1 (the game's callers) and never goes back.
	public void ReportAchievement(string achievement, float progress)
	{
		float best;
		if (!achievements.TryGetValue(achievement, out best) || progress > best)
			achievements[achievement] = progress;
		Debug.Log("[" + service + "] achievement " + achievement + " " + Percent(progress));
	}

	public void ShowLeaderboards()
	{
		Debug.Log("[" + service + "] leaderboards:" + (scores.Count == 0 ? " none" : ""));
		foreach (KeyValuePair<string, long> s in scores)
			Debug.Log("[" + service + "]   " + s.Key + ": " + s.Value);
	}

	public void ShowAchievements()
	{
		Debug.Log("[" + service + "] achievements:" + (achievements.Count == 0 ? " none" : ""));
		foreach (KeyValuePair<string, float> a in achievements)
			Debug.Log("[" + service + "]   " + a.Key + ": " + Percent(a.Value));
	}

	static string Percent(float progress)
	{
		return (progress * 100f).ToString("0.#", CultureInfo.InvariantCulture) + "%";
	}
}
