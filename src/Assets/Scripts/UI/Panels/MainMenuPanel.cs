/*
 * Plays the title screen's entry animation and sets up audio, controller input and launch-time
 * checks. Awake freezes time and starts the menu music. Start records each element's resting
 * position, pushes the elements off by fixed offsets and chains tweens: a short delay, then the
 * backgrounds, then the characters and logo, and finally a promotion. Every tween ignores time
 * scale, so it runs while time is frozen. Later re-enables reset the items and replay the slide-in
 * directly, without the delay.
 */
using UnityEngine;
using System.Collections;

public class MainMenuPanel : MonoBehaviour {
	
	public GameObject LogoGameObject;
	public GameObject ZennoroGameObject;
	public GameObject BearGameObject;
	public GameObject TopBG;
	public GameObject BottomBG;
	public GameObject MultiplayerGameObject;
	public GameObject MoreGames;
	public GameObject ComingSoon;
		
	public AudioSource[] MusicSources;
	public AudioSource[] MusPlyrSources;
	private Vector3 LogoStartPosition;
	private Vector3 ZennoroStartPosition;
	private Vector3 BearStartPosition;
	private Vector3 TopBGStartPosition;
	private Vector3 BottomBGStartPosition;
	private Vector3 MultiplayerGOStartPosition;
	
	private MusicManager MusicMgr;
	private AudioSource MenuSource;
    private bool hasStartBeenCalled = false;
	private bool showingComingSoon = false;

	void Awake()
	{
		// The menu runs paused; the paths that start a game set the time scale back to 1.
		Time.timeScale = 0.0f;		
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();

		MenuSource.playOnAwake = false;
		MenuSource.ignoreListenerVolume = true;
		// Menu music plays at half the stored music volume and ignores the listener volume, which
		// Start sets from the separate sound volume.
		MenuSource.volume = 0.5f * GameState.Instance.MusicVolume;
		MenuSource.Play();
		
		// Runs on every tenth app start (10, 20, 30 and so on); a count of 0 is excluded even
		// though 0 % 10 is 0.
		if ((GameState.Instance.AppStarts % 10 == 0) && (GameState.Instance.AppStarts != 0))
		{
			StartCoroutine("IsAppOutDated");
		}
	}
	
	void OnEnable()
	{
		showingComingSoon = false;
		ComingSoon.SetActiveRecursively(showingComingSoon);
		// No start positions are recorded before Start runs, so the reset and replay only happen
		// on a re-enable.
		if(hasStartBeenCalled)
		{
			//Re-enabled scene. 
			iTween.Stop();
			ResetItems();
			OnIntroDelayComplete();
		}
		
		SessionStats.Instance.ResetGameFlow();
		SessionStats.Instance.UpdateGameFlow(name);
		
		F84iCadeManager.buttonDown += OnControllerButtonDown;
		F84RateOurApp.RatedYes += OnRateYes;
		F84RateOurApp.RatedNo += OnRateNo;
		F84RateOurApp.RatedLater += OnRateLater;
		
		GameState.FireEventMenuEntered();
	}
	
	private void OnDisable()
	{
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		F84RateOurApp.RatedYes -= OnRateYes;
		F84RateOurApp.RatedNo -= OnRateNo;
		F84RateOurApp.RatedLater -= OnRateLater;
	}
	
	void Start () 
	{
		Camera.mainCamera.gameObject.SetActiveRecursively(false);
		
		// Scalers are applied before the start positions are read, so the slide-in returns each
		// element to its scaled position.
		ApplyAspectRatioModifications(BearGameObject);
		ApplyAspectRatioModifications(LogoGameObject);
		ApplyAspectRatioModifications(ZennoroGameObject);		
		
		LogoStartPosition = LogoGameObject.transform.localPosition;
		ZennoroStartPosition = ZennoroGameObject.transform.localPosition;
		BearStartPosition = BearGameObject.transform.localPosition;
		TopBGStartPosition = TopBG.transform.position;
		BottomBGStartPosition = BottomBG.transform.position;
		
		if(MultiplayerGameObject != null)
		{
			MultiplayerGOStartPosition = MultiplayerGameObject.transform.position;
		}
		
		ResetItems();
		// Tweens a value from 0 to 1 over 0.15 s with an empty update handler, so it only serves
		// as a delay before OnIntroDelayComplete.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.15f, "ignoretimescale", true, "onupdate", "OnIntroUpdate", "oncomplete", "OnIntroDelayComplete", "easetype", iTween.EaseType.linear));
		
		MusPlyrSources = GameObject.Find("Music Player").GetComponents<AudioSource>();
		
		for(int a = 0; a < MusPlyrSources.Length; a++)
		{
			// The music player's sources fill MusicSources from slot 2 on. The array needs at
			// least two more slots than there are such sources; slots 0 and 1 keep their inspector
			// values.
			MusicSources[a + 2] = MusPlyrSources[a];
		}
		for(int a = 0; a < MusicSources.Length; a++)
		{
			MusicSources[a].ignoreListenerVolume = true;
			MusicSources[a].volume = GameState.Instance.MusicVolume;
		}
		
		//Init music volume.
		MusicMgr.volume = GameState.Instance.MusicVolume;
		// All music sources ignore listener volume, so this sound setting does not scale music.
		AudioListener.volume = GameState.Instance.SoundVolume;
		
		F84iCadeManager.InitializeICade();
		
		//Check for rate this app.
		if(GameState.Instance.TargetLaunchCountForRate > 0)
		{
			// Counting only happens while the target is above 0. With a target of 3 the prompt
			// shows on the third counted launch, then the count resets to 0. The answer handlers
			// set the target to 0 (yes or no) or 5 (later).
			GameState.Instance.LaunchCount++;
			if(GameState.Instance.LaunchCount >= GameState.Instance.TargetLaunchCountForRate)
			{
				GameState.Instance.TargetLaunchCountForRate = 3;
				GameState.Instance.LaunchCount = 0;
				
				F84RateOurApp.Show("Survival Run");
			}
			GameState.Instance.WriteSaveDataToMemCard();
		}
		
		hasStartBeenCalled = true;
		GameState.Instance.CheckForNotification();
	}
	
	private void ResetItems()
	{
		// Offsets from the rest positions: backgrounds 7 units up and down, the multiplayer object
		// 7 right, the logo 7 up, Zennoro 19 right and the bear 19 down.
		Vector3 temp = TopBGStartPosition;
		temp.y += 7f;
		TopBG.transform.position = temp;
		temp = BottomBGStartPosition;
		temp.y -= 7f;
		BottomBG.transform.position = temp;
		
		if(MultiplayerGameObject != null)
		{
			temp = MultiplayerGOStartPosition;
			temp.x += 7f;
			MultiplayerGameObject.transform.position = temp;
		}
		
		temp = LogoStartPosition;
		temp.y += 7f;
		LogoGameObject.transform.localPosition = temp;
		temp = ZennoroStartPosition;
		temp.x += 19f;
		ZennoroGameObject.transform.localPosition = temp;
		temp = BearStartPosition;
		temp.y -= 19f;
		BearGameObject.transform.localPosition = temp;
	}
	
	void OnIntroUpdate(float t)
	{
	}
	
	private void ApplyAspectRatioModifications(GameObject _object)
	{
		AspectRatioScaler[] scalers = _object.GetComponents<AspectRatioScaler>();
		foreach(AspectRatioScaler scaler in scalers)
		{
			scaler.ApplyModifications();
		}
	}
	
	void OnIntroDelayComplete()
	{
		// Only the top background's tween has a completion callback, so MoveCharacters runs once,
		// after 0.25 s. Likewise only the bear's tween leads on to the promotion.
		iTween.MoveTo(TopBG, iTween.Hash("position", TopBGStartPosition, "time", 0.25f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "MoveCharacters"));
		iTween.MoveTo(BottomBG, iTween.Hash("position", BottomBGStartPosition, "time", 0.25f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic));
		if(MultiplayerGameObject != null)
			iTween.MoveTo(MultiplayerGameObject, iTween.Hash("position", MultiplayerGOStartPosition, "time", 0.25f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic));
	}
	
	void MoveCharacters()
	{
		iTween.MoveTo(BearGameObject, iTween.Hash("position", BearStartPosition, "time", 0.25f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "OnMoveInCharactersComplete"));
		iTween.MoveTo(ZennoroGameObject, iTween.Hash("position", ZennoroStartPosition, "time", 0.25f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
		iTween.MoveTo(LogoGameObject, iTween.Hash("position", LogoStartPosition, "time", 0.25f, "ignoretimescale", true, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
	}
	
	void OnMoveInCharactersComplete()
	{
		//Present our promotion
		F84Xplode.PresentPromotion();
	}
	
	/// <summary>
	/// Goes through level select, which sets time scale and music when a run starts;
	/// OnPlayNowPressed skips that screen and starts a run directly.
	/// </summary>
	public void OnPlayPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}
	
	public void OnPlayNowPressed()
	{
		Debug.Log("OnPlayPressed");
		Time.timeScale = 1.0f;
		MusicMgr.Play("Set1");
		MenuSource.Stop();
		UIPanelManager.instance.BringIn("GameplayPanel");
		GameState.FireEventStartNewGame();
	}
	
	public void OnAchievementsPressed()
	{
		UIPanelManager.instance.BringIn("ObjectivesPanel");
	}
	
	public void OnOptionsPressed()
	{
		UIPanelManager.instance.BringIn("OptionsPanel");
	}
	
	public void OnStatsPressed()
	{
		UIPanelManager.instance.BringIn("StatsPanel");
	}
	
	public void OnStorePressed()
	{
		UIPanelManager.instance.BringIn("StorePanel");
	}
	
	public void PlayTitleMusic()
	{
		MusicMgr.Stop();
		MenuSource.Play();
	}
	
	void OnBackPressed()
	{
		Application.runInBackground = false;
		Application.Quit();
	}
	
	void OnMoreGamesPressed()
	{
		F84Xplode.PresentPromotion();
	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
	{
		if(buttonValue == F84iCadeManager.iCadeState.B1 ||
			buttonValue == F84iCadeManager.iCadeState.B2 ||
			buttonValue == F84iCadeManager.iCadeState.B3 ||
			buttonValue == F84iCadeManager.iCadeState.B4 ||
			buttonValue == F84iCadeManager.iCadeState.B5 ||
			buttonValue == F84iCadeManager.iCadeState.B6 ||
			buttonValue == F84iCadeManager.iCadeState.B7 ||
			buttonValue == F84iCadeManager.iCadeState.B8)
		{
			Debug.Log("MainMenuPanel.OnControllerButonDown");
			UIPanelManager.instance.BringIn("LevelSelectPanel");
		}
	}
	
	/// <summary>
	/// Yes and No both set the target to 0, which stops the launch counting in Start; Yes also
	/// opens the store review page.
	/// </summary>
	private void OnRateYes()
	{
		GameState.Instance.TargetLaunchCountForRate = 0;
		GameState.Instance.LaunchCount = 0;
		GameState.Instance.WriteSaveDataToMemCard();
		
		Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID");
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
	
	private IEnumerator IsAppOutDated()
	{
		bool AppIsOutDated = false;
		Debug.Log("checking version");
		
		string versionUrl = "http://studio.example/endless_runner/php/survival-run-version.php";
		// The URL is chosen in this order: NOOK, then AMAZON, then Android, with the default kept
		// for other platforms.
		if(GameState.NOOK)
		{
			versionUrl = "http://updates.example/version/nook-version.php";
		}
		else if(GameState.AMAZON)
		{
			versionUrl = "http://updates.example/version/amazon-version.php";
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			versionUrl = "http://updates.example/version/android-version.php";
		}
		
		WWW version_get = new WWW(versionUrl);
		yield return version_get;
		// A failed request counts as up to date. Any reply text that is not exactly the expected
		// version string marks the app as outdated and shows the update notification.
		if (version_get.error != null){
			Debug.Log("Error trying to get version num");
			AppIsOutDated = false;
		}
		else {
			Debug.Log(version_get.text);
			if(version_get.text != "1.4")
			{ 
				AppIsOutDated = true;
			}
			else {					
				AppIsOutDated = false;
			}
		}
		if( AppIsOutDated == true){
			///display new version available sprite in game here
			GameState.Instance.DisplayInGameNotification(GameState.GameNotification.UpdateNote);
			
		}
		
	}
}
