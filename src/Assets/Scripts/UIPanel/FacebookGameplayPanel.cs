/*
 * Drives the in-run HUD. It turns static events from the coin, power-up, world, player, chopper
 * and controller classes into coin counts, score, meter fill, tutorial slides, icons and short
 * messages; it subscribes in OnEnable and unsubscribes in OnDisable. Coins go through
 * AddCoinCount, which applies the current multipliers, adds coins and score to the shared
 * GameState, and advances a radial meter whose fill is the normalizedTime of a frozen mask
 * animation. Update raises the distance-based coin multiplier and refreshes the score text about
 * fifteen times a second. Start must run before a run begins, because it caches GameState, the
 * mask animation state and the initial positions that OnStartNewGame, ResetMeter and the distance
 * marker rely on. Pausing stops time and audio; resuming restores audio at once but restores time
 * only after a three-step countdown, and OnGameOver folds the run's totals into saved stats and
 * achievements.
 */
using UnityEngine;

/// <summary>
/// Gameplay panel. Displays coin progress.
///
/// coinValueLevel: 1x, 2x, or 3x depending on coin value level and distance traveled
/// coinMagnetLevel: determines when coins are worth 2x, and when coins are worth 3x
/// megaCoinLevel: determines the coin value of mega coins (no coin value level 2x or 3x modifiers applied)
/// coinMultiplier: 2x or 3x depending on coin magnet level and usage.
/// counterfeitMultiplier: 1x, or 2x if counterfeit coins are active. In addition to the coin value level.
///
/// Additionally, there are small particle bursts when one meter is filled.
/// Each of these small bursts adds score for the run.
/// </summary>

public class FacebookGameplayPanel : MonoBehaviour
{
    #region Declarations
    #region consts
    /// <summary>
    /// Number of meter stages. meterLevel is clamped to MeterLevelCount - 1 = 3, so a full meter
    /// keeps awarding the top fill bonus.
    /// </summary>
    private const int MeterLevelCount = 4;

    /// <summary>
    /// Base coins per meter stage. OnStartNewGame halves it to 50 when the CoinCounter gear is
    /// equipped.
    /// </summary>
    private const int CoinCountPerMeter = 100;

    private const float ScoreUpdatesPerSecond = 15.0f;
    /// <summary>
    /// 1 / 15 ≈ 0.0667 s between score refreshes in Update.
    /// </summary>
    private const float ScoreUpdateTime = 1.0f / ScoreUpdatesPerSecond;

    /// <summary>
    /// Number of tutorial slides. When tutorialIndex reaches it, ShowTutorial plays the closing
    /// voice line, and OnHideTutorialComplete runs the chopper and utility-icon setup.
    /// </summary>
    private const int TutorialSlideCount = 4;
    #endregion

    #region UI
    /// <summary>
    /// Panel manager used to switch panels
    /// </summary>
    public UIPanelManager uiPanelManager;

    /// <summary>
    /// Level images (empty, half, full, max)
    /// </summary>
    public GameObject[] MeterLevelGameObjects;

    /// <summary>
    /// Array of all 3D sound objects in the scene
    /// </summary>
    public GameObject[] ObjSnd3d;

    /// <summary>
    /// Score text
    /// </summary>
	public SpriteText ScoreText;

    /// <summary>
    /// Coin text display
    /// </summary>
    public SpriteText CoinText;

    /// <summary>
    /// Level text display
    /// </summary>
    public SpriteText LevelText;

    /// <summary>
    /// Tutorial popups
    /// </summary>
    public GameObject[] TutorialGameObjects;

    /// <summary>
    /// The reusable arrow in tutorials
    /// </summary>
    public GameObject TutorialArrow;

    /// <summary>
    /// The Distance Marker text under level
    /// </summary>
    public Transform DistanceMarkerTransform;

    /// <summary>
    /// The Distance Marker text under level
    /// </summary>
    public SpriteText DistanceMarkerText;

    /// <summary>
    /// Particle system for when a meter is filled
    /// </summary>
    public ParticleSystem MeterParticles;

    /// <summary>
    /// Root object that contains meter
    /// </summary>
    public GameObject RadialMeterGameObject;

    /// <summary>
    /// Animation of the meter mask
    /// </summary>
    public Animation MaskAnimation;

    /// <summary>
    /// "You called the chopper!"
    /// </summary>
    public GameObject HelicopterIcon;
    public GameObject HelicopterPlusIcon;

    /// <summary>
    /// Ring to show that the heli is over you
    /// </summary>
    public GameObject HelicopterPulse;

    /// <summary>
    /// References to the active boost buttons
    /// </summary>
    public GameObject SuperBoost;
    public GameObject MegaBoost;

    /// <summary>
    /// Initial positions of the utility icons
    /// </summary>
    private Vector3[] UtilityIconPositions;
    /// <summary>
    /// Set in OnIntroComplete only for head starts the player owns. HideBoostButtons clears it five
    /// seconds later, on a press, or on death.
    /// </summary>
    private bool isSuperBoostAvailableNow;
    private bool isMegaBoostAvailableNow;
    public bool IsMegaBoostAvailableNow { get { return isMegaBoostAvailableNow; } }
    public bool IsSuperBoostAvailableNow { get { return isSuperBoostAvailableNow; } }

    /// <summary>
    /// Display status icons
    /// </summary>
    public GameObject IconRun;
    public GameObject IconSlide;
    public GameObject IconJump;
    public GameObject IconDeath;

    /// <summary>
    /// Reference to the chopper
    /// </summary>
    public Chopper chopper;

    /// <summary>
    /// Reference to the world camera game object (so we can activate it)
    /// </summary>
    public GameObject WorldCameraGameObject;

    /// <summary>
    /// Reference to the GUI camera
    /// </summary>
    public Camera GUICamera;

    /// <summary>
    /// The text that shows the countdown to unpause after pausing
    /// </summary>
    public SpriteText PauseCountdownText;

    /// <summary>
    /// The pause button
    /// </summary>
    public GameObject PauseButton;

    /// <summary>
    /// The "Training Mode" text that appears during zen mode
    /// </summary>
    public GameObject ZenModeGameObject;

    /// <summary>
    /// Background behind the coin counter
    /// </summary>
    public GameObject coinCounterBG;

    /// <summary>
    /// Hatchet icon
    /// </summary>
    public GameObject HatchetIcon;

    /// <summary>
    /// Spirit of Adventure Icon
    /// </summary>
    public GameObject SoAIcon;

    /// <summary>
    /// Hercules icon
    /// </summary>
    public GameObject HerculesIcon;

    /// <summary>
    /// Left treasure icon
    /// </summary>
    public GameObject TreasureArrowLeft;

    /// <summary>
    /// Right treasure icon
    /// </summary>
    public GameObject TreasureArrowRight;

    /// <summary>
    /// Left GPS arrow icon
    /// </summary>
    public GameObject GPSArrowLeft;

    /// <summary>
    /// Right GPS arrow icon
    /// </summary>
    public GameObject GPSArrowRight;

    /// <summary>
    /// Item Used Title
    /// </summary>
    public SpriteText ItemUsedTitleText;

    /// <summary>
    /// Item Used
    /// </summary>
    public SpriteText ItemUsedText;
    #endregion

    #region private values
    /// <summary>
    /// State of the meter mask animation
    /// </summary>
    private AnimationState maskAnimationState;

    /// <summary>
    /// Reference for the Y position of the distance marker, after it has faded in
    /// </summary>
    private float initialDistanceMarkerY;

    /// <summary>
    /// Coin count for the run (multipliers taken into account)
    /// </summary>
    private long currentCoinCount;

    /// <summary>
    /// Number of coins required to fill meter
    /// </summary>
    private int currentCoinCountPerMeter;

    /// <summary>
    /// Number of coins collected toward the current meter
    /// </summary>
    private int currentStageCoinCount;

    /// <summary>
    /// Current meter fill level (0 - empty, 1 - half, 2 - full, 3 - max)
    /// </summary>
    private int meterLevel;

    /// <summary>
    /// Current tutorial slide number
    /// </summary>
    private int tutorialIndex;

    /// <summary>
    /// Current arrow slide number
    /// </summary>
    private int arrowIndex;

    /// <summary>
    /// Used for record keeping
    /// </summary>
    private bool wasPowerUpCollected;

    /// <summary>
    /// Timer to limit score updates per second
    /// </summary>
    private float scoreTimer;

    /// <summary>
    /// Value of number counting down
    /// </summary>
    private int pauseCountdownNumber;
    #endregion

    #region Sound References
    /// <summary>
    /// Audio Sources of FX ( random, jump )
    /// </summary>
    public AudioSource[] GameSource;

    /// <summary>
    /// Reference to 3d sounds in the scene ( waterfall thud etc)
    /// </summary>
    public AudioSource[] Sounds3d;

    /// <summary>
    /// Waterfall is special, since it's constantly playing in the Volcano biome
    /// </summary>
    public AudioSource SndWaterfall;

    /// <summary>
    /// Music Tarck
    /// </summary>
    public MusicManager MusicMgr;

    /// <summary>
    /// Using this array to save FX playing status before pausing
    /// </summary>
    private bool[] bSourcesWerePlaying;


    /// <summary>
    /// Reference clip for the meter particles sfx
    /// </summary>
    public AudioClip SfxMeterParticles;

    /// <summary>
    /// Reference clip for the distance marker sfx
    /// </summary>
    public AudioClip SfxDistanceMark;

    /// <summary>
    /// Objective complete
    /// </summary>
    public AudioClip SfxObjective;

    /// <summary>
    /// Tutorial echo effect
    /// </summary>
    public AudioClip SfxTutorialEcho;

    /// <summary>
    /// This line is played at the end of the tutorial
    /// </summary>
    public AudioClip VoLetsDoIt;
    #endregion

    #region singleton
    /// <summary>
    /// Assigned in Start, so it stays null until this panel's Start has run.
    /// </summary>
    public static FacebookGameplayPanel Instance
    {
        get { return instance; }
    }
    private static FacebookGameplayPanel instance;
    #endregion

    #region Misc Referrences
    /// <summary>
    /// Reference to game state
    /// </summary>
    private GameState gameState;

    /// <summary>
    /// Has the state been initialized? (To prevent the gameplay from starting while this panel is not active)
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// Used to manage the paused state of gameplay
    /// </summary>
    private bool isPaused;
    #endregion

    #region UI animation stuff
    /// <summary>
    /// Animations used for showing item used title / text
    /// </summary>
    private TweenConfig itemUsedInTweenConfig;
    private TweenConfig itemUsedOutTweenConfig;
    #endregion

    /// <summary>
    /// Captured in Start. Resuming moves the countdown text back here from its off-screen position.
    /// </summary>
    private Vector3 pauseCountdownTextInitialPosition;
    #endregion

    #region Coin Multipliers and Modifiers
    /// <summary>
    /// Multiplier, based on distance
    /// </summary>
    private int coinValueMultiplier = 1;

    /// <summary>
    /// Multiplier, based on coin magnet level
    /// </summary>
    private int coinMagnetMultiplier = 1;

    /// <summary>
    /// Multiplier, if counterfeit coins are active
    /// </summary>
    private int counterfeitMultiplier = 1;
    #endregion

    #region Meter Values and such
    /// <summary>
    /// Values
    /// </summary>
    private static int[] MeterFillValues = new int[]{ 0, 100, 250, 500 };
    /// <summary>
    /// Indexed by gameState.CoinValueLevel, which has eleven entries for levels 0 to 10. Coins
    /// become worth 2x once the run distance exceeds the entry. Level 0 uses float.MaxValue, so it
    /// never doubles; at level 3 a distance of 1350 exceeds 1300 and doubles.
    /// </summary>
    private static float[] DoubleCoinValueDistances = new float[]{ float.MaxValue,
																   1500.0f,
																   1400.0f,
																   1300.0f,
																   1200.0f,
																   1000.0f,
																   1000.0f,
																   1000.0f,
																   1000.0f,
																   1000.0f,
																   1000.0f};

    /// <summary>
    /// Same indexing, for 3x. Levels 0 to 5 hold float.MaxValue and never triple. At level 7 a
    /// distance of 2800 exceeds 2750, and Update checks this table before the 2x one.
    /// </summary>
    private static float[] TripleCoinValueDistances = new float[]{ float.MaxValue,
																   float.MaxValue,
																   float.MaxValue,
																   float.MaxValue,
																   float.MaxValue,
																   float.MaxValue,
																   3000.0f,
																   2750.0f,
																   2500.0f,
																   2250.0f,
																   2000.0f};
    /// <summary>
    /// Coin value of a CoinBonus pickup, indexed by gameState.MegaCoinLevel. Every entry is above
    /// 1, so AddCoinCount adds it without the multipliers.
    /// </summary>
    private static int[] MegaCoinValues = new int[]{ 25,
													  25,
													  50,
													  75,
													  100,
													  125,
													  150,
													  175,
													  200,
													  225,
													  250};
    #endregion

    #region Objective test values
    /// <summary>
    /// Objective test values
    /// </summary>
    private static long[] SingleRunObjectiveScores = new long[]{ 10000L, 50000L, 100000L, 500000L, 1000000L, 5000000L, 10000000L };
    /// <summary>
    /// Parallel to SingleRunObjectiveScores. Entry i is reported when the score reaches
    /// SingleRunObjectiveScores[i], and its save key is SingleScore0 + i.
    /// </summary>
    private static string[] SingleRunObjectiveIDs = new string[]{
        "com.lanvadex.survivalrun.singlescore0",
        "com.lanvadex.survivalrun.SingleScore1",
        "com.lanvadex.survivalrun.SingleScore2",
        "com.lanvadex.survivalrun.singlescore3",
        "com.lanvadex.survivalrun.singlescore4",
        "com.lanvadex.survivalrun.singlescore5",
        "com.lanvadex.survivalrun.singlescore6" };

    private static long[] SinlgeRunNoPowerUpObjectives = new long[]{ 500000L, 1000000L };
    private static long[] TotalRunObjectiveScores = new long[]{ 100000000L, 500000000L };
    private static long[] TotalCoinsObjectives = new long[]{ 1000L, 10000L, 100000L, 500000L };

    /// <summary>
    /// Parallel to TotalCoinsObjectives by index, with save keys TotalCoins0 + i.
    /// </summary>
    private static string[] TotalCoinsObjectiveIDs = new string[]{ "com.lanvadex.survivalrun.TotalCoins0",
																	"com.lanvadex.survivalrun.TotalCoins1",
																	"com.lanvadex.survivalrun.TotalCoins2",
																	"com.lanvadex.survivalrun.TotalCoins3" };
    #endregion

    #region Initialization
    /// <summary>
    /// Fetches the player's audio sources and the music manager by tag. It sizes
    /// bSourcesWerePlaying to match GameSource, so pause and resume can index both arrays together,
    /// then subscribes the handlers that OnDisable removes.
    /// </summary>
    private void OnEnable()
    {
        GameSource = GameObject.FindGameObjectWithTag("Player").GetComponents<AudioSource>();
        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>(); // Music Manager is placed on AudioListner in the scene.
		bSourcesWerePlaying = new bool[GameSource.Length];
        Collectible.collected += OnCoinCollected;
        PowerUp.Collected += OnPowerUpCollected;
        GameState.StartNewGame += OnStartNewGame;
        GameWorld.startTutorialStage += ShowTutorial;
        GameWorld.DistanceMarkerHit += ShowDistanceMarker;
        GameWorld.enterLeftTreasure += OnEnterLeftTreasure;
        GameWorld.enterRightTreasure += OnEnterRightTreasure;
        GameState.GameOver += OnGameOver;
        Adventurer.beginTrip += ResetMeter;
        Adventurer.magnetDisabled += TurnOffMagnet;
        Adventurer.death += OnDeath;
        Adventurer.movementStateChanged += OnMovementStateChanged;
        Adventurer.utilityUpdated += OnUtilityUpdated;
        Adventurer.enterTurnTrigger += OnEnterTurnTrigger;
        Adventurer.flareEnabled += OnFlareEnabled;
        Adventurer.spiritOfAdventureEnabled += OnSpiritOfAdventureEnabled;
        Chopper.StateChange += OnChopperStateChange;
        F84iCadeManager.buttonDown += OnControllerButtonDown;
        SessionStats.Instance.UpdateGameFlow(name);

        // Place the pause button at the right edge of the GUI camera
        Vector3 screenCorner = new Vector3(GUICamera.pixelRect.x + GUICamera.pixelRect.width, 0f, 0f);
        // Converts the GUI camera's right edge at screen y 0 into world space and assigns it as a
        // local position. The value is first shifted down by an offset chosen by
        // GameState.FACEBOOK and flattened to z 0.
        Vector3 pauseButtonPosition = GUICamera.ScreenToWorldPoint(screenCorner);
        if (GameState.FACEBOOK)
        {
            pauseButtonPosition.y -= 6f;
        }
        else
        {
            pauseButtonPosition.y -= 6.375025f;
        }
        pauseButtonPosition.z = 0f;
        PauseButton.transform.localPosition = pauseButtonPosition;
    }

    /// <summary>
    /// Removes the same handlers OnEnable added, so a disabled panel stops reacting to run events.
    /// </summary>
    private void OnDisable()
    {
        Collectible.collected -= OnCoinCollected;
        PowerUp.Collected -= OnPowerUpCollected;
        GameState.StartNewGame -= OnStartNewGame;
        GameWorld.startTutorialStage -= ShowTutorial;
        GameWorld.DistanceMarkerHit -= ShowDistanceMarker;
        GameWorld.enterLeftTreasure -= OnEnterLeftTreasure;
        GameWorld.enterRightTreasure -= OnEnterRightTreasure;
        GameState.GameOver -= OnGameOver;
        Adventurer.beginTrip -= ResetMeter;
        Adventurer.magnetDisabled -= TurnOffMagnet;
        Adventurer.death -= OnDeath;
        Adventurer.movementStateChanged -= OnMovementStateChanged;
        Adventurer.utilityUpdated -= OnUtilityUpdated;
        Adventurer.enterTurnTrigger -= OnEnterTurnTrigger;
        Adventurer.flareEnabled -= OnFlareEnabled;
        Adventurer.spiritOfAdventureEnabled -= OnSpiritOfAdventureEnabled;
        Chopper.StateChange -= OnChopperStateChange;
        F84iCadeManager.buttonDown -= OnControllerButtonDown;
    }

    /// <summary>
    /// Reached through GameState.StartNewGame. It reads gameState and, through ResetMeter,
    /// maskAnimationState, so Start must already have run. It parks the distance marker at y 10 and
    /// the countdown text at (1000, 1000, 1000), the hidden positions that later tweens start from,
    /// and schedules OnIntroComplete 4.25 s later.
    /// </summary>
    public void OnStartNewGame()
    {
        WorldCameraGameObject.active = true;
        ScoreText.Text = "0";
        currentCoinCount = 0;
        currentCoinCountPerMeter = CoinCountPerMeter;
        if (gameState.IsGearEquipped(StoreItem.Gear.CoinCounter))
        {
            // Integer halving turns 100 into 50, so the meter fills twice as often.
            currentCoinCountPerMeter = currentCoinCountPerMeter / 2;
        }
        CoinText.Text = "0";
        LevelText.Text = GameState.Instance.CurrentLevel.ToString();
        Vector3 position = DistanceMarkerTransform.localPosition;
        position.y = 10;
        DistanceMarkerTransform.localPosition = position;
        PauseCountdownText.transform.localPosition = new Vector3(1000, 1000, 1000);
        RadialMeterGameObject.SetActiveRecursively(true);
        ResetMeter();
        coinValueMultiplier = 1;
        coinMagnetMultiplier = 1;
        // Counterfeit state is read only here. A change during the run does not affect the
        // multiplier until the next run starts.
        counterfeitMultiplier = (GameState.Instance.CoinCounterfeit) ? 2 : 1;
        scoreTimer = 0;
        pauseCountdownNumber = 3;
        foreach (GameObject tutorialGameObject in TutorialGameObjects)
        {
            tutorialGameObject.SetActiveRecursively(false);
        }
        TutorialArrow.SetActiveRecursively(false);
        tutorialIndex = 0;
        arrowIndex = 0;
        wasPowerUpCollected = false;
        isPaused = false;
        SuperBoost.SetActiveRecursively(false);
        MegaBoost.SetActiveRecursively(false);
        // Cancels every Invoke still pending from a previous run, such as tutorial hides, arrows,
        // the distance marker and boost hiding, before OnIntroComplete is scheduled below.
        CancelInvoke();
        ZenModeGameObject.SetActiveRecursively(gameState.ZenModeActive);
        coinCounterBG.SetActiveRecursively(!gameState.ZenModeActive);
        if (gameState.ZenModeActive)
        {
            CoinText.Text = string.Empty;
            ScoreText.Text = string.Empty;
            ZenModeGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // The zen label shrinks to zero over 0.25 s after a 3.25 s delay, so it is gone at 3.5
            // s. That is before OnIntroComplete starts spelling the same words into ScoreText at
            // 4.25 s.
            iTween.ScaleTo(ZenModeGameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic, "delay", 3.25f));
        }
        HatchetIcon.SetActiveRecursively(false);
        HerculesIcon.SetActiveRecursively(false);
        SoAIcon.SetActiveRecursively(false);
        HideTreasureArrows();
        HideGPSArrows();
        ItemUsedTitleText.gameObject.SetActiveRecursively(false);
        ItemUsedText.gameObject.SetActiveRecursively(false);


        Invoke("OnIntroComplete", 4.25f);


        // Stats
        SessionStats.Instance.OnRunStart();
    }

    /// <summary>
    /// Runs 4.25 s into the run. While the tutorial is active it skips boosts, chopper refuel and
    /// utility icons; OnHideTutorialComplete does those after the last slide instead.
    /// </summary>
    private void OnIntroComplete()
    {
        if (gameState.ZenModeActive)
        {
            ScoreText.Text = string.Empty;
            ZenModeGameObject.SetActiveRecursively(false);
            // Calls SpellOutZenMode every 0.075 s. ScoreText was just emptied, so the spelling
            // starts at the first letter.
            InvokeRepeating("SpellOutZenMode", 0.075f, 0.075f);
        }
        if (!gameState.IsTutorialActive)
        {
            // Head starts are offered only outside zen mode. When both kinds are owned, the
            // buttons sit at x -2 and 2; otherwise the single owned one is centred at x 0.
            if (gameState.HeadStartCount > 0 && gameState.SuperHeadStartCount > 0 && !gameState.ZenModeActive)
            {
                SuperBoost.SetActiveRecursively(true);
                MegaBoost.SetActiveRecursively(true);
                SuperBoost.transform.position = new Vector3(-2, 10, 0);
                MegaBoost.transform.position = new Vector3(2, 10, 0);
                isMegaBoostAvailableNow = true;
                isSuperBoostAvailableNow = true;

            }
            else if (gameState.HeadStartCount > 0 && !gameState.ZenModeActive)
            {
                SuperBoost.SetActiveRecursively(true);
                SuperBoost.transform.position = new Vector3(0, 10, 0);
                isMegaBoostAvailableNow = false;
                isSuperBoostAvailableNow = true;
            }
            else if (gameState.SuperHeadStartCount > 0 && !gameState.ZenModeActive)
            {
                MegaBoost.SetActiveRecursively(true);
                MegaBoost.transform.position = new Vector3(0, 10, 0);
                isMegaBoostAvailableNow = true;
                isSuperBoostAvailableNow = false;
            }
            // Scheduled in every non-tutorial branch, so the offer lasts at most 5 s, even when no
            // button was shown.
            Invoke("HideBoostButtons", 5);
            chopper.OnRefuelComplete();
            OnUtilityUpdated(StoreItem.Utility.Hatchet);
            OnUtilityUpdated(StoreItem.Utility.Hercules);
            OnUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
        }
    }

    /// <summary>
    /// Each call appends the next letter of "TRAINING MODE", using the current text length as the
    /// index. The 13 letters take about 13 × 0.075 ≈ 0.98 s, after which the repeat is cancelled.
    /// </summary>
    private void SpellOutZenMode()
    {
        char[] targetLetters = "TRAINING MODE".ToCharArray();
        if (ScoreText.Text.Length < targetLetters.Length)
        {
            ScoreText.Text = ScoreText.Text + targetLetters[ScoreText.Text.Length];
        }
        if (ScoreText.Text.Length == targetLetters.Length)
        {
            CancelInvoke("SpellOutZenMode");
        }
    }
    #endregion

    #region Tutorial, Arrow, and DistanceMarker
    /// <summary>
    /// Shows slide tutorialIndex with a pop-in scale and hides it after 3 s. TutorialGameObjects
    /// must hold an element at tutorialIndex, including index TutorialSlideCount, where the closing
    /// voice line plays instead of the echo. The index advances only in OnHideTutorialComplete, 3.5
    /// s after the show, so the next tutorial stage should not fire before then.
    /// </summary>
    private void ShowTutorial()
    {
        if (tutorialIndex == TutorialSlideCount)
        {
            AudioMgr.Instance.PlayAtVolume(VoLetsDoIt, 1.0f);
        }
        else
        {
            AudioMgr.Instance.PlayAtVolume(SfxTutorialEcho, 1.0f);
        }
        TutorialGameObjects[tutorialIndex].SetActiveRecursively(true);
        TutorialGameObjects[tutorialIndex].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        iTween.ScaleFrom(TutorialGameObjects[tutorialIndex], iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic));
        Invoke("HideTutorial", 3.0f);

        // Slides 0 to 2 schedule eight arrow shows in all (four, two and two). ShowArrow turns
        // these into the direction sequence 0°, 0°, 180°, 180°, 90°, 90°, -90°, -90°. Slide 3
        // clears the tutorial flag instead, which lets a later OnIntroComplete offer boosts.
        if (tutorialIndex == 0)
        {
            Invoke("ShowArrow", 5.4f);
            Invoke("ShowArrow", 8.95f);
            Invoke("ShowArrow", 12.4f);
            Invoke("ShowArrow", 15.9f);
        }
        else if (tutorialIndex == 1)
        {
            Invoke("ShowArrow", 3.75f);
            Invoke("ShowArrow", 6.0f);
        }
        else if (tutorialIndex == 2)
        {
            Invoke("ShowArrow", 3.5f);
            Invoke("ShowArrow", 5.8f);
        }
        else if (tutorialIndex == 3)
        {
            gameState.IsTutorialActive = false;
        }
    }

    /// <summary>
    /// Scales the current slide to zero over 0.25 s. The advance comes 0.5 s later, after the tween
    /// has finished.
    /// </summary>
    private void HideTutorial()
    {
        iTween.ScaleTo(TutorialGameObjects[tutorialIndex], iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic));
        Invoke("OnHideTutorialComplete", 0.5f);
    }

    /// <summary>
    /// The rotation depends only on how many arrows have been shown: indices 0–1 give 0°, 2–3 give
    /// 180°, 4–5 give 90°, 6–8 give -90°, and 9 or more keep the initial 0.
    /// </summary>
    private void ShowArrow()
    {
        TutorialArrow.SetActiveRecursively(true);
        TutorialArrow.transform.localPosition = Vector3.zero;
        float angle = 0;
        if (arrowIndex < 2)
        {
            angle = 0;
        }
        else if (arrowIndex < 4)
        {
            angle = 180;
        }
        else if (arrowIndex < 6)
        {
            angle = 90;
        }
        else if (arrowIndex < 9)
        {
            angle = -90;
        }
        TutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, angle);
        Vector3 amount = new Vector3(3, 0, 0);
        // Moves the arrow by (3, 0, 0) from the centre in 0.5 s, after which iTween calls
        // HideArrow on this panel.
        iTween.MoveBy(TutorialArrow, iTween.Hash("amount", amount, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic, "oncompletetarget", gameObject, "oncomplete", "HideArrow"));
        arrowIndex++;
    }

    private void HideArrow()
    {
        TutorialArrow.SetActiveRecursively(false);
    }

    /// <summary>
    /// Deactivates the slide and advances the index. After the fourth slide, when the index becomes
    /// 4, it does the setup that OnIntroComplete skipped during the tutorial, and it restores the
    /// zen label in one step rather than spelling it out.
    /// </summary>
    private void OnHideTutorialComplete()
    {
        TutorialGameObjects[tutorialIndex].SetActiveRecursively(false);
        tutorialIndex++;
        // For the last tutorial slide we have a scripted helicopter event and do some re-setup of things
        if (tutorialIndex == TutorialSlideCount)
        {
            chopper.OnRefuelComplete();
            if (gameState.ZenModeActive)
            {
                ScoreText.Text = "TRAINING MODE";
            }
            OnUtilityUpdated(StoreItem.Utility.Hatchet);
            OnUtilityUpdated(StoreItem.Utility.Hercules);
            OnUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
        }
    }

    /// <summary>
    /// Bound to Adventurer.beginTrip and also called from OnStartNewGame. It plays the mask
    /// animation but freezes it at speed 0, so its normalizedTime works as the meter fill fraction
    /// that AddCoinCount and the resume branch set directly. CancelInvoke here drops every pending
    /// Invoke on this panel.
    /// </summary>
    public void ResetMeter()
    {
        CancelInvoke();
        currentStageCoinCount = 0;
        meterLevel = 0;
        MaskAnimation.Play();
        maskAnimationState.speed = 0;
        maskAnimationState.normalizedTime = 0;
        UpdateMeterLevelImages();
    }
    #endregion

    #region Update
    /// <summary>
    /// Caches references and the initial layout. The distance marker's y, the countdown text's
    /// position and the three utility icon positions are read from the scene as placed, so they
    /// must be captured before OnStartNewGame moves anything. Both item-used tween configs are
    /// built once and reused by every ShowItemUsedText call.
    /// </summary>
    void Start()
    {
        instance = this;
        gameState = GameState.Instance;
        initialDistanceMarkerY = DistanceMarkerTransform.localPosition.y;
        maskAnimationState = MaskAnimation["Mask"];
        pauseCountdownTextInitialPosition = PauseCountdownText.transform.localPosition;
        UtilityIconPositions = new Vector3[3];
        UtilityIconPositions[0] = HatchetIcon.transform.localPosition;
        UtilityIconPositions[1] = SoAIcon.transform.localPosition;
        UtilityIconPositions[2] = HerculesIcon.transform.localPosition;
        itemUsedInTweenConfig = new TweenConfig().scale(1, false).setEaseType(EaseType.EaseOutBack);
        itemUsedOutTweenConfig = new TweenConfig().scale(0, false).setEaseType(EaseType.EaseOutBack);
    }

    /// <summary>
    /// Accumulates frame time and runs at most one refresh per frame. Subtracting ScoreUpdateTime
    /// keeps the leftover, so at 60 fps (about 0.0167 s per frame) a refresh happens roughly every
    /// fourth frame.
    /// </summary>
    void Update()
    {
        scoreTimer = scoreTimer + Time.deltaTime;
        if (scoreTimer > ScoreUpdateTime)
        {
            // The coin multiplier only rises within a run; nothing here lowers it, and
            // OnStartNewGame resets it to 1. CollectibleSpawner.CurrentColorCount is set in step
            // with it.
            scoreTimer = scoreTimer - ScoreUpdateTime;
            // Update coin value level
            if (gameState.CurrentDistance > TripleCoinValueDistances[gameState.CoinValueLevel])
            {
                coinValueMultiplier = 3;
                CollectibleSpawner.CurrentColorCount = 3;
            }
            else if (gameState.CurrentDistance > DoubleCoinValueDistances[gameState.CoinValueLevel])
            {
                coinValueMultiplier = 2;
                CollectibleSpawner.CurrentColorCount = 2;
            }
            // Update score
            if (!gameState.ZenModeActive)
            {
                ScoreText.Text = gameState.CurrentScore.ToString("n0");
            }
            // Awarded while no power-up of any kind has been collected this run, with the second
            // tier also reported above 1,000,000. Both calls repeat on each refresh while the
            // condition holds.
            if (!wasPowerUpCollected && gameState.CurrentScore > 500000)
            {
                F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.NoPowerUp0", 1);
                gameState.SetIsObjectiveEarned(GameState.SaveKey.NoPowerUp0, true);
                if (gameState.CurrentScore > 1000000)
                {
                    F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.NoPowerUp1", 1);
                    gameState.SetIsObjectiveEarned(GameState.SaveKey.NoPowerUp1, true);
                }
            }
        }
    }
    #endregion

    #region Pause
    /// <summary>
    /// Toggles pause. Both branches go through OnPausePressed, which tracks the state in isPaused.
    /// </summary>
    private void OnBackPressed()
    {
        if (!isPaused)
        {
            // Pause if running
            OnPausePressed();
            uiPanelManager.BringIn("PausePanel");
        }
        else
        {
            // Unpause if paused
            OnPausePressed();
        }
    }

    /// <summary>
    /// Pausing freezes time and hides the meter. It records which player audio sources were playing
    /// before pausing them, then pauses voice, music and every AudioSource on objects tagged
    /// Sound3d. Resuming restarts only the recorded sources, plus voice, music and the same Sound3d
    /// list gathered at pause time, but leaves Time.timeScale at 0 until the countdown tween
    /// finishes.
    /// </summary>
    private void OnPausePressed()
    {
        Debug.Log("OnPausePressed - " + isPaused);
        // Stops a running countdown tween. Pausing again during the countdown therefore leaves
        // time frozen until the next resume.
        iTween.StopByName(gameObject, "pause");
        if (!isPaused)
        {
            // Pause
            if (GameState.FACEBOOK)
            {
                FacebookManager.Instance.OnGameplayPaused();
            }
            uiPanelManager.BringIn("PausePanel");
            Debug.Log("Pausing");
			System.GC.Collect();
            isPaused = true;
            Time.timeScale = 0.0f;
            RadialMeterGameObject.SetActiveRecursively(false);

            // Remember which sources were playing, then pause them
            for (int i = 0; i < GameSource.Length; i++)
            {
                bSourcesWerePlaying[i] = GameSource[i].isPlaying;
                GameSource[i].Pause();
            }
            AudioMgr.Instance.getVoSource.Pause();

            // Update music track
            MusicMgr.Pause();
            
            // Update 3d sounds
            ObjSnd3d = GameObject.FindGameObjectsWithTag("Sound3d");
            Debug.Log("3d Sounds Pause?");
            foreach (GameObject obj in ObjSnd3d)
            {
                AudioSource snd3d = obj.GetComponent<AudioSource>();
                if(snd3d != null)
                {
                    snd3d.Pause();
                }
            }
            

        }
        else
        {
            if (GameState.FACEBOOK)
            {
                FacebookManager.Instance.OnGameplayUnpaused();
            }
            Debug.Log("Unpausing");
            uiPanelManager.BringIn("GameplayPanel");
            isPaused = false;
            PauseCountdownText.transform.localPosition = pauseCountdownTextInitialPosition;
            pauseCountdownNumber = 3;
            PauseCountdownText.Text = "3";
            // Counts in real time because timeScale is still 0. The value falls from 3.9 to 1.1
            // over 2.75 s, and truncation in OnPauseCountdownUpdate shows 3, then 2 below 3.0,
            // then 1 below 2.0.
            iTween.ValueTo(gameObject, iTween.Hash("name", "pause", "from", 3.9f, "to", 1.1f, "time", 2.75f, "ignoretimescale", true, "onupdate", "OnPauseCountdownUpdate", "oncomplete", "OnPauseCountdownComplete", "easetype", iTween.EaseType.linear));
            RadialMeterGameObject.SetActiveRecursively(true);
            // Re-applies the fill fraction after the meter is reactivated. For example, 30 of 100
            // coins gives 0.3.
            maskAnimationState.normalizedTime = (float)currentStageCoinCount / (float)currentCoinCountPerMeter;


            // Resume the sources that were playing
            for (int i = 0; i < GameSource.Length; i++)
            {
                if (bSourcesWerePlaying[i])
                {
                    GameSource[i].Play();
                }
            }

            // Update pauseable voiceover tracker
            AudioMgr.Instance.getVoSource.Play();

            // Update music track
            MusicMgr.Play(MusicMgr.audioTag);

            // Update 3d sounds
            foreach (GameObject obj in ObjSnd3d)
            {
                AudioSource snd3d = obj.GetComponent<AudioSource>();
                if (snd3d != null)
                {
                    snd3d.Play();
                }
            }
            // Cleared so the next pause collects the current Sound3d objects again.
            ObjSnd3d = null;

        }
    }

    /// <summary>
    /// Changes the text only when the truncated value changes, about once per second.
    /// </summary>
    private void OnPauseCountdownUpdate(float newValue)
    {
        if ((int)newValue != pauseCountdownNumber)
        {
            pauseCountdownNumber = (int)newValue;
            PauseCountdownText.Text = pauseCountdownNumber.ToString();
        }
    }

    /// <summary>
    /// Time resumes only here, and the countdown text goes back to its off-screen position.
    /// </summary>
    private void OnPauseCountdownComplete()
    {
        Time.timeScale = 1.0f;
        PauseCountdownText.transform.localPosition = new Vector3(1000, 1000, 1000);
    }
    #endregion

    #region Meter Updates
    /// <summary>
    /// Each collectible counts as one base coin, and AddCoinCount applies the multipliers.
    /// </summary>
    private void OnCoinCollected(GameObject collectibleGameObject)
    {
        AddCoinCount(1);
    }

    /// <summary>
    /// A power-up of any type marks the run, which blocks the no-power-up achievements in Update.
    /// CoinMagnet sets the magnet multiplier by level: 10 gives 3x, 5 to 9 give 2x, and 0 to 4 give
    /// 1x. TurnOffMagnet restores 1 when the magnet ends.
    /// </summary>
    private void OnPowerUpCollected(PowerUp.Type type)
    {
        wasPowerUpCollected = true;
        if (type == PowerUp.Type.CoinBonus)
        {
            AddCoinCount(MegaCoinValues[gameState.MegaCoinLevel]);
        }
        else if (type == PowerUp.Type.CoinMagnet)
        {
            if (gameState.CoinMagnetLevel == 10)
            {
                coinMagnetMultiplier = 3;
            }
            else if (gameState.CoinMagnetLevel > 4)
            {
                coinMagnetMultiplier = 2;
            }
            else
            {
                coinMagnetMultiplier = 1;
            }
        }
    }

    /// <summary>
    /// A count of exactly 1 is a normal coin and gets all three multipliers; any other count is a
    /// mega coin value and is added as is. Run coins, GameState coins and score grow together, with
    /// score = coins × 5 × CurrentLevel. Example: multipliers of 2, 2 and 2 give 8 coins, which at
    /// level 3 add 120 score.
    /// </summary>
    private void AddCoinCount(int coinCount)
    {
        int multipliers = 0;
        if (coinCount == 1)
        {
            multipliers = coinValueMultiplier * coinMagnetMultiplier * counterfeitMultiplier;
        }
        else
        {
            multipliers = coinCount;
        }
        currentCoinCount += multipliers;
        gameState.CurrentCoins += multipliers;
        gameState.CurrentScore += multipliers * 5 * gameState.CurrentLevel;
        currentStageCoinCount += multipliers;
        // A loop rather than an if, because one large gain can fill several stages; a 250-coin
        // mega coin fills five stages of a 50-coin meter. Example: 95 + 8 = 103 against 100 leaves
        // 3 and raises meterLevel from 0 to 1, adding (100 + 500) × CurrentLevel score.
        while (currentStageCoinCount >= currentCoinCountPerMeter)
        {
            currentStageCoinCount -= currentCoinCountPerMeter;
            meterLevel++;
            if (meterLevel >= MeterLevelCount)
            {
                // Stays at the top stage, so each further fill adds (500 + 500) × CurrentLevel.
                meterLevel = MeterLevelCount - 1;
            }
            UpdateMeterLevelImages();
            gameState.CurrentScore += (MeterFillValues[meterLevel] + 500) * gameState.CurrentLevel;
            MeterParticles.Play();
            AudioMgr.Instance.PlayAtVolume(SfxMeterParticles, 1.0f);
        }
        if (!gameState.ZenModeActive)
        {
            CoinText.Text = currentCoinCount.ToString("n0");
        }
        else
        {
            CoinText.Text = string.Empty;
        }
        // Sets the fill fraction of the current stage on the frozen mask animation, for example 3
        // / 100 = 0.03.
        maskAnimationState.normalizedTime = (float)currentStageCoinCount / (float)currentCoinCountPerMeter;
    }

    private void TurnOffMagnet()
    {
        coinMagnetMultiplier = 1;
    }
    #endregion

    #region GameOver & Game Center Reports
    /// <summary>
    /// Zen runs only hide the meter and award nothing. Otherwise it reports score achievements and
    /// adds the run's coins to the spendable and lifetime totals. It updates the coin and distance
    /// records, reporting a leaderboard score only when a record is beaten, adds the distance, and
    /// reports lifetime coin progress. GameOverPanel opens in both cases.
    /// </summary>
    private void OnGameOver()
    {
        if (gameState.ZenModeActive)
        {
            RadialMeterGameObject.SetActiveRecursively(false);
        }
        else
        {
            long score = gameState.CurrentScore;

            // Reports every threshold reached, not only the highest; a score of 120,000 earns
            // indices 0, 1 and 2. The save key is found by offset from SingleScore0, so those enum
            // members must be consecutive in this order.
            for (int i = SingleRunObjectiveScores.Length - 1; i >= 0; i--)
            {
                if (score >= SingleRunObjectiveScores[i])
                {
                    F84GameCenterBinding.ReportAchievement(SingleRunObjectiveIDs[i], 1);
                    GameState.SaveKey saveKey = (GameState.SaveKey)((int)GameState.SaveKey.SingleScore0 + i);
                    gameState.SetIsObjectiveEarned(saveKey, true);
                }
            }

            gameState.Coins += currentCoinCount;
            gameState.TotalCoins += currentCoinCount;

            if (currentCoinCount > gameState.MostCoins)
            {
                gameState.MostCoins = currentCoinCount;
                F84GameCenterBinding.ReportScore("com.lanvadex.survivalrun.coinsrecovered", currentCoinCount);
            }
            if (gameState.CurrentDistance > gameState.LongestRun)
            {
                gameState.LongestRun = gameState.CurrentDistance;
                F84GameCenterBinding.ReportScore("com.lanvadex.survivalrun.meterstraveled", gameState.LongestRun);
            }
            gameState.TotalDistance += gameState.CurrentDistance;

            // Runs after TotalCoins was increased, so this run's coins count. Reached thresholds
            // report 1 and the others report the fraction. Example: 25,000 lifetime coins earns
            // TotalCoins0 and TotalCoins1, and reports 0.25 toward 100,000 and 0.05 toward
            // 500,000.
            for (int i = TotalCoinsObjectives.Length - 1; i >= 0; i--)
            {
                if (gameState.TotalCoins >= TotalCoinsObjectives[i])
                {
                    F84GameCenterBinding.ReportAchievement(TotalCoinsObjectiveIDs[i], 1);
                    GameState.SaveKey saveKey = (GameState.SaveKey)((int)GameState.SaveKey.TotalCoins0 + i);
                    gameState.SetIsObjectiveEarned(saveKey, true);
                }
                else
                {
                    float percentComplete = (float)gameState.TotalCoins / (float)TotalCoinsObjectives[i];
                    if (percentComplete > 1.0f)
                    {
                        percentComplete = 1.0f;
                    }
                    F84GameCenterBinding.ReportAchievement(TotalCoinsObjectiveIDs[i], percentComplete);
                }
            }

            RadialMeterGameObject.SetActiveRecursively(false);
        }
        uiPanelManager.BringIn("GameOverPanel");
    }
    #endregion

    #region Distance Marker
    /// <summary>
    /// Skipped in zen mode. With the MarathonNumber gear, each unit of the marker's value is worth
    /// three points, so 1000 gives 3,000 points and the text "3,000 POINTS". The marker slides from
    /// y 10 down to the y captured in Start, then back up 3 s later.
    /// </summary>
    public void ShowDistanceMarker(float value)
    {
        if (gameState.ZenModeActive)
        {
            return;
        }

        if (gameState.IsGearEquipped(StoreItem.Gear.MarathonNumber))
        {
            float score = (3.0f * value);
            gameState.CurrentScore += (long)score;
            ShowItemUsedText(score.ToString("n0") + " POINTS");
            // Must come after ShowItemUsedText, which hides the title at its end. Shown here, the
            // title accompanies the points message.
            ItemUsedTitleText.gameObject.SetActiveRecursively(true);
        }
        DistanceMarkerText.Text = value.ToString("n0") + "m";
        AudioMgr.Instance.PlayAtVolume(SfxDistanceMark, 1.0f);
        Adventurer.Instance.OnGoodVo();
        iTween.MoveTo(DistanceMarkerTransform.gameObject, iTween.Hash("y", initialDistanceMarkerY, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
        Invoke("HideDistanceMarker", 3.0f);
    }

    private void HideDistanceMarker()
    {
        iTween.MoveTo(DistanceMarkerTransform.gameObject, iTween.Hash("y", 10, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
    }
    #endregion

    #region Boost
    /// <summary>
    /// Reports the head-start achievement, boosts by 200 / 15 ≈ 13.33, and removes both buttons.
    /// </summary>
    private void OnSuperBoostPressed()
    {
        F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.HeadStart", 1);
        GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.HeadStart, true);
        float boostAmount = 200.0f / 15.0f;
        Adventurer.Instance.TurnOnBoost(boostAmount, true, false);
        HideBoostButtons();
    }

    /// <summary>
    /// Does the same for the larger head start: it boosts by 500 / 15 ≈ 33.33, with the third
    /// TurnOnBoost argument true.
    /// </summary>
    private void OnMegaBoostPressed()
    {
        F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.SuperHeadStart", 1);
        GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperHeadStart, true);
        float boostAmount = 500.0f / 15.0f;
        Adventurer.Instance.TurnOnBoost(boostAmount, true, true);
        HideBoostButtons();
    }

    /// <summary>
    /// Clears both flags that IsSuperBoostAvailableNow and IsMegaBoostAvailableNow expose.
    /// </summary>
    public void HideBoostButtons()
    {
        SuperBoost.SetActiveRecursively(false);
        MegaBoost.SetActiveRecursively(false);
        isSuperBoostAvailableNow = false;
        isMegaBoostAvailableNow = false;
    }
    #endregion

    #region Chopper Callsign
    /// <summary>
    /// Zen mode hides all chopper icons, whatever the state. ReadyForCall shows the icon for the
    /// chopper kind without the pulse, FlyingOver adds the pulse, and any other state hides all
    /// three.
    /// </summary>
    private void OnChopperStateChange(Chopper.ChopperState newState)
    {
        if (gameState.ZenModeActive)
        {
            HelicopterIcon.SetActiveRecursively(false);
            HelicopterPlusIcon.SetActiveRecursively(false);
            HelicopterPulse.SetActiveRecursively(false);
            return;
        }
        if (newState == Chopper.ChopperState.ReadyForCall)
        {
            if (chopper.IsSuperChopper)
            {
                HelicopterPlusIcon.SetActiveRecursively(true);
            }
            else
            {
                HelicopterIcon.SetActiveRecursively(true);
            }
            HelicopterPulse.SetActiveRecursively(false);
        }
        else if (newState == Chopper.ChopperState.FlyingOver)
        {
            if (chopper.IsSuperChopper)
            {
                HelicopterPlusIcon.SetActiveRecursively(true);
            }
            else
            {
                HelicopterIcon.SetActiveRecursively(true);
            }
            HelicopterPulse.SetActiveRecursively(true);
        }
        else
        {
            HelicopterIcon.SetActiveRecursively(false);
            HelicopterPlusIcon.SetActiveRecursively(false);
            HelicopterPulse.SetActiveRecursively(false);
        }
    }
    #endregion

    #region Death
    private void OnDeath()
    {
        HideBoostButtons();
    }
    #endregion

    #region Movement State
    /// <summary>
    /// Shows one status icon per movement state. Running and Paragliding share the run icon, and
    /// Sliding and InclineSliding share the slide icon. States not listed leave the icons as they
    /// were.
    /// </summary>
    public void OnMovementStateChanged(Adventurer.MovementState movementState)
    {
        if (movementState == Adventurer.MovementState.Running || movementState == Adventurer.MovementState.Paragliding)
        {
            IconRun.active = true;
            IconJump.active = false;
            IconSlide.active = false;
            IconDeath.active = false;

        }
        else if (movementState == Adventurer.MovementState.Jumping)
        {
            IconRun.active = false;
            IconJump.active = true;
            IconSlide.active = false;
            IconDeath.active = false;
        }
        else if (movementState == Adventurer.MovementState.Dead)
        {
            IconRun.active = false;
            IconJump.active = false;
            IconSlide.active = false;
            IconDeath.active = true;
        }
        else if (movementState == Adventurer.MovementState.Sliding || movementState == Adventurer.MovementState.InclineSliding)
        {
            IconRun.active = false;
            IconJump.active = false;
            IconSlide.active = true;
            IconDeath.active = false;
        }
    }
    #endregion

    #region UI Updates
    /// <summary>
    /// Activates only the image whose index equals meterLevel, so exactly one stage image shows
    /// when the array has at least MeterLevelCount entries.
    /// </summary>
    private void UpdateMeterLevelImages()
    {
        for (int i = 0; i < MeterLevelGameObjects.Length; i++)
        {
            MeterLevelGameObjects[i].SetActiveRecursively(i == meterLevel);
        }
    }
    #endregion

    #region Controller
    /// <summary>
    /// On the panel with index 1, the menu button brings in PausePanel and then toggles pause; on
    /// index 7 it only toggles. Buttons A to H act only on index 7, where they bring back
    /// GameplayPanel and toggle pause.
    /// </summary>
    private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
    {
        if (buttonValue == F84iCadeManager.iCadeState.MENU_BUTTON)
        {
            if (uiPanelManager.CurrentPanel.index == 1)
            {
                uiPanelManager.BringIn("PausePanel");
                OnPausePressed();
            }
            else if (uiPanelManager.CurrentPanel.index == 7)
            {
                OnPausePressed();
            }
        }
        else if (buttonValue == F84iCadeManager.iCadeState.A ||
                 buttonValue == F84iCadeManager.iCadeState.B ||
                 buttonValue == F84iCadeManager.iCadeState.C ||
                 buttonValue == F84iCadeManager.iCadeState.D ||
                 buttonValue == F84iCadeManager.iCadeState.E ||
                 buttonValue == F84iCadeManager.iCadeState.F ||
                 buttonValue == F84iCadeManager.iCadeState.G ||
                 buttonValue == F84iCadeManager.iCadeState.H)
        {
            if (uiPanelManager.CurrentPanel.index == 7)
            {
                uiPanelManager.BringIn("GameplayPanel");
                OnPausePressed();
            }
        }
    }
    #endregion

    #region HUD Icons
    /// <summary>
    /// Shows a utility icon when the player owns at least one and zen mode is off, then repacks the
    /// icons.
    /// </summary>
    private void OnUtilityUpdated(StoreItem.Utility utility)
    {
        switch (utility)
        {
            case StoreItem.Utility.Hatchet:
                if (gameState.HatchetCount > 0 && !GameState.Instance.ZenModeActive)
                {
                    HatchetIcon.SetActiveRecursively(true);
                }
                else
                {
                    HatchetIcon.SetActiveRecursively(false);
                }
                break;
            case StoreItem.Utility.Hercules:
                if (gameState.HerculesCount > 0 && !GameState.Instance.ZenModeActive)
                {
                    HerculesIcon.SetActiveRecursively(true);
                }
                else
                {
                    HerculesIcon.SetActiveRecursively(false);
                }
                break;
            case StoreItem.Utility.SpiritOfAdventure:
                if (gameState.SpiritOfAdventureCount > 0 && !GameState.Instance.ZenModeActive)
                {
                    SoAIcon.SetActiveRecursively(true);
                }
                else
                {
                    SoAIcon.SetActiveRecursively(false);
                }
                break;
        }
        UpdateUtilityPositions();
    }

    /// <summary>
    /// Packs the owned utilities into slots 0, 1 and 2 in the fixed order Hatchet, Spirit of
    /// Adventure, Hercules. Example: no hatchet, two SoA and one Hercules puts SoA in slot 0 and
    /// Hercules in slot 1. Ownership is checked regardless of zen mode.
    /// </summary>
    private void UpdateUtilityPositions()
    {
        int index = 0;
        if (gameState.HatchetCount > 0)
        {
            HatchetIcon.transform.localPosition = UtilityIconPositions[index];
            index++;
        }
        if (gameState.SpiritOfAdventureCount > 0)
        {
            SoAIcon.transform.localPosition = UtilityIconPositions[index];
            index++;
        }
        if (gameState.HerculesCount > 0)
        {
            HerculesIcon.transform.localPosition = UtilityIconPositions[index];
            index++;
        }
    }
    #endregion

    #region Arrows
    /// <summary>
    /// Shows the left arrow for 0.75 s, after which HideTreasureArrows hides both sides.
    /// </summary>
    private void OnEnterLeftTreasure()
    {
        TreasureArrowLeft.SetActiveRecursively(true);
        Invoke("HideTreasureArrows", 0.75f);
    }

    private void OnEnterRightTreasure()
    {
        TreasureArrowRight.SetActiveRecursively(true);
        Invoke("HideTreasureArrows", 0.75f);
    }

    private void HideTreasureArrows()
    {
        TreasureArrowLeft.SetActiveRecursively(false);
        TreasureArrowRight.SetActiveRecursively(false);
    }

    private void HideGPSArrows()
    {
        GPSArrowLeft.SetActiveRecursively(false);
        GPSArrowRight.SetActiveRecursively(false);
    }
    #endregion

    #region GPS
    /// <summary>
    /// Requires the GPS gear and no active boost. A corner piece shows one arrow and an
    /// Intersection shows both. Each arrow starts at the centre and moves by (-2, 0, 0) over 0.5 s,
    /// and its tween end calls HideGPSArrows, which hides both.
    /// </summary>
    private void OnEnterTurnTrigger(PlatformPiece platform)
    {
        if (gameState.IsGearEquipped(StoreItem.Gear.GPS) && !Adventurer.Instance.IsBoostEnabled)
        {
            Vector3 amount = new Vector3(-2, 0, 0);
            if (platform.PieceType == PlatformPiece.PlatformType.CornerLeft || platform.PieceType == PlatformPiece.PlatformType.Intersection)
            {
                GPSArrowLeft.SetActiveRecursively(true);
                GPSArrowLeft.transform.localPosition = Vector3.zero;

                iTween.MoveBy(GPSArrowLeft, iTween.Hash("amount", amount, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "HideGPSArrows"));
            }
            if (platform.PieceType == PlatformPiece.PlatformType.CornerRight || platform.PieceType == PlatformPiece.PlatformType.Intersection)
            {
                GPSArrowRight.SetActiveRecursively(true);
                GPSArrowRight.transform.localPosition = Vector3.zero;

                iTween.MoveBy(GPSArrowRight, iTween.Hash("amount", amount, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "HideGPSArrows"));
            }
        }
    }
    #endregion

    #region SoA & Flare Always Appear Message
    private void OnSpiritOfAdventureEnabled()
    {
        ShowItemUsedText("SPIRIT OF ADVENTURE!");
    }

    private void OnFlareEnabled()
    {
        ShowItemUsedText("FLARE ACTIVATED!");
    }

    /// <summary>
    /// Pops the message in from scale 0 over 0.25 s, holds it for 1 s, then scales it out over 0.25
    /// s, about 1.5 s in all; afterwards the text object stays active at scale 0. The title is
    /// hidden on every call, so callers that want it must show it after this returns.
    /// </summary>
    private void ShowItemUsedText(string message)
    {
        ItemUsedText.Text = message;
        ItemUsedText.gameObject.SetActiveRecursively(true);
        ItemUsedText.transform.localScale = Vector3.zero;

        Tween inTween =
        new Tween(ItemUsedText.transform, 0.25f,
        itemUsedInTweenConfig,
        null);

        Tween outTween =
        new Tween(ItemUsedText.transform, 0.25f,
        itemUsedOutTweenConfig,
        null);

        TweenChain chain = new TweenChain();
        chain.append(
        inTween)
                        .appendDelay(1.0f)
                        .append(outTween);
        chain.play();
        ItemUsedTitleText.gameObject.SetActiveRecursively(false);

    }

    #endregion
}
