/*
 * Plays rewarded video ads and hands out their rewards. playModalAd records which reward is
 * pending and starts an ad through F84Vungle. The static view and end entry points route back to
 * the single instance, where onVungleView grants a grub or raises the keep-running or rib-minigame
 * event. Reward times are saved in GameState as one comma-joined string and filtered by age on
 * every read. A timed keep-running prompt drains a meter and ends the run on timeout or decline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
				
public class VungleManager : MonoBehaviour
{
	public delegate void VungleEventHandler();
	public static event VungleEventHandler keepRunningTimeElapsed;
	public static event VungleEventHandler keepRunningVideoWatched;
	public static event VungleEventHandler continueRibMinigameVideoWatched;
		
	public float keepRunningNotificationLength = 8f;
	public GameObject GrubRewardNotification;
	public GameObject KeepRunningNotification;
	public GameObject KeepRunningMeterFill;
	
	public static void FireEventKeepRunningTimeElapsed(){
		if(keepRunningTimeElapsed != null){keepRunningTimeElapsed();}
	}	
	public static void FireEventKeepRunningVideoWatched(){
		if(keepRunningVideoWatched != null){keepRunningVideoWatched();}
	}
	public static void FireEventContinueRibMinigameVideoWatched(){
		if(continueRibMinigameVideoWatched != null){continueRibMinigameVideoWatched();}
	}
		
	private static int NUM_REWARDS_PER_DAY = 5;
	private static int HOURS_TIL_TIME_EXPIRES = 18;
	
	public enum RewardType
	{
		Grub,
		ContinueRun,
		ContinueRibMinigame
	}
	
	private RewardType _currentRewardType;

	/// <summary>
	/// Set in Awake; the static OnVungleAdEnd and OnVungleAdView dereference it, so they need a
	/// VungleManager that has already awoken.
	/// </summary>
	private static VungleManager _instance;
	public static VungleManager instance
	{
		get
		{
			return _instance;
		}
	}
	
	private bool _watchingAd;
	
	private bool _hasViewedAtLeastOneAd;
	
	private void Awake()
	{
		_instance = this;
		
		F84Vungle.start();
		F84Vungle.enableLogging();
		F84Vungle.allowAutoRotate(true);
	}
		
	private void OnApplicationPause(bool pause)
	{
	}
	
	private Tween meterTween;
	
	/// <summary>
	/// The reward type is stored before the availability check, so it changes even when no ad
	/// plays; onVungleView reads it later to pick the reward.
	/// </summary>
	public void playModalAd( RewardType rewardType = RewardType.Grub)
	{
		_currentRewardType = rewardType;
		
		if (F84Vungle.isAdAvailable())
		{
			F84iCadeManager.SetIsActive(false);
			
			GC.Collect();
			
			_watchingAd = true;
			// Reset for each ad and not read anywhere in this class.
			_hasViewedAtLeastOneAd = false;
			F84Vungle.playModalAd(false);
		}
		else
		{
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.VideoUnavailableNote);
		}
	}
	
	void onVungleAdStart()
	{
		Debug.Log("Unity::onVungleAdStart");
	}
		
	public static void OnVungleAdEnd()
	{
		instance.onVungleAdEnd();
	}
		
	public static void OnVungleAdView()
	{
		instance.onVungleView();
	}	
	
	void onVungleAdEnd(string message)
	{
		onVungleAdEnd();
	}
	
	public void onVungleAdEnd()
	{
		_watchingAd = false;
		F84iCadeManager.SetIsActive(true);
		Debug.Log("Unity::onVungleAdEnd");
	}
		
	void onVungleView(string message)
	{
		onVungleView();
	}
	
	public void onVungleView()
	{
		Debug.Log("Unity::onVungleView");

		// ContinueRun and ContinueRibMinigame record a reward time without checking the limit, yet
		// those times fill the same list that caps grub rewards.
		switch(_currentRewardType)
		{
			case RewardType.Grub:
				if(hasAvailableRewards())
				{
					GameState.Instance.GrubCount++;
			
					MoreCoinsItem.FireEventGrubsUpdated();
			
					setRewardTime( System.DateTime.Now );
			
					// The popup method is passed to the queue by its name as a string, so
					// DisplayGrubRewardNotification must keep that name.
					PopupQueue.addToQueue(this, "DisplayGrubRewardNotification", null);
					
					SessionStats.Instance.OnVungleGrubEarned(GetVungleRewardTimesFromString().Count);
				}
				else
				{
					GameState.Instance.DisplayInGameNotification(GameState.GameNotification.MaxVideosWatchedNote);
				}
				break;
			case RewardType.ContinueRun:
				setRewardTime(System.DateTime.Now);
				FireEventKeepRunningVideoWatched();
				break;
			case RewardType.ContinueRibMinigame:
				setRewardTime(System.DateTime.Now);
				FireEventContinueRibMinigameVideoWatched();
				break;
		}
	}
	
	private void DisplayGrubRewardNotification()
	{
		GrubRewardNotification.transform.localPosition = new Vector3(0, 0, -8);
	}
	
	/// <summary>
	/// Parks the popup far off screen and tells the queue it is gone, so the next popup can show.
	/// </summary>
	private void DismissGrubRewardNotification()
	{
		GrubRewardNotification.transform.localPosition = new Vector3(1000, 1000, 1000);
		PopupQueue.FireEventPopupRemoved();
	}
	
	public void DisplayKeepRunningNotification(){
		meterTween = null;
		KeepRunningNotification.transform.localPosition = new Vector3(0, 0, -12);
		KeepRunningMeterFill.transform.localScale = Vector3.one;
		// The meter's Y scale falls from 1 to 0 over keepRunningNotificationLength seconds, for
		// example 8, independent of time scale. This lets it run while the game is paused.
		TweenConfig config = new TweenConfig()
			.scale(new Vector3(1,0,1), false)
			.setEaseType(EaseType.Linear)
			.setUpdateType(UpdateType.TimeScaleIndependentUpdate)
			.onComplete((AbstractTween c) => { OnKeepRunningTimeElapsed(); });
		meterTween = Go.to(KeepRunningMeterFill.transform, keepRunningNotificationLength, config);
	}
	
	private void AcceptKeepRunningNotification(){
		DismissKeepRunningNotification();
		playModalAd(RewardType.ContinueRun);
		SessionStats.Instance.OnVungleRunEnd("PlayedVideo");
	}
	
	private void DeclineKeepRunningNotification(){
		DismissKeepRunningNotification();
		FireEventKeepRunningTimeElapsed();
		SessionStats.Instance.OnVungleRunEnd("DeclinedVideo");
	}
	
	private void OnKeepRunningTimeElapsed(){
		DismissKeepRunningNotification();
		FireEventKeepRunningTimeElapsed();	
		SessionStats.Instance.OnVungleRunEnd("TimeElapsed");
	}
	
	private void DismissKeepRunningNotification(){
		// The completion handler is cleared before removal so that a dismissal from accept or
		// decline cannot also trigger OnKeepRunningTimeElapsed. meterTween must already exist, so
		// DisplayKeepRunningNotification has to run first.
		meterTween.setOnCompleteHandler(null);
		Go.removeTween(meterTween);
		KeepRunningNotification.transform.localPosition = new Vector3(1000,1000,1000);
	}
	
	//Save data methods
	public void setRewardTime(System.DateTime date){
		// The list that is read has already been filtered by age, so writing it back also drops
		// expired entries from the save.
		List<DateTime> r = GetVungleRewardTimesFromString();
		r.Add(date);
		SetVungleRewardTimes(r);
	}
	
	public void SetVungleRewardTimes(List<DateTime> dates){
		string saveString = string.Empty;
		// Joins the dates with commas between them, for example two dates give "d1,d2" with no
		// trailing comma.
		for(int i = 0;i < dates.Count;i++){
			saveString += dates[i].ToString();
			
			if(i != dates.Count - 1)
			{
				saveString += ",";
			}
		}
		VungleRewardTimes = saveString;
		GameState.Instance.WriteSaveDataToMemCard();
	}
	
	public List<DateTime> GetVungleRewardTimesFromString()
	{
		List<DateTime> dates = new List<DateTime>();
		// An empty string splits into one empty piece, which fails TryParse and yields an empty
		// list.
		string[] temp = VungleRewardTimes.Split(',');
		foreach(var t in temp)
		{
			DateTime val;
			if(DateTime.TryParse(t, out val))
			{
				// With HOURS_TIL_TIME_EXPIRES at 18, an entry 17 hours old is kept and one 20
				// hours old is dropped.
				if((DateTime.Now - val).TotalHours < HOURS_TIL_TIME_EXPIRES){
					dates.Add(DateTime.Parse(t));
				}
			}
		}
		return dates;
	}
	
	public string VungleRewardTimes
	{
		get
		{
			var str = GameState.Instance.GetString(GameState.SaveKey.VungleRewardTimes);
			// A missing key is treated as no recorded rewards.
			if (str == null)
			{
				str = string.Empty;
			}
			return str;
		}
		set
		{
			var str = value;
			GameState.Instance.SetString(GameState.SaveKey.VungleRewardTimes, str);
		}
	}

	//Utility to check whether any rewards are left
	public bool hasAvailableRewards(){
		// For example, five times within the last 18 hours gives 5 < 5, which is false, so no
		// further grub is granted.
		return GetVungleRewardTimesFromString().Count < NUM_REWARDS_PER_DAY;
	}
}
