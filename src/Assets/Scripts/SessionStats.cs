/*
 * Collects session analytics into one lazily created object. Panels and services call its On…
 * methods as things happen, which builds up counters and string lists; OnSessionEnd writes them as
 * one Debug.Log line and clears them. Times come from Time.realtimeSinceStartup, so pauses and
 * time scaling do not change them. Runs and coin-store visits are timed by pairing a start call
 * with an end call.
 */
using UnityEngine;
using System.Collections.Generic;

// Session analytics: records what the game reports during a session (from GameWorld's enable to
// its disable) and prints a summary when the session ends.
public class SessionStats : MonoBehaviour
{
	private static SessionStats instance;
	
	private float sessionStartTime;
	/// <summary>
	/// -1 marks that no run is open. OnRunEnd adds time only while a run is open, so a second end
	/// call, or an end without a start, adds nothing.
	/// </summary>
	private float runStartTime = -1.0f;
	private float runSeconds;
	private int runCount;
	private int tweetCount;
	private int coinStoreVisits;
	private float coinStoreEnterTime;
	private float coinStoreSeconds;
	private List<string> gameFlow = new List<string>();
	private List<string> purchases = new List<string>();
	private List<string> rewards = new List<string>();
	private List<string> runEnds = new List<string>();
	
	public static SessionStats Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new GameObject("SessionStats").AddComponent<SessionStats>();
			}
			return instance;
		}
	}
	
	public void OnSessionStart()
	{
		sessionStartTime = Time.realtimeSinceStartup;
	}
	
	// Prints the summary, then starts the records afresh for the next session.
	public void OnSessionEnd()
	{
		Debug.Log("Session stats: " + (int)(Time.realtimeSinceStartup - sessionStartTime) + " s, " + runCount + " runs (" + (int)runSeconds + " s running), "
			+ "flow [" + string.Join(" > ", gameFlow) + "], run ends [" + string.Join(", ", runEnds) + "], coin store " + coinStoreVisits + " visits (" + (int)coinStoreSeconds + " s)"
			+ ", purchases [" + string.Join(", ", purchases) + "], rewards [" + string.Join(", ", rewards) + "], tweets " + tweetCount);
		runStartTime = -1.0f;
		runSeconds = coinStoreSeconds = 0.0f;
		runCount = tweetCount = coinStoreVisits = 0;
		gameFlow.Clear();
		purchases.Clear();
		rewards.Clear();
		runEnds.Clear();
	}
	
	public void ResetGameFlow()
	{
		gameFlow.Clear();
	}
	
	public void UpdateGameFlow(string panelName)
	{
		// Only a change of panel is recorded: entering A, A, B, A gives A > B > A.
		if(gameFlow.Count == 0 || gameFlow[gameFlow.Count - 1] != panelName)
		{
			gameFlow.Add(panelName);
		}
	}
	
	public void OnRunStart()
	{
		runCount++;
		runStartTime = Time.realtimeSinceStartup;
	}
	
	public void OnRunEnd()
	{
		if(runStartTime >= 0.0f)
		{
			runSeconds += Time.realtimeSinceStartup - runStartTime;
			runStartTime = -1.0f;
		}
	}
	
	public void OnSkillzRunEnd(long distance, long coins, long score)
	{
		OnRunEnd();
		runEnds.Add("Skillz " + score + " points, " + distance + " m, " + coins + " coins");
	}
	
	/// <summary>
	/// Unlike OnSkillzRunEnd, this does not close the run timer; it records the outcome only.
	/// </summary>
	public void OnVungleRunEnd(string outcome)
	{
		runEnds.Add(outcome);
	}
	
	public void OnTweetDone()
	{
		tweetCount++;
	}
	
	public void OnCoinStoreEnter()
	{
		coinStoreVisits++;
		coinStoreEnterTime = Time.realtimeSinceStartup;
	}
	
	public void OnCoinStoreLeave()
	{
		// Adds the seconds since the latest OnCoinStoreEnter. There is no open flag as there is
		// for runs, so each leave must follow its own enter.
		coinStoreSeconds += Time.realtimeSinceStartup - coinStoreEnterTime;
	}
	
	public void OnCoinStorePurchase(string productId)
	{
		purchases.Add(productId);
	}
	
	public void GotSupplyDropReward(System.Enum type, string reward)
	{
		rewards.Add(type + " " + reward);
	}
	
	public void OnVungleGrubEarned(int countInWindow)
	{
		rewards.Add("video grub (" + countInWindow + " in window)");
	}
}
