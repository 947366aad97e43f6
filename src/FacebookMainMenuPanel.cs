using UnityEngine;
using System.Collections;

/* UI Button event receiver */
public class FacebookMainMenuPanel : MonoBehaviour 
{
	// reference to all needed objects
	public GameObject LogoGameObject;
	public GameObject ZennoroGameObject;
	public GameObject BearGameObject;
	public GameObject TopBG;
	public GameObject BottomBG;
	public GameObject MoreGames;
	public GameObject ComingSoon;
	public AudioSource[] MusicSources;
	public AudioSource[] MusPlyrSources;
	
	
	// reference to the object starting positions
	private Vector3 LogoStartPosition;
	private Vector3 ZennoroStartPosition;
	private Vector3 BearStartPosition;	
	private Vector3 TopBGStartPosition;	
	private Vector3 BottomBGStartPosition;
	private MusicManager MusicMgr;
	private AudioSource MenuSource;
	
	
	// reference for managing panels
	public UIPanelManager uiPanelManager;
	
	// delay call before showing anything
	private bool hasStartBeenCalled = false;
	
	
	void Awake()
	{
		// Menus run with game time paused, which is why every tween here sets ignoretimescale;
		// OnPlayNowPressed sets it back to 1.
		Time.timeScale = 0;
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		
		MenuSource.playOnAwake = false;
		MenuSource.ignoreListenerVolume = true;
		// Half of the saved music volume.
		MenuSource.volume = 0.5f * GameState.Instance.MusicVolume;
		MenuSource.Play();
		
		// check version every 10 starts
		if(GameState.Instance.AppStarts % 10 == 0 && GameState.Instance.AppStarts != 0)
			StartCoroutine("IsAppOutDated");
	}
	
	
	/// <summary>
	/// This is set due to OnEnable getting called when SetActive(true) is called on the GameObject
	/// </summary>
	void OnEnable()
	{
		// Undoes the swap made by OnMoreGamesPressed on Android.
		MoreGames.active = true;
		ComingSoon.active = false;
		
		// Start stores the positions ResetItems needs and runs the intro itself, so only later
		// enables reset here.
		if(hasStartBeenCalled)
		{
			// kill all running tweens on game object
			iTween.Stop();
			
			// reset all game objects
			ResetItems();
			
			// start the menu screen items tween
			OnIntroDelayComplete();
		}
		
		
		SessionStats.Instance.ResetGameFlow();
		SessionStats.Instance.UpdateGameFlow(this.name);
		
		// Each subscription is paired with a removal in OnDisable.
		F84iCadeManager.buttonDown += OnControllerButtonDown;
		
		F84RateOurApp.RatedYes+=OnRateYes;
		F84RateOurApp.RatedNo+=OnRateNo;
		F84RateOurApp.RatedLater+=OnRateLater;
		
		if(GameState.OUYA)
		{
			Debug.Log("ADDED OUYA BUTTON EVENT LISTENER TO MAIN MENU");
		}
	}
	
	
	void OnDisable()
	{
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		
		F84RateOurApp.RatedYes-=OnRateYes;
		F84RateOurApp.RatedNo-=OnRateNo;
		F84RateOurApp.RatedLater-=OnRateLater;
	}

	// Use this for initialization
	void Start () 
	{
		// deactivate the main camera
		Camera.mainCamera.gameObject.SetActiveRecursively(false);
		
		// get the list of cameras and make sure they match the current display aspect
		ApplyAspectRatioModifications(BearGameObject);
		// Scaled before the positions are stored, so the stored positions are the scaled ones.
		ApplyAspectRatioModifications(LogoGameObject);
		ApplyAspectRatioModifications(ZennoroGameObject);
		
		// store initial start positions
		LogoStartPosition = LogoGameObject.transform.localPosition;
		ZennoroStartPosition = ZennoroGameObject.transform.localPosition;
		BearStartPosition = BearGameObject.transform.localPosition;
		
		// store initial start positions for top and bottom bg
		TopBGStartPosition = TopBG.transform.position;
		BottomBGStartPosition = BottomBG.transform.position;
		
		// put game objects into hiding
		ResetItems();
		
		// let everything stabilize then open doors
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", .15f, "ignoretimescale", true, "onupdate", "OnIntroUpdate", "oncomplete", "OnIntroDelayComplete", "easetype", iTween.EaseType.linear));
		
		MusPlyrSources = GameObject.Find("Music Player").GetComponents<AudioSource>();
		
		// The first two MusicSources slots are kept; the array needs at least
		// MusPlyrSources.Length + 2 entries.
		for(int i = 0; i < MusPlyrSources.Length; ++ i)
			MusicSources[i + 2] = MusPlyrSources[i];
		
		for(int i = 0; i < MusicSources.Length; ++ i)
		{
			MusicSources[i].ignoreListenerVolume = true;
			MusicSources[i].volume = GameState.Instance.MusicVolume;
		}
		
		MusicMgr.volume = GameState.Instance.MusicVolume;
		AudioListener.volume = GameState.Instance.SoundVolume;			
		
		F84iCadeManager.InitializeICade();
		
		
		/*
		 * RATE APP NAG SCREEN
		 */
		if(GameState.Instance.TargetLaunchCountForRate > 0)
		{
			GameState.Instance.LaunchCount++;
			if(GameState.Instance.LaunchCount >= GameState.Instance.TargetLaunchCountForRate)
			{
				GameState.Instance.TargetLaunchCountForRate = 3;
				GameState.Instance.LaunchCount = 0;
				
				
				F84RateOurApp.Show("Survival Run");
			}
			GameState.Instance.WriteSaveDataToMemCard();
		}
		
		
		// Set last, so OnEnable resets and replays the intro only on later enables.
		hasStartBeenCalled = true;
		
		GameState.Instance.CheckForNotification();
	}
	
	
	/// <summary>
	/// Reset all the items to the original location
	/// </summary>
	void ResetItems()
	{
		// move top and bottom bg up & down
		Vector3 reset = TopBGStartPosition;
		// Backgrounds move in world space, the three objects in local space, matching the
		// "islocal" moves that bring them back.
		reset.y += 7;
		TopBG.transform.position = reset;
		
		reset = BottomBGStartPosition;
		reset.y -= 7;
		BottomBG.transform.position = reset;
		
		// offset the three objects off screen
		// logo
		reset = LogoStartPosition;
		reset.y += 7;
		LogoGameObject.transform.localPosition = reset;
		
		// zennoro
		reset = ZennoroStartPosition;
		reset.x += 19;
		ZennoroGameObject.transform.localPosition = reset;
		
		// bear
		reset = BearStartPosition;
		reset.y -= 19;
		BearGameObject.transform.localPosition = reset;
	}
	
	
	/// <summary>
	/// iTween update call function
	/// </summary>
	void OnIntroUpdate(float timeScaledValue){}
	
	
	
	/// <summary>
	/// Applies the code to the game object.
	/// </summary>
	/// <param name='_object'>
	/// _object - The game object to apply the code to
	/// </param>
	void ApplyAspectRatioModifications(GameObject _object)
	{
		AspectRatioScaler[] scalers = _object.GetComponents<AspectRatioScaler>();
		
		foreach (AspectRatioScaler scaler in scalers)
		    scaler.ApplyModifications();
	}
	
	
	/// <summary>
	/// Open the doors and bring out the menu items
	/// </summary>
	void OnIntroDelayComplete()
	{
		// reveal top bg
		iTween.MoveTo(TopBG,
				iTween.Hash(
					"position", TopBGStartPosition,
					"time", .25f,
					"ignoretimescale", true,
					"easetype", iTween.EaseType.easeOutCubic,
					"oncompletetarget", gameObject,
					"oncomplete", "MoveCharacters"));
		
		// reveal bottom bg
		iTween.MoveTo(BottomBG,
				iTween.Hash(
					"position", BottomBGStartPosition,
					"time", .25f,
					"ignoretimescale", true,
					"easetype", iTween.EaseType.easeOutCubic));
	}
	
	
	/// <summary>
	/// Move the character game objects into place
	/// </summary>
	void MoveCharacters()
	{
		// bring in bear
		iTween.MoveTo(BearGameObject,
				iTween.Hash(
					"position", BearStartPosition,
					"time", .25f,
					"ignoretimescale", true,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutCubic));
		
		// bring in zennoro
		iTween.MoveTo(ZennoroGameObject,
				iTween.Hash(
					"position", ZennoroStartPosition, 
					"time", .25f,
					"ignoretimescale", true,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutCubic));
		
		// show logo
		iTween.MoveTo(LogoGameObject,
				iTween.Hash(
					"position", LogoStartPosition,
					"time", .25f,
					"ignoretimescale", true,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutCubic));
	}

	// ********************************
	// *** BUTTON EVENT ASSIGNMENTS ***
	
	/// <summary>
	/// Play the game
	/// </summary>
	public void OnPlayPressed()
	{
		uiPanelManager.BringIn("LevelSelectPanel");
	}
	
	public void OnPlayNowPressed()
	{
		Debug.Log("OnPlayPressed");
		// Game time must run again before the gameplay panel comes in.
		Time.timeScale = 1;
		MusicMgr.Play("Set1");
		MenuSource.Stop();
		
		
		uiPanelManager.BringIn("GameplayPanel");
		
		// send event
		GameState.FireEventStartNewGame();
	}
	
	public void OnAchievementsPressed()
	{
		uiPanelManager.BringIn("ObjectivesPanel");
	}
	
	// open the option menu
	public void OnOptionsPressed()
	{
		uiPanelManager.BringIn("OptionsPanel");
	}
	
	public void OnStatsPressed()
	{
		uiPanelManager.BringIn("StatsPanel");
	}

	// open the store
	public void OnStorePressed()
	{
		uiPanelManager.BringIn("StorePanel");
	}
	
	public void PlayTitleMusic()
	{
		MusicMgr.Stop();
		MenuSource.Play();
	}
	
	void OnBackPressed()
	{
		// ocassionaly game asks if something is running in background when closing when set to true
		Application.runInBackground = false;
		
		Application.Quit();
	}
	
	void OnMoreGamesPressed()
	{
		// Android shows the "coming soon" object instead of the web view.
		if(Application.platform == RuntimePlatform.Android)
		{
			MoreGames.active = false;
			ComingSoon.active = true;
		}
		else
		{
			// show View in WebView
			F84WebView.ShowURL("http://www.game-site.example/more_games.php");
		}
	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
	{
			// These buttons open level select, not a run directly.
			if(buttonValue == F84iCadeManager.iCadeState.A
				|| buttonValue == F84iCadeManager.iCadeState.B
				|| buttonValue == F84iCadeManager.iCadeState.X
				|| buttonValue == F84iCadeManager.iCadeState.Y
				|| buttonValue == F84iCadeManager.iCadeState.R1
				|| buttonValue == F84iCadeManager.iCadeState.L1
				|| buttonValue == F84iCadeManager.iCadeState.R2
				|| buttonValue == F84iCadeManager.iCadeState.L2
				)
			{
				Debug.Log("MainMenuPanel.OnControllerButonDown");
				uiPanelManager.BringIn("LevelSelectPanel");
			}
	}
	
	
	
	// ***********************
	// *** RATING APP EVENT ***
	
	private void OnRateYes()
	{
		// Target 0 stops the prompt from ever showing again.
		GameState.Instance.TargetLaunchCountForRate = 0;
		GameState.Instance.LaunchCount = 0;
		GameState.Instance.WriteSaveDataToMemCard();
		
		Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_ID");
	}
	
	private void OnRateNo()
	{
		GameState.Instance.TargetLaunchCountForRate = 0;
		GameState.Instance.LaunchCount = 0;
		GameState.Instance.WriteSaveDataToMemCard();
	}
	
	private void OnRateLater()
	{
		GameState.Instance.TargetLaunchCountForRate = 5;
		GameState.Instance.LaunchCount = 0;
		GameState.Instance.WriteSaveDataToMemCard();
	}
	
	IEnumerator IsAppOutDated()
	{
		// reset this variable
		bool AppIsOutDated = false;
		
		Debug.Log("checking version");
		
		// default desktop version and IOS
		string versionUrl = "http://updates.example/endless_runner/php/version.php";
			
		// Special bc engine not CODE
		if(GameState.NOOK)
			versionUrl = "http://game-site.example/version/nook-version.php";
		// Special version bc engine not CODE
		else if(GameState.AMAZON)
			versionUrl = "http://game-site.example/version/amazon-version.php";
		// Special URL for android browsing
		else if(Application.platform == RuntimePlatform.Android)
			versionUrl = "http://game-site.example/version/android-version.php";

		
		WWW version_get = new WWW(versionUrl);
		// Waits until the request finishes.
		yield return version_get;
		
		// A failed request counts as up to date.
		if (version_get.error != null) 
		{
			Debug.Log("Error trying to get version num");
			AppIsOutDated = false;
		}
		else
		{ 	
			Debug.Log(version_get.text);
			
			// Any text other than exactly "1.4" counts as outdated.
			if(version_get.text != "1.4")
				AppIsOutDated = true;
			else
				AppIsOutDated = false;
		}
		
		// did we determine that an update is needed
		// display a notification to update APP
		if(AppIsOutDated)
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.UpdateNote);
	}
}
