/*
 * Runs a daily login reward popup that tracks a streak of consecutive days. When a menu is
 * entered, CheckTime compares the saved last reward time with now and may roll today's and
 * tomorrow's rewards from seven per-day pools, queueing the popup. The streak count, last reward
 * time and the name of tomorrow's reward are all kept in GameState, so they carry across sessions.
 * Closing the popup grants today's reward. registerRewards reports both rewards to the server
 * through a nonce callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class DailyRewardsPopup : MonoBehaviour 
{
	/// <summary>
	/// Bounds of the window, in hours since the last reward, in which a reward continues the
	/// streak. Both comparisons are strict, so elapsed time at or below minWaitHours, or exactly
	/// maxWaitHours, grants nothing.
	/// </summary>
	public int minWaitHours;
	public int maxWaitHours;
	
	private GameObject todaysReward;
	private GameObject tomorrowsReward;
	private GameObject _todaysRewardIcon;
	private GameObject _tomorrowsRewardIcon;
	
	public GameObject todaysRewardIconPosRef;
	public GameObject tomorrowsRewardIconPosRef;
	public SpriteText todaysRewardText;
	public SpriteText tomorrowsRewardText;
	
	public GameObject[] dayOneRewards;
	public GameObject[] dayTwoRewards;
	public GameObject[] dayThreeRewards;
	public GameObject[] dayFourRewards;
	public GameObject[] dayFiveRewards;
	public GameObject[] daySixRewards;
	public GameObject[] daySevenRewards;
	/// <summary>
	/// Holds the seven day arrays in order, so index 0 is dayOneRewards. setupRewardArrayList must
	/// run before any lookup by _today or _tomorrow.
	/// </summary>
	private ArrayList _rewards = new ArrayList();
	
	private DateTime _lastRewardTime;
	
	private bool _isDisplayed = false;
	
	private int _today
	{
		// For example, a streak of 9 gives 9 % 7 = 2, which selects dayThreeRewards.
		get { return GameState.Instance.DRConsecutiveRewards % 7; }
	}

	private int _tomorrow
	{
		get { return (_today + 1) % 7; }
	}
	
	/// <summary>
	/// Holds the name of the reward rolled as tomorrow's, kept in GameState so the next visit can
	/// give that same reward.
	/// </summary>
	public string SavedReward
	{
		set { GameState.Instance.DRNextRewardReference = value; }
		get { return GameState.Instance.DRNextRewardReference; }
	}
	
	public DateTime lastRewardTime
	{
		get 
		{ 
			// A missing saved time reads as DateTime(0), which CheckTime treats as never rewarded.
			if(GameState.Instance.DRLastRewardTime == null)
				return new DateTime(0);
			return DateTime.Parse(GameState.Instance.DRLastRewardTime); 
		}
		set 
		{
			_lastRewardTime = value;
			GameState.Instance.DRLastRewardTime = _lastRewardTime.ToString();
		}
	}
	
	public bool isDisplayed
	{
		get { return _isDisplayed; }
	}

	#region MonoBehaviour Functions
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable means reward checks only run while this
		// object is active.
		GameState.OnMenuEntered += CheckTime;
		GameState.StartNewGame += OnStartNewGame;
	}
	
	void OnDisable()
	{
		GameState.OnMenuEntered -= CheckTime;
		GameState.StartNewGame -= OnStartNewGame;
	}
	
	void Start () 
	{
	}
	
	void OnStartNewGame()
	{
		if(_isDisplayed) 
		{ 
			hidePopup();
		}
	}
	
	public void CheckTime()
	{	
		// Rewards are rolled before the streak is incremented, so the first visit (count 0) uses
		// day one's pool and then sets the count to 1.
		if(lastRewardTime == new DateTime(0))
		{
			lastRewardTime = DateTime.Now;
			setupRewardArrayList();
			determineRewards();
			lastRewardTime = DateTime.Now;
			GameState.Instance.DRConsecutiveRewards++;
		}
		else 
		{
			TimeSpan timeSinceLastReward = DateTime.Now - lastRewardTime;
			
			// With min 20 and max 48, a gap of 30 hours continues the streak, while a gap of 10
			// hours changes nothing.
			if(timeSinceLastReward.TotalHours > minWaitHours && timeSinceLastReward.TotalHours < maxWaitHours)
			{
				setupRewardArrayList();
				determineRewards();
				lastRewardTime = DateTime.Now;
				GameState.Instance.DRConsecutiveRewards += 1;
			}
			else if(timeSinceLastReward.TotalHours > maxWaitHours)
			{
				// With the same values, a gap of 50 hours resets the streak to 0 before rolling,
				// so day one's pool is used again and the count ends at 1.
				Debug.Log("Reset reward counters");
				lastRewardTime = DateTime.Now;
				GameState.Instance.DRConsecutiveRewards = 0;
				lastRewardTime = DateTime.Now;
				setupRewardArrayList();
				determineRewards();
				lastRewardTime = DateTime.Now;
				GameState.Instance.DRConsecutiveRewards += 1;
			}
		}
	}
	
	void Update () 
	{
		if(!_isDisplayed) { return; }	
		
		// Escape closes the popup, and closing grants today's reward.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			hidePopup();
			return;
		}
	}
	
	public void setupRewardArrayList()
	{
		_rewards = new ArrayList();
		
		_rewards.Add(dayOneRewards);		
		_rewards.Add(dayTwoRewards);	
		_rewards.Add(dayThreeRewards);	
		_rewards.Add(dayFourRewards);		
		_rewards.Add(dayFiveRewards);		
		_rewards.Add(daySixRewards);	
		_rewards.Add(daySevenRewards);	
	}
	
	private void determineRewards()
	{	
		// This order matters. findTodaysReward reads SavedReward before determineTomorrowsReward
		// overwrites it with the new roll.
		todaysReward = findTodaysReward();
		tomorrowsReward = determineTomorrowsReward();
		
		// Rewards are still rolled and the time is saved when hasPlayed is false, but the popup is
		// not queued.
		if(GameState.Instance.hasPlayed) { PopupQueue.addToQueue(this, "displayRewards"); }
	}
	
	public void registerRewards()
	{
		// The nonce arrives asynchronously, and OnRegisterRewardsNonceRetrieved uses whatever
		// rewards are set at that moment.
		FacebookManager.Instance.GetNonce(OnRegisterRewardsNonceRetrieved);
	}
	
	public void setTodaysReward(GameObject gameObject)
	{
		todaysReward = gameObject;
	}
	
	public void setTomorrowsReward(GameObject gameObject)
	{
		tomorrowsReward = gameObject;
	}
	
	public void rollTomorrowsReward()
	{
		tomorrowsReward = determineTomorrowsReward();
	}
	
	private void giveTodaysReward()  
	{
		if(todaysReward)
		{
			// A store item is granted through buyItem(true). Otherwise a currency reward adds its
			// amount to coins, or to grubs for any other currency type.
			StoreItem sI = todaysReward.GetComponent<StoreItem>();
			if(sI)
			{
				sI.buyItem(true);
			}
			else
			{
				CurrencyReward cR = todaysReward.GetComponent<CurrencyReward>();
				if(cR)
				{
					if(cR.currency == MoreCoinsItem.CurrencyType.Coins)
					{
						GameState.Instance.Coins += cR.amount;
					}
					else 
					{
						GameState.Instance.GrubCount += cR.amount;
					}
				}
			}
		}
	}
	#endregion
	
	#region Popup functions
	public void displayRewards()
	{
		// Icons from an earlier display are destroyed so repeated displays don't stack copies.
		if(_todaysRewardIcon != null)
		{		
			GameObject.Destroy(_todaysRewardIcon);
			_todaysRewardIcon = null;
		}
		
		if(_tomorrowsRewardIcon != null)
		{		
			GameObject.Destroy(_tomorrowsRewardIcon);
			_tomorrowsRewardIcon = null;
		}
		
		todaysRewardText.Text = getRewardName(todaysReward);
		tomorrowsRewardText.Text = getRewardName(tomorrowsReward);
		
		_todaysRewardIcon = getIcon(todaysReward);
		_todaysRewardIcon.transform.position = todaysRewardIconPosRef.transform.position;
		_todaysRewardIcon.transform.parent = todaysRewardIconPosRef.transform;
		_todaysRewardIcon.GetComponent<MeshRenderer>().enabled = true;
		
		_tomorrowsRewardIcon = getIcon(tomorrowsReward);
		_tomorrowsRewardIcon.transform.position = tomorrowsRewardIconPosRef.transform.position;
		_tomorrowsRewardIcon.transform.parent = tomorrowsRewardIconPosRef.transform;
		_tomorrowsRewardIcon.GetComponent<MeshRenderer>().enabled = true;
		
		// The popup is shown by moving it to x = 0 and hidden in hidePopup by moving it to x =
		// 1000.
		gameObject.transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
		
		_isDisplayed = true;
	}
	
	private void hidePopup()
	{
		giveTodaysReward();
		
		gameObject.transform.localPosition = new Vector3(1000, transform.localPosition.y, transform.localPosition.z);
		
		_isDisplayed = false;
		// Tells the popup queue that this popup has closed.
		PopupQueue.FireEventPopupRemoved();
	}
	#endregion
	
	#region Item and Reward Functions
	private string getRewardName(GameObject gObject)
	{
		StoreItem sI = gObject.GetComponent<StoreItem>();
				
		if(sI)
		{
			return sI.ItemName;
		}
		
		CurrencyReward cR = gObject.GetComponent<CurrencyReward>();
		
		if(cR)
		{
			return cR.itemName;
		}
		
		// A reward with neither component gets an empty label.
		return string.Empty;
	}
	
	private GameObject getIcon(GameObject gObject)
	{
		StoreItem sI = gObject.GetComponent<StoreItem>();
		
		if(sI)
		{
			return Instantiate(sI.Icon) as GameObject;
		}
		
		CurrencyReward cR = gObject.GetComponent<CurrencyReward>();
		
		if(cR)
		{
			return Instantiate(cR.icon) as GameObject;
		}
		
		return new GameObject();
	}
	
	private GameObject findTodaysReward()
	{
		GameObject[] todaysRewards = _rewards[_today] as GameObject[];
		
		foreach(GameObject go in todaysRewards)
		{
			// Rewards are matched by GameObject name, so a saved name that is not in today's pool
			// falls back to a random pick.
			if(go.name == SavedReward)
			{
				return go;
			}
		}
		
		return getRandItem((_rewards[_today] as GameObject[]));
	}
	
	private GameObject determineTomorrowsReward()
	{
		GameObject go = getRandItem((_rewards[_tomorrow] as GameObject[]));
		
		SavedReward = go.name;
		
		return go;
	}
	#endregion
	
	#region Network Responses
	void OnRegisterRewardsNonceRetrieved(string nonce)
	{
		// Only currency rewards carry amounts. Store item rewards are submitted with zero coins
		// and zero grubs.
		CurrencyReward cR = todaysReward.GetComponent<CurrencyReward>();
		
		int coinReward = 0;
		int grubReward = 0;
		
		if(cR)
		{
			switch(cR.currency)
			{
				case MoreCoinsItem.CurrencyType.Coins :
					coinReward = cR.amount;
					break;
				case MoreCoinsItem.CurrencyType.Grubs :
					grubReward = cR.amount;
					break;
			}
		}
		
		FacebookManager.Instance.SubmitRegisterRewardsToDatabase(FacebookManager.Instance.FacebookId, nonce, todaysReward.name, tomorrowsReward.name, coinReward, grubReward);
	}
	#endregion
	
	#region Helper functions
	private T getRandItem<T>(T[] array)
	{
		// The integer Random.Range excludes its upper bound, so for a length of 4 the index is 0
		// to 3.
		return array[UnityEngine.Random.Range(0, array.Length)];
	}
	#endregion
}
