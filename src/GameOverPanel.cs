/*
 * Runs the end-of-run results screen. Start caches the shared game state and hooks the game-over
 * event, which plays the panel's sound. Each later enable folds the run's score into the best and
 * total scores and reports leaderboard and achievement progress. It then fills the texts, turns
 * run distance into level-ups and animates a marker along a hill path. OnMeterMoveComplete chains
 * further tweens until every gained level has been shown, and OnDisable removes the event handlers
 * that OnEnable added.
 */
using System;
using UnityEngine;

public class GameOverPanel : MonoBehaviour
{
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
    /// <summary>
    /// Shared by all instances and built once, on the first enable: the hill path in world space,
    /// and the same points in the hill object's local space.
    /// </summary>
    public static Vector3[] PathPoints;
    public static Vector3[] LocalPathPoints;
    public AudioSource PanelSource;
    public AudioSource GameSource;
    public MusicManager MusicMgr;
    public ParticleSystem MeterParticles;
    public GameObject GameCenterButton;
    public GameObject TwitterButton;
    public AudioMenuMusicLoop MenuMusicLoop;
    /// <summary>
    /// Null until Start runs. Unity calls OnEnable before Start on first activation, so that first
    /// enable skips all results work.
    /// </summary>
    private GameState gameState;
    /// <summary>
    /// Levels gained this run that the meter still has to animate; OnMeterMoveComplete counts it
    /// down.
    /// </summary>
    private int levelCounter;
    /// <summary>
    /// Level the meter animation currently shows, stepped up once per completed fill.
    /// </summary>
    private int startingLevel;
    /// <summary>
    /// Meter fractions from 0 to 1 of a level goal: the start and end of the current tween, and the
    /// fill left over after the last level-up.
    /// </summary>
    private float fromT;
    private float toT;
    private float finalT;
    /// <summary>
    /// Goal of the level being animated, used to turn the tween fraction into metres remaining.
    /// </summary>
    private long currentGoalDistance;
    private bool achievedHighScore;
    public AudioClip SfxLevelUp;
    public AudioClip SfxMeterIncrement;
    public AudioClip[] VoRecapGood;
    public AudioClip[] VoRecapBad;
    public AudioSource VoRecapSource;
    public bool bSndGoodJob;
    private Vector3 GameCenterInitialPosition;
    /// <summary>
    /// Captured in Start so the tweet button can be put back after being moved off screen.
    /// </summary>
    private Vector3 TwitterInitialPosition;
        
	public MainMenuPanel mainMenuPanel;

    void OnEnable()
    {
        F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;

        if (PathPoints == null)
        {
            // The path object's Awake is invoked by hand before the path is looked up by name.
            HillPath.Awake();
            PathPoints = iTweenPath.GetPath(HillPath.pathName);

            // Build local points
            LocalPathPoints = new Vector3[PathPoints.Length];
            // MultiplyPoint3x4 applies the hill's world-to-local transform, giving each path point
            // in the hill's own space.
            Matrix4x4 worldToLocal = GreenHillGameObject.transform.worldToLocalMatrix;
            for (int i = 0; i < LocalPathPoints.Length; ++i)
                LocalPathPoints[i] = worldToLocal.MultiplyPoint3x4(PathPoints[i]);
        }

        // Only enables that happen after Start has set gameState process a finished run.
        if (gameState != null)
        {
            Debug.Log("GameOverPanel.OnEnable()");
            bSndGoodJob = false;
            // A new AudioSource is added for the voice clip that VoRecap picks below.
            VoRecapSource = gameObject.AddComponent<AudioSource>();

            // Calculate score and distance
            long currentScore = gameState.CurrentScore;
            // A new best sets the flags read later: bSndGoodJob by VoRecap, and achievedHighScore
            // by OnMeterMoveComplete.
            if (currentScore > gameState.HighestScore)
            {
                gameState.HighestScore = currentScore;
                F84GameCenterBinding.ReportScore("com.lanvadex.survivalrun.highscores", gameState.HighestScore);
                
                F84GooglePlayGameServices.ReportLeaderboardScore("YOUR_GPGS_LEADERBOARD_HIGH_SCORES_ID", gameState.HighestScore);
                bSndGoodJob = true;
                achievedHighScore = true;
            }
            else
            {
                achievedHighScore = false;
            }
            gameState.TotalScore += currentScore;

            //Report the aggregate to Achievements
            if (gameState.TotalScore > 100000000)
            {
                F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.TotalScore0", 1);
                F84GooglePlayGameServices.ReportAchievement("YOUR_GPGS_ACHIEVEMENT_TOTAL_SCORE_0_ID", 1);
                GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.TotalScore0, true);

                if (gameState.TotalScore > 500000000)
                {
					F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.TotalScore1", 1);
                    F84GooglePlayGameServices.ReportAchievement("YOUR_GPGS_ACHIEVEMENT_TOTAL_SCORE_1_ID", 1);
                    GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.TotalScore1, true);
                }
                else
                {
                    float achievementProgressT = gameState.TotalScore / (500000000.0f);
                    if (achievementProgressT > 1)
                    {
                        achievementProgressT = 1;
                    }
                            
                    F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.TotalScore1", achievementProgressT);
                    F84GooglePlayGameServices.ReportAchievement("YOUR_GPGS_ACHIEVEMENT_TOTAL_SCORE_1_ID", achievementProgressT);
                }
            } else {
                float achievementProgressT = gameState.TotalScore / (100000000.0f);
                if (achievementProgressT > 1)
                {
                    achievementProgressT = 1;
                }

                F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.TotalScore0", achievementProgressT);
                F84GooglePlayGameServices.ReportAchievement("YOUR_GPGS_ACHIEVEMENT_TOTAL_SCORE_0_ID", achievementProgressT);
            }
            
            // The "n0" format adds group separators and no decimals.
            CurrentScoreText.Text = currentScore.ToString("n0");
            CurrentDistanceText.Text = gameState.CurrentDistance.ToString("n0") + " m";
            string currentLevelTxt = gameState.CurrentLevel.ToString();
            // 75 is the level cap, the same bound the level loop below uses.
            if (gameState.CurrentLevel == 75)
                currentLevelTxt += " MAX";
            LevelText.Text = currentLevelTxt;
            
            CurrentCoinsText.Text = gameState.CurrentCoins.ToString("n0");
            TotalCoinsText.Text = gameState.Coins.ToString("n0");
            
            // Calculate new level and distance remaining
            LevelMeterMask.SetActiveRecursively(true);
            int maskLayer = LayerMask.NameToLayer("Mask");
            LevelMeterMask.layer = maskLayer;
            GreenHillGameObject.layer = maskLayer;
            // A level's goal is L³ + 500·L metres, so level 10 needs 1,000 + 5,000 = 6,000.
            long currentGoalDist = gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel + 500 * gameState.CurrentLevel;
            currentGoalDistance = currentGoalDist;
            // Fraction already filled before this run's distance is added; it is where the tween
            // starts.
            fromT = (float)gameState.DistanceInCurrentLevel / (float)currentGoalDist;
            NextLevelDistanceText.Text = (currentGoalDist - gameState.DistanceInCurrentLevel).ToString() + " m";
            // The run distance is added, then whole goals are removed one level at a time. At
            // level 10 with 3,000 stored and a 4,000 m run, fromT is 0.5. The total of 7,000
            // passes 6,000, leaving 1,000 at level 11, whose goal is 6,831, so levelCounter is 1
            // and finalT is about 0.146.
            gameState.DistanceInCurrentLevel += gameState.CurrentDistance;
            startingLevel = gameState.CurrentLevel;
            levelCounter = 0;
            // Stops at level 75 even if distance remains, so the leftover stays stored at the cap.
            while (gameState.DistanceInCurrentLevel >= currentGoalDist && gameState.CurrentLevel < 75)
            {
                gameState.DistanceInCurrentLevel -= currentGoalDist;
                gameState.CurrentLevel += 1;
                levelCounter += 1;
                currentGoalDist = gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel + 500 * gameState.CurrentLevel;
            }
            finalT = (float)gameState.DistanceInCurrentLevel / (float)currentGoalDist;
            // With a level-up, the first tween fills to the end, and later fills come from
            // OnMeterMoveComplete.
            if (levelCounter > 0)
                toT = 1.0f;
            else
                toT = finalT;
            // Must run after fromT, finalT and levelCounter are set, because it picks the clip
            // from them.
            VoRecap();
            
            // At the cap no tween starts: the marker goes to a fixed spot, the remaining text is
            // cleared and the " MAX" label is replaced with a localized one.
            if (gameState.CurrentLevel == 75)
            {
                ZennoroGameObject.transform.localPosition = new Vector3(-1.745866f, -1.907260f, -0.5f);
                NextLevelDistanceText.Text = String.Empty;
                LevelText.Text = 75.ToString()+" "+Localization.instance.Get("Generic.Max");
            }
            else
            {
                BeginMeterMove();
            }            
            
            // These handlers are removed again in OnDisable.
            F84iCadeManager.buttonDown += OnControllerButtonDown;
            F84Twitter.TweetDone += OnTweetDone;
            F84Twitter.TweetCancelled += OnTweetCancelled;

            if (F84Twitter.IsTwitterAvailable())
            {
                TwitterButton.transform.localPosition = TwitterInitialPosition;
            }
            else
            {
                // The button is moved far off screen rather than deactivated; the position stored
                // in Start brings it back.
                TwitterButton.transform.localPosition = new Vector3(10000, 10000, 10000);
            }
            
            SessionStats.Instance.UpdateGameFlow(name);
            SessionStats.Instance.OnRunEnd();
            Debug.Log("GameOverPanel::OnEnable complete");
            
            // Saved after all the score, level and distance changes above.
            GameState.Instance.WriteSaveDataToMemCard();
        
       	    GC.Collect();
        }
    }

    void OnDisable()
    {
        // Removing a handler that was never added, as with these on the first enable, does nothing
        // for C# events.
        F84iCadeManager.buttonDown -= OnControllerButtonDown;
        F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;

        F84Twitter.TweetDone -= OnTweetDone;
        F84Twitter.TweetCancelled -= OnTweetCancelled;
    }

    void OnGameCenterAuthenticated()
    {
    }
    
    void OnGameCenterPressed()
    {
        F84GameCenterBinding.ShowLeaderboard();
    }

    void Start()
    {
        // Runs after the first OnEnable, so the results branch there only takes effect on later
        // activations.
        gameState = GameState.Instance;
        TwitterInitialPosition = TwitterButton.transform.localPosition;
        
        GameState.GameOver += OnGameOver;
    }

    /// <summary>
    /// Counts the game, stops the MusicManager found on the object tagged AudioListener, and plays
    /// the panel's own source at 0.4 times the saved music volume.
    /// </summary>
    public void OnGameOver()
    {
        GameState.Instance.TotalGames++;
        PanelSource = gameObject.GetComponent<AudioSource>();
        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
        MusicMgr.Stop();

        PanelSource.playOnAwake = false;
        PanelSource.volume = .4f * gameState.MusicVolume;
        PanelSource.Play();
    }

    void BeginMeterMove()
    {
        // iTween passes values to OnMeterMoveUpdate and calls OnMeterMoveComplete by name, so
        // those method names must not change. ignoretimescale keeps the tween running when the
        // time scale is zero.
        iTween.ValueTo(gameObject, iTween.Hash("from", fromT, "to", toT, "speed", .5f, "ignoretimescale", true,
                                               "easetype", iTween.EaseType.linear,
                                               "onupdate", "OnMeterMoveUpdate",
                                               "oncomplete", "OnMeterMoveComplete"));
    }

    void OnMeterMoveUpdate(float t)
    {
        // The fraction maps to a point along the world-space hill path.
        ZennoroGameObject.transform.position = iTween.PointOnPath(PathPoints, t);
        AspectRatioScaler zennoroAspect = (AspectRatioScaler)ZennoroGameObject.GetComponent(typeof(AspectRatioScaler));
        if (zennoroAspect)
            zennoroAspect.ApplyModifications();
        // Remaining metres are the goal minus the filled share, so a goal of 6,000 at t 0.5 shows
        // 3,000 m.
        NextLevelDistanceText.Text = ((int)(currentGoalDistance - t * currentGoalDistance)).ToString() + " m";
        // Plays on every update, giving a ticking sound while the meter moves.
        AudioMgr.Instance.PlayAtVolume(SfxMeterIncrement, .2f);
    }

    void OnMeterMoveComplete()
    {
        // Each pass uses up one gained level: the meter restarts at 0 and fills fully again, or
        // only up to finalT on the last level.
        if (levelCounter > 0)
        {
            levelCounter--;
            fromT = 0;
            AudioMgr.Instance.PlayAtVolume(SfxLevelUp, 1);
            if (levelCounter == 0)
                toT = finalT;
            else
                toT = 1;
            startingLevel++;
            string currentLevelTxt = startingLevel.ToString();
            LevelText.Text = currentLevelTxt;
            // Same goal formula as in OnEnable; the two must stay in step.
            currentGoalDistance = startingLevel * startingLevel * startingLevel + 500 * startingLevel;
            BeginMeterMove();
        }
        else
        {
            // currentGoalDistance now belongs to the final level, so this shows the exact metres
            // left rather than the tweened value.
            NextLevelDistanceText.Text = (currentGoalDistance - gameState.DistanceInCurrentLevel).ToString() + " m";
            if (achievedHighScore)
            {
                // The tweet suggestion after a new best is skipped on Android and whenever
                // tweeting is unavailable.
                if (Application.platform != RuntimePlatform.Android && F84Twitter.IsTwitterAvailable())
                {
                    GameState.Instance.DisplayInGameNotification(GameState.GameNotification.TwitterNote);
                }
            }
        }
    }

    void VoRecap()
    {
        VoRecapSource.playOnAwake = false;
        
        // A new best gives a 50% chance of a good clip. No level-up and less than a tenth of a
        // level gained always gives a bad clip; for example, fromT 0.50 and finalT 0.55. Otherwise
        // there is a 50% chance of a good clip.
        if (bSndGoodJob)
        {
            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            if (rand >= .5)
            {
                // Random.Range with int bounds excludes the maximum, so the index is valid as long
                // as the array is not empty.
                VoRecapSource.clip = VoRecapGood[UnityEngine.Random.Range(0, VoRecapGood.Length)];
                VoRecapSource.Play();
            }
        }
        else if (levelCounter == 0 && finalT - fromT < .1)
        {
            VoRecapSource.clip = VoRecapBad[UnityEngine.Random.Range(0, VoRecapBad.Length)];
            VoRecapSource.Play();
        }
        else
        {
            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            if (rand >= .5)
            {
                VoRecapSource.clip = VoRecapGood[UnityEngine.Random.Range(0, VoRecapGood.Length)];
                VoRecapSource.Play();
            }
        }
    }

    void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
    {
        // Any listed controller button starts a new run straight from the results screen.
        if (buttonValue == F84iCadeManager.iCadeState.iCadeAState || buttonValue == F84iCadeManager.iCadeState.iCadeTeamLogoState 
            || buttonValue == F84iCadeManager.iCadeState.iCadeUpdown || buttonValue == F84iCadeManager.iCadeState.iCadeDownDown 
            || buttonValue == F84iCadeManager.iCadeState.iCadeLeftDown || buttonValue == F84iCadeManager.iCadeState.iCadeRightDown
            || buttonValue == F84iCadeManager.iCadeState.iCadeSelectState || buttonValue == F84iCadeManager.iCadeState.iCadeStartState)
        {
            Debug.Log("GameOverPanel.OnControllerButtonDown");
            UIPanelManager.instance.BringIn("GameplayPanel");
            mainMenuPanel.OnPlayNowPressed();
        }
    }

    void OnTwitterPressed()
    {
        // The tweet text carries this run's score with group separators.
        string score = gameState.CurrentScore.ToString("n0");
        string tweet = "I just scored " + score + " points in @OutdoorDashApp with @TeamExplorerHost. http://promo.example/get";
        F84Twitter.ShowTweetSheet(tweet);
    }

    void OnTweetDone()
    {
        Debug.Log("OnTweetDone");
        // Only completed tweets are recorded in session stats; cancelled ones are just logged.
        SessionStats.Instance.OnTweetDone();
    }

    void OnTweetCancelled()
    {
        Debug.Log("OnTweetCancelled");
    }

    /// <summary>
    /// Each way out of this screen restarts the menu music; going back also presents a promotion.
    /// </summary>
    void OnBackPressed()
    {
        UIPanelManager.instance.BringIn("LevelSelectPanel");
        MenuMusicLoop.PlayMenuMusic();
        
        F84Xplode.PresentPromotion();
    }

    void OnFreeCoinsPressed()
    {
        UIPanelManager.instance.BringIn("MoreCoinsPanel");
        MenuMusicLoop.PlayMenuMusic();
    }

    void OnStorePressed()
    {
        UIPanelManager.instance.BringIn("StorePanel");
        MenuMusicLoop.PlayMenuMusic();
    }
}
