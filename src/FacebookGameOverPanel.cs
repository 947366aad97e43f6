/*
 * Shows the end-of-run summary when the panel is enabled, and saves the run into the shared
 * GameState. OnEnable records the high score, total score and achievement progress, then adds the
 * run distance to the level meter and counts how many levels were gained. BeginMeterMove and
 * OnMeterMoveComplete then chain one tween per gained level, and OnMeterMoveUpdate moves the
 * marker along the hill path. Start must run before OnEnable does real work, because it sets
 * gameState and saves the initial button positions.
 */
using System;
using UnityEngine;

public class FacebookGameOverPanel : MonoBehaviour
{
    public UIPanelManager uiPanelManager;

    public SpriteText CurrentScoreText;
    public SpriteText CurrentDistanceText;
    public SpriteText NextLevelDistanceText;
    public SpriteText LevelText;
    public SpriteText CurrentCoinsText;
    public SpriteText TotalCoinsText;
    public GameObject ZennoroGameObject;
    public GameObject LevelMeterMask;
    public GameObject GreenHillGameObject;
    public iTweenPath HillPath;
    public AudioSource PanelSource;
    public AudioSource GameSource;
    public MusicManager MusicMgr;
    public ParticleSystem MeterParticles;
    public GameObject GameCenterButton;
    public GameObject TwitterButton;
    public AudioMenuMusicLoop MenuMusicLoop;
    public FacebookMainMenuPanel mainMenuPanel;

    /// <summary>
    /// Static, so the hill path is sampled once and shared by every instance; OnEnable fills it
    /// only while it is still null.
    /// </summary>
    public static Vector3[] PathPoints;
    public static Vector3[] LocalPathPoints;

	private GameState gameState;

    private int levelCounter;
    private int startingLevel;
    /// <summary>
    /// fromT, toT and finalT are fractions of one level's distance, from 0 to 1, which the meter
    /// tween animates between.
    /// </summary>
    private float fromT;
    private float toT;
    private float finalT;

	/// <summary>
	/// Goal distance of the level the meter is showing, used to turn a tween fraction into metres
	/// left.
	/// </summary>
	private long currentGoalDistance;
	private bool achievedHighScore;
	public AudioClip SfxLevelUp;
	public AudioClip SfxMeterIncrement;
	public AudioClip[] VoRecapGood;
	public AudioClip[] VoRecapBad;
	public AudioSource VoRecapSource;

    /// <summary>
    /// Set only on a new high score; VoRecap reads it to choose the good voice line.
    /// </summary>
    public bool bSndGoodJob;
	
	/// <summary>
	/// Captured in Start so the Game Center and Twitter buttons can be put back after being moved
	/// off screen.
	/// </summary>
	private Vector3 GameCenterInitialPosition;
	private Vector3 TwitterInitialPosition;
	
    /// <summary>
    /// Unsubscribing an event that was never subscribed is a no-op, so OnDisable stays correct
    /// after the early return below.
    /// </summary>
    void OnEnable()
    {
	    F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;
		
        // hack to work around Unity bug where 
        // scripts on objects are not initialized until AFTER they are
        // enabled.
        if (PathPoints == null)
        {
            // Awake is called by hand so the named path is registered before GetPath looks it up.
            HillPath.Awake();
            PathPoints = iTweenPath.GetPath(HillPath.pathName);
            Matrix4x4 worldToLocal = GreenHillGameObject.transform.worldToLocalMatrix;
            LocalPathPoints = new Vector3[PathPoints.Length];
            for (int i = 0; i < LocalPathPoints.Length; i++)
            {
                LocalPathPoints[i] = worldToLocal.MultiplyPoint3x4(PathPoints[i]);
            }
        }

        //do not run on the first pass
        //happens when panel is disabled on start to allow scrits to compute
        if (gameState == null)
        {
            // On the first enable Start has not run yet, so gameState is null and nothing about
            // the run is shown or saved.
            return;
        }

        Debug.Log("GameOverPanel.OnEnable()");
        bSndGoodJob = false;
        
        VoRecapSource = gameObject.AddComponent<AudioSource>();

        // write score to game state
        // and if it is higher than the top score,
        // save it to the leaderboards
        long score = gameState.CurrentScore;

        if (score > gameState.HighestScore)
        {
            gameState.HighestScore = score;
			F84GameCenterBinding.ReportScore("com.f84games.survivalrun.highscores", gameState.HighestScore);
            bSndGoodJob = true;
			achievedHighScore = true;
        }
		else
		{
			achievedHighScore = false;
		}
        // Every run's score is added, even when no new high score is set.
        gameState.TotalScore += score;

        // if the user had achieved XXXm points over all runs
        // the game center achievement will be unlocked
        if(gameState.TotalScore > 100000000)
        {
			// Above 100,000,000 the first achievement is full and the second gets partial
			// progress. Example: a total of 250,000,000 reports TotalScore1 at 0.5.
			F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.TotalScore0", 1.0f);
            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.TotalScore0, true);

            if(gameState.TotalScore > 500000000)
            {
				F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.TotalScore1", 1.0f);
                GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.TotalScore1, true);
            }
            else
            {
                float totalScorePercent = (float)gameState.TotalScore / 500000000;
                if(totalScorePercent > 1.0f)
                {
                    totalScorePercent = 1;
                }
				F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.TotalScore1", totalScorePercent);
            }
        }
		// otherwise compute a percentage
		// and update the percentage
		// to center on the TotalScore0 Objective
        else
        {
            // Below the first threshold, progress is the fraction of 100,000,000. Example:
            // 40,000,000 reports 0.4.
            float totalScorePercent = (float)gameState.TotalScore / 100000000;
            if(totalScorePercent > 1.0f)
            {
                totalScorePercent = 1;
            }
			F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.TotalScore0", totalScorePercent);
        }
        CurrentScoreText.Text = score.ToString("n0");
        CurrentDistanceText.Text = gameState.CurrentDistance.ToString("n0") + " m";
        string levelString = gameState.CurrentLevel.ToString();
        if (gameState.CurrentLevel == 75)
        {
            levelString += " MAX";
        }
        LevelText.Text = levelString;
        CurrentCoinsText.Text = gameState.CurrentCoins.ToString("n0");
        TotalCoinsText.Text = gameState.Coins.ToString("n0");

        // The meter mask and the hill are both put on the "Mask" layer, and the layer is looked up
        // by name at runtime.
        LevelMeterMask.SetActiveRecursively(true);
        int maskLayer = LayerMask.NameToLayer("Mask");
        LevelMeterMask.layer = maskLayer;
        GreenHillGameObject.layer = maskLayer;

        // Level goal is n^3 + 500n. Example: level 10 needs 1000 + 5000 = 6000 m.
        long levelDistance = (gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel) + 500 * gameState.CurrentLevel;
        currentGoalDistance = levelDistance;
        // fromT must be read before the run distance is added below, so the tween starts where the
        // meter stood before this run.
        fromT = (float)gameState.DistanceInCurrentLevel / (float)levelDistance;
        NextLevelDistanceText.Text = (levelDistance - gameState.DistanceInCurrentLevel).ToString() + " m";

        gameState.DistanceInCurrentLevel += gameState.CurrentDistance;

        startingLevel = gameState.CurrentLevel;
        levelCounter = 0;
        // Carries distance over level by level and stops at level 75. Example: level 10 with 4500
        // m stored and a 3000 m run gives 7500, which is at least 6000, so the level becomes 11
        // with 1500 m left over (goal 6831). That leaves levelCounter 1, fromT 0.75 and finalT
        // about 0.22.
        while (gameState.DistanceInCurrentLevel >= levelDistance && gameState.CurrentLevel < 75)
        {
            gameState.DistanceInCurrentLevel -= levelDistance;
            gameState.CurrentLevel += 1;
            levelCounter++;

            // calculate level distance, n^3 + 500n
            levelDistance = (gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel) + 500 * gameState.CurrentLevel;
        }

        // final t for gryll's heading
        finalT = (float)gameState.DistanceInCurrentLevel / (float)levelDistance;
        // After a level-up the first tween has to fill the meter up to 1. finalT is used only by
        // the last tween in the chain.
        if (levelCounter > 0)
        {
            toT = 1;
        }
        else
        {
            toT = finalT;
        }

        // VoRecap needs fromT and finalT, so it must run after both are set.
        VoRecap();

        // At level 75 there is no meter animation. The marker is put at a fixed position and the
        // distance text is cleared.
        if (gameState.CurrentLevel == 75)
		{
	        ZennoroGameObject.transform.localPosition = new Vector3(-1.745866f, -1.90726f, -0.5f);
            NextLevelDistanceText.Text = String.Empty;
            LevelText.Text = 75.ToString() + " MAX";
        }
        else
        {
            BeginMeterMove();
        }

        // These handlers are subscribed only after a real run and are removed in OnDisable.
        F84iCadeManager.buttonDown += OnControllerButtonDown;
		
		F84Twitter.TweetDone += OnTweetDone;
		F84Twitter.TweetCancelled += OnTweetCancelled;
		
		if(F84GameCenterBinding.isPlayerAuthenticated)
		{
			GameCenterButton.transform.localPosition = GameCenterInitialPosition;
			GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
		}
		else
		{
			// A button is hidden by moving it far from its saved position; the positions saved in
			// Start are used to put it back.
			GameCenterButton.transform.localPosition = new Vector3(10000, 10000, 10000);
		}
		
		if(F84Twitter.IsTwitterAvailable())
		{
			TwitterButton.transform.localPosition = TwitterInitialPosition;
		}
		else
		{
			TwitterButton.transform.localPosition = new Vector3(10000, 10000, 10000);
		}
		
		SessionStats.Instance.UpdateGameFlow(name);
		SessionStats.Instance.OnRunEnd();

        //store gamestate after run 
        Debug.Log("GameOverPanel::OnEnable complete");
        // Saves only after the score, level and distance changes above have been applied.
        GameState.Instance.WriteSaveDataToMemCard();

        //Good Idea to run garbage collection at the end of level, so it doesnt interfere with GamePlayPanel
        GC.Collect();
    }
	
	void OnDisable()
	{
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		
		F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;
		
		F84Twitter.TweetDone -= OnTweetDone;
		F84Twitter.TweetCancelled -= OnTweetCancelled;
	}
	
	/// <summary>
	/// Fires if the player signs in while the panel is open, and shows the button that OnEnable
	/// hid.
	/// </summary>
	void OnGameCenterAuthenticated()
	{
		GameCenterButton.transform.localPosition = GameCenterInitialPosition;
		GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
	}
	
	void OnGameCenterPressed()
	{
		F84GameCenterBinding.ShowLeaderboard();
	}

    void Start()
    {
        gameState = GameState.Instance;
		
		GameCenterInitialPosition = GameCenterButton.transform.localPosition;
		TwitterInitialPosition = TwitterButton.transform.localPosition;
		
        // OnGameOver is subscribed here and never unsubscribed in this class.
        GameState.GameOver += OnGameOver;
    }

    public void OnGameOver()
    {
        GameState.Instance.TotalGames++;
        PanelSource = gameObject.GetComponent<AudioSource>();
        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
        MusicMgr.Stop();
        PanelSource.playOnAwake = false;
        // Panel music plays at 40% of the player's music volume, after the gameplay music is
        // stopped.
        PanelSource.volume = 0.4f * gameState.MusicVolume;
        PanelSource.Play();
    }

    void BeginMeterMove()
    {
        // Tweens a float at speed 0.5 with timescale ignored. iTween calls the named methods on
        // this object by message each frame and at the end.
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", fromT,
                "to", toT,
                "speed", 0.5f,
                "ignoretimescale", true,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnMeterMoveUpdate",
                "oncomplete", "OnMeterMoveComplete"));
    }

    private void OnMeterMoveUpdate(float t)
    {
        // t is mapped along the world-space hill path points. The scaler is reapplied after every
        // move.
        ZennoroGameObject.transform.position = iTween.PointOnPath(PathPoints, t);
        AspectRatioScaler ratioScaler = (AspectRatioScaler)ZennoroGameObject.GetComponent(typeof(AspectRatioScaler));
        if (ratioScaler)
        {
            ratioScaler.ApplyModifications();
        }

        // Remaining metres are computed from the tween fraction. Example: a goal of 6000 at t =
        // 0.75 shows 1500 m.
        NextLevelDistanceText.Text = ((int)(currentGoalDistance - (t * (float)currentGoalDistance))).ToString() + " m";

        AudioMgr.Instance.PlayAtVolume(SfxMeterIncrement, 0.2f);
    }

    private void OnMeterMoveComplete()
    {
        // Each completed tween that still has levels left restarts from 0, raises the displayed
        // level and recomputes the goal for that level.
        if (levelCounter > 0)
        {
            levelCounter--;
            fromT = 0;

            AudioMgr.Instance.PlayAtVolume(SfxLevelUp, 1f);

            // clamp the end of the run to the level before the
            // distance garnered
            if (levelCounter == 0)
            {
                // Only the last tween stops at finalT, the leftover distance inside the new level.
                toT = finalT;
            }
            else
            {
                toT = 1;
            }

            // increment level for display
            startingLevel++;
            string levelString = startingLevel.ToString();
            LevelText.Text = levelString;

            // calculate the next goal distance
            long levelDistance = (startingLevel * startingLevel * startingLevel) + 500 * startingLevel;
            currentGoalDistance = levelDistance;

            BeginMeterMove();
        }
        else
        {
            // When the meter settles, the text shows the real remaining distance from GameState
            // instead of the tweened estimate.
            NextLevelDistanceText.Text = (currentGoalDistance - gameState.DistanceInCurrentLevel).ToString() + " m";

            // The Twitter prompt is shown only for a new high score, not on Android, and only when
            // Twitter is available.
            if (achievedHighScore && Application.platform != RuntimePlatform.Android && F84Twitter.IsTwitterAvailable())
            {
                GameState.Instance.DisplayInGameNotification(GameState.GameNotification.TwitterNote);
            }
        }
    }

    //Having a different voice for Recap when player achieves new high score
    private void VoRecap()
    {
        // With a high score, a good clip plays on a coin flip. A meter gain below 0.1 of a level
        // plays a bad clip every time; otherwise a good clip plays half the time.
        VoRecapSource.playOnAwake = false;
        if (bSndGoodJob)
        {
            float goodBad = UnityEngine.Random.Range(0.0f, 1.0f);
            if (goodBad >= 0.5f)
            {
                VoRecapSource.clip = VoRecapGood[UnityEngine.Random.Range(0, VoRecapGood.Length)];
                VoRecapSource.Play();
            }
        }

        //if the level meter barely moved, play low score voice over
        else if (finalT - fromT < 0.1f)
        {
            VoRecapSource.clip = VoRecapBad[UnityEngine.Random.Range(0, VoRecapBad.Length)];
            VoRecapSource.Play();
        }
        else
        {
            float goodBad = UnityEngine.Random.Range(0.0f, 1.0f);
            if (goodBad >= 0.5f)
            {
                VoRecapSource.clip = VoRecapGood[UnityEngine.Random.Range(0, VoRecapGood.Length)];
                VoRecapSource.Play();
            }
        }
    }
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
	{
		// Any of buttons A to H starts a new run: the gameplay panel is brought in and the main
		// menu's play action runs.
		if (buttonValue == F84iCadeManager.iCadeState.ButtonA || buttonValue == F84iCadeManager.iCadeState.ButtonB || buttonValue == F84iCadeManager.iCadeState.ButtonC || buttonValue == F84iCadeManager.iCadeState.ButtonD ||
			buttonValue == F84iCadeManager.iCadeState.ButtonE || buttonValue == F84iCadeManager.iCadeState.ButtonF || buttonValue == F84iCadeManager.iCadeState.ButtonG || buttonValue == F84iCadeManager.iCadeState.ButtonH)
		{
			Debug.Log("GameOverPanel.OnControllerButtonDown");
			uiPanelManager.BringIn("GameplayPanel");
			mainMenuPanel.OnPlayNowPressed();
		}
	}

	private void OnTwitterPressed()
	{
        // The tweet text uses the current run's score with thousands separators.
        string tweetString = "I just scored " + gameState.CurrentScore.ToString("n0") + " points in @ExampleTrailApp with @Team_ExampleHost. https://link.example/abc";
		F84Twitter.ShowTweetSheet(tweetString);
	}
	
	/// <summary>
	/// Only a finished tweet is counted in session stats; a cancelled one is just logged.
	/// </summary>
	private void OnTweetDone()
	{
		Debug.Log("OnTweetDone");
		SessionStats.Instance.OnTweetDone();
	}
	
	private void OnTweetCancelled()
	{
		Debug.Log("OnTweetCancelled");
	}

    /// <summary>
    /// Leaving the summary by this route also restarts the menu music loop.
    /// </summary>
    private void OnBackPressed()
    {
        uiPanelManager.BringIn("LevelSelectPanel");
        MenuMusicLoop.PlayMenuMusic();
    }
	
	/// <summary>
	/// Opens the coin panel through the static manager instance, not the assigned uiPanelManager
	/// field.
	/// </summary>
	private void OnFreeCoinsPressed()
	{
		UIPanelManager.instance.BringIn("MoreCoinsPanel");
		MenuMusicLoop.PlayMenuMusic();
	}

    private void OnStorePressed()
    {
    }
}
