using UnityEngine;

/// <summary>
/// GameplayPanel
/// </summary>
public class GameplayPanel : MonoBehaviour
{
	/// <summary>
    /// The number of levels in the meter.
    /// </summary>
    private const int MeterLevelCount = 4;
	
	/// <summary>
    /// The number of coins required to fill up a single meter level.
    /// </summary>
	private const int CoinCountPerMeter = 100;
	
	/// <summary>
    /// The number of times per second the score is updated. Used for conserving GUI text mesh generation.
    /// </summary>
	private const float ScoreUpdatesPerSecond = 15f;
	
	/// <summary>
    /// The time in seconds between score updates.
    /// </summary>
	private const float ScoreUpdateTime = 1f / ScoreUpdatesPerSecond;
	
	/// <summary>
    /// The number of tutorial slides.
    /// </summary>
	private const int TutorialSlideCount = 4;
	
	/// <summary>
	/// An array of GameObjects holding the filled meter images.
	/// 
	/// The first element should be all neutral (green) coins and the rest should have progressively
	/// more gold-colored coins.
	/// </summary>
	public GameObject[] MeterLevelGameObjects;
	
	/// <summary>
	/// Object containing 3d sounds
	/// </summary>
	public GameObject[] ObjSnd3d;
	
	/// <summary>
	/// The GUI text for the score.
	/// </summary>
	public SpriteText ScoreText;
	
	/// <summary>
	/// The GUI text for the coin count.
	/// </summary>
	public SpriteText CoinText;

	/// <summary>
	/// The GUI text for the level display.
	/// </summary>
	public SpriteText LevelText;

	/// <summary>
	/// The level text background image.
	/// </summary>
	public GameObject LevelTextBG;
	
	/// <summary>
	/// GameObjects containing the tutorial pages.
	/// </summary>
	public GameObject[] TutorialGameObjects;
	
	/// <summary>
	/// The tutorial arrow.
	/// </summary>
	public GameObject TutorialArrow;
	
	/// <summary>
	/// The distance marker transform.
	/// </summary>
	public Transform DistanceMarkerTransform;
	
	/// <summary>
	/// The distance marker text.
	/// </summary>
	public SpriteText DistanceMarkerText;
	
	/// <summary>
	/// The meter particles.
	/// </summary>
	public ParticleSystem MeterParticles;
	
	/// <summary>
	/// The radial meter game object.
	/// </summary>
	public GameObject RadialMeterGameObject;
	
	/// <summary>
	/// The animation for the radial meter mask.
	/// </summary>
	public Animation MaskAnimation;
	
	/// <summary>
	/// The helicopter icon game object.
	/// </summary>
	public GameObject HelicopterIcon;

	/// <summary>
	/// The helicopter icon game object for Chopper +.
	/// </summary>
	public GameObject HelicopterPlusIcon;

	public GameObject HelicopterPulse;

	/// <summary>
	/// The super boost.
	/// </summary>
	public GameObject SuperBoost;
	
	/// <summary>
	/// The mega boost.
	/// </summary>
	public GameObject MegaBoost;
	
	public GameObject IconRun;
	public GameObject IconSlide;
	public GameObject IconJump;
	public GameObject IconDeath;
	
	public Chopper chopper;
	public GameObject WorldCameraGameObject;
	public Camera GUICamera;
	
	/// <summary>
	/// The pause countdown text.
	/// </summary>
	public SpriteText PauseCountdownText;
	
	/// <summary>
	/// The pause button GameObject.
	/// </summary>
	public GameObject PauseButton;

	/// <summary>
	/// The zen mode game object.
	/// </summary>
	public GameObject ZenModeGameObject;
	public GameObject coinCounterBG;
	public GameObject HatchetIcon;
	public GameObject SoAIcon;
	public GameObject HerculesIcon;
	public GameObject TreasureArrowLeft;
	public GameObject TreasureArrowRight;
	public GameObject GPSArrowLeft;
	public GameObject GPSArrowRight;
	public SpriteText ItemUsedTitleText;
	public SpriteText ItemUsedText;
	
	/// <summary>
	/// Indexed by meterLevel after a fill. The first fill adds (100 + 500) × player level, the
	/// second (250 + 500) × level, and the third and later (500 + 500) × level.
	/// </summary>
	private static int[] MeterFillValues = new int[] { 0, 100, 250, 500 };
	/// <summary>
	/// Indexed by CoinValueLevel from 0 to 10. float.MaxValue means that step is never reached. For
	/// example, level 1 doubles past 1500 m, and level 6 triples past 3000 m.
	/// </summary>
	private static float[] DoubleCoinValueDistances = new float[] { float.MaxValue, 1500f, 1400f, 1300f, 1200f, 1000f, 1000f, 1000f, 1000f, 1000f, 1000f };
	private static float[] TripleCoinValueDistances = new float[] { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue, 3000f, 2750f, 2500f, 2250f, 2000f };
	/// <summary>
	/// Indexed by MegaCoinLevel. These amounts are added without the per-coin multipliers.
	/// </summary>
	private static int[] MegaCoinValues = new int[] { 25, 25, 50, 75, 100, 125, 150, 175, 200, 225, 250 };
	/// <summary>
	/// Filled in Start in Hatchet, SoA, Hercules order. Visible icons are packed into these slots
	/// starting from the first.
	/// </summary>
	private Vector3[] UtilityIconPositions;
	
	/// <summary>
	/// The scores and IDs are parallel arrays, and index i also offsets from
	/// SingleRunObjectiveKeys.First. All three must keep the same order.
	/// </summary>
	private static long[] SingleRunObjectiveScores = new long[] { 10000L, 50000L, 100000L, 500000L, 1000000L, 5000000L, 10000000L };
	private static string[] SingleRunObjectiveIDs = new string[] { "GPGS_ACHIEVEMENT_SINGLE_RUN_0", "GPGS_ACHIEVEMENT_SINGLE_RUN_1", "GPGS_ACHIEVEMENT_SINGLE_RUN_2", "GPGS_ACHIEVEMENT_SINGLE_RUN_3", "GPGS_ACHIEVEMENT_SINGLE_RUN_4", "GPGS_ACHIEVEMENT_SINGLE_RUN_5", "GPGS_ACHIEVEMENT_SINGLE_RUN_6" };
	private static long[] SinlgeRunNoPowerUpObjectives= new long[] { 500000L, 1000000L };
	private static long[] TotalRunObjectiveScores = new long[] { 100000000L, 500000000L };
	/// <summary>
	/// This array and TotalCoinsObjectiveIDs are parallel and also map to
	/// TotalCoinsObjectiveKeys.First + i, so their order must match.
	/// </summary>
	private static long[] TotalCoinsObjectives = new long[] { 1000L, 10000L, 100000L, 500000L };
	private static string[] TotalCoinsObjectiveIDs = new string[] { "GPGS_ACHIEVEMENT_TOTAL_COINS_0", "GPGS_ACHIEVEMENT_TOTAL_COINS_1", "GPGS_ACHIEVEMENT_TOTAL_COINS_2", "GPGS_ACHIEVEMENT_TOTAL_COINS_3" };
	
	private AnimationState maskAnimationState;
	private float initialDistanceMarkerY;
	
	private long currentCoinCount;
	private int currentCoinCountPerMeter;
	private int currentStageCoinCount;
	private int meterLevel;
	private int tutorialIndex;
	private int arrowIndex;
	private bool wasPowerUpCollected;
	
	/// <summary>
	/// A single coin is worth the product of these three multipliers. For example, 3 × 3 × 2 = 18
	/// coins.
	/// </summary>
	private int coinValueMultiplier = 1;
	private int coinMagnetMultiplier = 1;
	private int counterfeitMultiplier = 1;
	
	private float scoreTimer;
	
	/// <summary>
	/// The index of the element that should appear in the countdown.
	/// </summary>
	private int pauseCountdownNumber;

	public AudioSource[] GameSource;
	public AudioSource[] Sounds3d;
	public AudioSource SndWaterfall;

	public MusicManager MusicMgr;
	private bool[] bSourcesWerePlaying;
	
	public AudioClip SfxMeterParticles;
	public AudioClip SfxDistanceMark;
	public AudioClip SfxObjective;
	public AudioClip SfxTutorialEcho;
	public AudioClip VoLetsDoIt;	
	
	private GameState gameState;
	private bool isInitialized;
	private bool isPaused;
	
	private TweenConfig itemUsedInTweenConfig;
	private TweenConfig itemUsedOutTweenConfig;
	private Vector3 pauseCountdownTextInitialPosition;

	private F84SkillzManager skillzManager;
		
	/// <summary>
	/// OnEnable is called when the GameObject attached to this script is enabled in the scene.
	/// </summary>
	void OnEnable()
	{
		// Each enable adds these handlers, and OnDisable removes the same set. The two lists must
		// stay matched or handlers stack up across enables.
		Collectible.collected		+= OnCoinCollected;
		PowerUp.Collected			+= OnPowerUpCollected;
		GameState.StartNewGame 		+= this.OnStartNewGame;
		GameWorld.startTutorialStage+= this.ShowTutorial;
		GameWorld.DistanceMarkerHit	+= this.ShowDistanceMarker;
		GameWorld.enterLeftTreasure	+= OnEnterLeftTreasure;
		GameWorld.enterRightTreasure+= OnEnterRightTreasure;
		GameState.GameOver			+= OnGameOver;
		Adventurer.beginTrip		+= ResetMeter;
		Adventurer.magnetDisabled	+= TurnOffMagnet;
		Adventurer.death			+= OnDeath;
		Adventurer.movementStateChanged	+= OnMovementStateChanged;
		Adventurer.utilityUpdated	+= OnUtilityUpdated;
		Adventurer.enterTurnTrigger	+= OnEnterTurnTrigger;
		Adventurer.flareEnabled		+= OnFlareEnabled;
		Adventurer.spiritOfAdventureEnabled	+= OnSpiritOfAdventureEnabled;
		
		Chopper.StateChange			+= this.OnChopperStateChange;
		
		F84iCadeManager.buttonDown	+= OnControllerButtonDown;
		
		InputManager.startButtonPressed	+= OnStartButtonPressed;
		InputManager.leftTriggerPressed	+= OnLeftTriggerPressed;
		InputManager.rightTriggerPressed	+= OnRightTriggerPressed;
		
		SessionStats.Instance.UpdateGameFlow(name);
		
		// The player's sources are fetched on every enable, and bSourcesWerePlaying is sized to
		// match so pause and resume index the same sources.
		GameSource = GameObject.FindGameObjectWithTag("Player").GetComponents<AudioSource>();
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
	
		bSourcesWerePlaying = new bool[GameSource.Length];
		
		// The pause button is anchored to the GUI camera's right screen edge, then dropped by a
		// fixed amount that differs when GameState.FACEBOOK is set.
		Vector3 sw = new Vector3(GUICamera.pixelRect.x + GUICamera.pixelRect.width, 0f, 0f);
		Vector3 topright = GUICamera.ScreenToWorldPoint(sw);
		if(GameState.FACEBOOK){
			topright.y -= 6f;
		}else{
			topright.y -= 6.375025f;
		}
		topright.z = 0f;
		PauseButton.transform.localPosition = topright;
	}
	
	/// <summary>
	/// OnDisable is called when the GameObject attached to this script becomes disabled in the scene.
	/// </summary>
	void OnDisable()
	{
		Collectible.collected		-= OnCoinCollected;
		PowerUp.Collected			-= OnPowerUpCollected;
		GameState.StartNewGame 		-= this.OnStartNewGame;
		GameWorld.startTutorialStage-= this.ShowTutorial;
		GameWorld.DistanceMarkerHit	-= this.ShowDistanceMarker;
		GameWorld.enterLeftTreasure	-= OnEnterLeftTreasure;
		GameWorld.enterRightTreasure-= OnEnterRightTreasure;
		GameState.GameOver			-= OnGameOver;
		Adventurer.beginTrip		-= ResetMeter;
		Adventurer.magnetDisabled	-= TurnOffMagnet;
		Adventurer.death			-= OnDeath;
		Adventurer.movementStateChanged -= OnMovementStateChanged;
		Adventurer.utilityUpdated	-= OnUtilityUpdated;
		Adventurer.enterTurnTrigger	-= OnEnterTurnTrigger;
		Adventurer.flareEnabled		-= OnFlareEnabled;
		Adventurer.spiritOfAdventureEnabled	-= OnSpiritOfAdventureEnabled;
		
		Chopper.StateChange			-= this.OnChopperStateChange;
		
		F84iCadeManager.buttonDown	-= OnControllerButtonDown;
		
		InputManager.startButtonPressed	-= OnStartButtonPressed;
		InputManager.leftTriggerPressed	-= OnLeftTriggerPressed;
		InputManager.rightTriggerPressed	-= OnRightTriggerPressed;
	}
	
	void OnDestroy()
	{
		// StartRibMinigame is subscribed in Start, not OnEnable. It stays live while the panel is
		// disabled and is only removed on destroy.
		GameState.StartRibMinigame -= OnStartRibMinigame;
	}
	
	private void OnStartRibMinigame(){
		// This moves the panel out of view, cancels every pending Invoke including the intro, and
		// marks the runner Dead.
		gameObject.transform.position = new Vector3(0, -100, -5);
		CancelInvoke();
		CancelInvoke("OnIntroComplete");
		HideBoostButtons();
		Adventurer.Instance.movementState = Adventurer.MovementState.Dead;
	}
	
	/// <summary>
	/// Called when a new game is starting.
	/// </summary>
	public void OnStartNewGame()
	{
		WorldCameraGameObject.active = true;
		PauseButton.SetActiveRecursively(true);
		
		ScoreText.Text = "0";
		currentCoinCount = 0;
		// A meter fills every 100 coins, or every 50 with the CoinCounter gear.
		currentCoinCountPerMeter = CoinCountPerMeter;
		if(gameState.IsGearEquipped(StoreItem.Gear.CoinCounter)){
			currentCoinCountPerMeter /= 2;
		}
		CoinText.Text = "0";
		
		LevelText.Text = GameState.Instance.CurrentLevel.ToString();
		
		Vector3 temp = DistanceMarkerTransform.localPosition;
		temp.y = 10f;
		DistanceMarkerTransform.localPosition = temp;
		PauseCountdownText.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		
		RadialMeterGameObject.SetActiveRecursively(true);
		
		// ResetMeter and the CancelInvoke below clear every timer left from the previous run.
		// OnIntroComplete is scheduled after both, so it survives.
		ResetMeter();
		
		coinValueMultiplier = 1;
		coinMagnetMultiplier = 1;
		
		counterfeitMultiplier = GameState.Instance.CoinCounterfeit ? 2 : 1;

		//override counterfeit multiplier if in skillz mode
		if (skillzManager.inGame) {
			// When skillzManager.inGame is set, there is no counterfeit doubling, no zen mode and
			// no tutorial.
			counterfeitMultiplier = 1;
			gameState.ZenModeActive = false;
			gameState.IsTutorialActive = false;
			
		}
		
		//hide level text if we're in a skillz tournament
		LevelText.gameObject.SetActiveRecursively(!skillzManager.inGame);
		LevelTextBG.SetActiveRecursively(!skillzManager.inGame);
		scoreTimer = 0f;
		pauseCountdownNumber = 3;
		
		for(int i = 0; i < TutorialGameObjects.Length; ++i){
			TutorialGameObjects[i].SetActiveRecursively(false);
		}
		TutorialArrow.SetActiveRecursively(false);
		
		tutorialIndex = 0;
		arrowIndex = 0;
		wasPowerUpCollected = false;
		isPaused = false;
		
		SuperBoost.SetActiveRecursively(false);
		MegaBoost.SetActiveRecursively(false);
		
		CancelInvoke();
		
		ZenModeGameObject.SetActiveRecursively(gameState.ZenModeActive);
		coinCounterBG.SetActiveRecursively(!gameState.ZenModeActive);
		
		if(gameState.ZenModeActive){
			CoinText.Text = string.Empty;
			ScoreText.Text = string.Empty;
			ZenModeGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			// The zen badge starts shrinking after 3.25 s and is gone by 3.5 s, before
			// OnIntroComplete fires at 4.25 s.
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
		
		SessionStats.Instance.OnRunStart();
	}
	
	/// <summary>
	/// In zen mode the label is spelled out. Outside the tutorial, the boost buttons are offered
	/// according to the consumables in stock.
	/// </summary>
	private void OnIntroComplete(){
		if(gameState.ZenModeActive){
			ScoreText.Text = string.Empty;
			ZenModeGameObject.SetActiveRecursively(false);
			InvokeRepeating("SpellOutZenMode", 0.075f, 0.075f);
		}
		
		if(!gameState.IsTutorialActive){
			// With both head starts in stock, both buttons are shown side by side; with one, it is
			// centred. SuperBoost pairs with HeadStartCount and hasSuperParagliderAvailable.
			// MegaBoost pairs with SuperHeadStartCount and hasParagliderAvailable.
			if(gameState.HeadStartCount > 0 && gameState.SuperHeadStartCount > 0 && !gameState.ZenModeActive && skillzManager.consumablesAllowed){
				SuperBoost.SetActiveRecursively(true);
				MegaBoost.SetActiveRecursively(true);
				
				SuperBoost.transform.position = new Vector3(-2f, 10f, 0f);
				MegaBoost.transform.position = new Vector3(2f, 10f, 0f);
				
				Adventurer.Instance.hasParagliderAvailable = true;
				Adventurer.Instance.hasSuperParagliderAvailable = true;
			}else if(gameState.HeadStartCount > 0 && !gameState.ZenModeActive && skillzManager.consumablesAllowed){
				SuperBoost.SetActiveRecursively(true);
				SuperBoost.transform.position = new Vector3(0f, 10f, 0);
				
				Adventurer.Instance.hasSuperParagliderAvailable = true;
			}else if(gameState.SuperHeadStartCount > 0 && !gameState.ZenModeActive && skillzManager.consumablesAllowed){
				MegaBoost.SetActiveRecursively(true);
				MegaBoost.transform.position = new Vector3(0f, 10f, 0);
				
				Adventurer.Instance.hasParagliderAvailable = true;
			}
			// The boost offer expires 5 s after the intro.
			Invoke("HideBoostButtons", 5f);
			
			chopper.OnRefuelComplete();
			
			OnUtilityUpdated(StoreItem.Utility.Hatchet);
			OnUtilityUpdated(StoreItem.Utility.Hercules);
			OnUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
		}
	}
	
	/// <summary>
	/// One character is added per 0.075 s tick, so a label of 8 characters takes 0.6 s. The repeat
	/// stops once the lengths match.
	/// </summary>
	private void SpellOutZenMode(){
		char[] zenMode = Localization.instance.Get("Generic.TrainingMode").ToCharArray();
		if(ScoreText.Text.Length < zenMode.Length){
			ScoreText.Text += zenMode[ScoreText.Text.Length];
		}
		if(ScoreText.Text.Length == zenMode.Length){
			CancelInvoke("SpellOutZenMode");
		}
	}

	/// <summary>
	/// Each tutorial event shows the slide at tutorialIndex. The slide hides after 3 s, and the
	/// index advances 0.5 s later in OnHideTutorialComplete.
	/// </summary>
	private void ShowTutorial(){
		if(tutorialIndex == TutorialSlideCount - 1){
			AudioMgr.Instance.PlayAtVolume(VoLetsDoIt, 1f);
		}else{
			AudioMgr.Instance.PlayAtVolume(SfxTutorialEcho, 1f);
		}
		TutorialGameObjects[tutorialIndex].SetActiveRecursively(true);
		TutorialGameObjects[tutorialIndex].transform.localScale = new Vector3(1f, 1f, 1f);
		iTween.ScaleFrom(TutorialGameObjects[tutorialIndex], iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic));
		Invoke("HideTutorial", 3f);
		// Eight arrows are scheduled across slides 0 to 2. arrowIndex counts them and picks each
		// arrow's direction.
		if(tutorialIndex == 0){
			Invoke("ShowArrow", 5.4f);
			Invoke("ShowArrow", 8.95f);
			Invoke("ShowArrow", 12.4f);
			Invoke("ShowArrow", 15.9f);
		}else if(tutorialIndex == 1){
			Invoke("ShowArrow", 3.75f);
			Invoke("ShowArrow", 6f);
		}else if(tutorialIndex == 2){
			Invoke("ShowArrow", 3.5f);
			Invoke("ShowArrow", 5.8f);
		}else if(tutorialIndex == 3){
			// The last slide clears the tutorial flag, so later runs skip it.
			gameState.IsTutorialActive = false;
		}
	}
	
	private void HideTutorial(){
		iTween.ScaleTo(TutorialGameObjects[tutorialIndex], iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInCubic));
		Invoke("OnHideTutorialComplete", 0.5f);
	}
	
	private void ShowArrow(){
		TutorialArrow.SetActiveRecursively(true);
		TutorialArrow.transform.localPosition = Vector3.zero;
		float zRotation = 0f;
		// Arrows 0–1 point at 0°, 2–3 at 180°, 4–5 at 90° and 6–8 at -90°. Any later arrow stays
		// at 0°.
		if(arrowIndex < 2){
			zRotation = 0f;
		}else if(arrowIndex < 4){
			zRotation = 180f;
		}else if(arrowIndex < 6){
			zRotation = 90f;
		}else if(arrowIndex < 9){
			zRotation = -90f;
		}
		TutorialArrow.transform.localRotation = Quaternion.Euler(0f, 0f, zRotation);
		Vector3 amount = new Vector3(3f, 0f, 0f);
		iTween.MoveBy(TutorialArrow, iTween.Hash("amount", amount, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic, "oncompletetarget", gameObject, "oncomplete", "HideArrow"));
		++arrowIndex;
	}
	
	private void HideArrow(){
		TutorialArrow.SetActiveRecursively(false);
	}
	
	private void OnHideTutorialComplete(){
		TutorialGameObjects[tutorialIndex].SetActiveRecursively(false);
		tutorialIndex = tutorialIndex + 1;
		// After the last slide, this does what OnIntroComplete does outside the tutorial: it
		// refuels the chopper and shows the utility icons.
		if(tutorialIndex == TutorialSlideCount){
			chopper.OnRefuelComplete();
			if(gameState.ZenModeActive){
				ScoreText.Text = Localization.instance.Get("Generic.TrainingMode");
			}
			OnUtilityUpdated(StoreItem.Utility.Hatchet);
			OnUtilityUpdated(StoreItem.Utility.Hercules);
			OnUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
		}
	}
	
	/// <summary>
	/// Resets Player's Coin Meter 
	/// </summary>
	public void ResetMeter()
	{
		// This cancels every pending Invoke on this component, not just meter timers. It runs on
		// each beginTrip as well as on a new game.
		CancelInvoke();
		currentStageCoinCount = 0;
		meterLevel = 0;
		MaskAnimation.Play();
		// Speed 0 freezes the mask animation, so normalizedTime works as the meter fill fraction
		// set by hand.
		maskAnimationState.speed = 0f;
		maskAnimationState.normalizedTime = 0f;
		UpdateMeterLevelImages();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		skillzManager = F84SkillzManager.instance;
		gameState = GameState.Instance;
		
		initialDistanceMarkerY = DistanceMarkerTransform.localPosition.y;
		// MaskAnimation must contain a clip named "Mask".
		maskAnimationState = MaskAnimation["Mask"];
		GameState.StartRibMinigame += OnStartRibMinigame;
		
		pauseCountdownTextInitialPosition = PauseCountdownText.transform.localPosition;
		
		UtilityIconPositions = new Vector3[]{HatchetIcon.transform.localPosition, SoAIcon.transform.localPosition, HerculesIcon.transform.localPosition};
		
		itemUsedInTweenConfig = new TweenConfig()
			.scale(1f, false)
			.setEaseType(EaseType.CubicOut);
		itemUsedOutTweenConfig = new TweenConfig()
			.scale(0f, false)
			.setEaseType(EaseType.CubicOut);
	}
	
	void Update()
	{
		scoreTimer += Time.deltaTime;
		// This runs about 15 times a second, every ~0.0667 s. Subtracting rather than zeroing
		// keeps the leftover time so the rate doesn't drift.
		if(scoreTimer > ScoreUpdateTime){
			scoreTimer -= ScoreUpdateTime;
			// The coin multiplier only rises during a run. OnStartNewGame resets it to 1.
			if(gameState.CurrentDistance > TripleCoinValueDistances[skillzManager.CoinValueLevel]){
				coinValueMultiplier = 3;
				CollectibleSpawner.CurrentColorCount = 3;
			}else if(gameState.CurrentDistance > DoubleCoinValueDistances[skillzManager.CoinValueLevel]){
				coinValueMultiplier = 2;
				CollectibleSpawner.CurrentColorCount = 2;
			}
			if(!gameState.ZenModeActive){
				ScoreText.Text = gameState.CurrentScore.ToString("n0");
			}
			
			// While no power-up has been taken, these achievements are reported again on every
			// tick past each threshold.
			if(!wasPowerUpCollected && gameState.CurrentScore > 500000L){
				F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.NoPowerUp0", 1f);
				F84GooglePlayGameServices.ReportAchievement("GPGS_ACHIEVEMENT_NO_POWER_UP_0", 1f);
				gameState.SetIsObjectiveEarned(GameState.SaveKey.NoPowerUp0, true);
				if(gameState.CurrentScore > 1000000L){
					F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.NoPowerUp1", 1f);
					F84GooglePlayGameServices.ReportAchievement("GPGS_ACHIEVEMENT_NO_POWER_UP_1", 1f);
					gameState.SetIsObjectiveEarned(GameState.SaveKey.NoPowerUp1, true);
				}
			}
		}
	}
	
	/// <summary>
	/// Resumes gameplay with a 3-second countdown.
	/// </summary>
	public void ResumeGameplayWithCountdown()
	{
		// Setting isPaused first makes OnPausePressed take its resume branch and start the
		// countdown.
		isPaused = true;
		OnPausePressed();
	}
	
	private void OnBackPressed(){
		if(!isPaused){
			OnPausePressed();
			UIPanelManager.instance.BringIn("PausePanel");
		}else{
			OnPausePressed();
		}
	}
	
	/// <summary>
	/// Called when the Pause button is pressed.
	/// </summary>
	private void OnPausePressed()
	{
		Debug.Log("OnPausePressed - " + isPaused);
		// The countdown tween is named "pause", so pausing again mid-count stops it.
		iTween.StopByName(gameObject, "pause");
		if(!isPaused){
			if (GameState.FACEBOOK)
			{
				FacebookManager.Instance.OnGameplayPaused();
			}
			
			Debug.Log ("Pausing");
			System.GC.Collect();
			isPaused = true;
			// timeScale 0 freezes gameplay. The countdown ignores time scale and restores 1 when
			// it completes.
			Time.timeScale = 0f;
			RadialMeterGameObject.SetActiveRecursively(false);
			
			// pause audio
			for (int i = 0; i < GameSource.Length; i++)
			{
				// Which sources were playing is recorded so that resume restarts only those.
				bSourcesWerePlaying[i] = GameSource[i].isPlaying;
				GameSource[i].Pause ();
			}

			AudioMgr.Instance.getVoSource.Pause ();
			
			MusicMgr.Pause ();
	
			// The 3d sounds found at pause are reused on resume, then the list is cleared.
			ObjSnd3d = GameObject.FindGameObjectsWithTag("Sound3d");
			Debug.Log("3d Sounds Pause?");
			foreach(GameObject obj in ObjSnd3d)
			{
				AudioSource source = obj.GetComponent<AudioSource>();
				if(source != null){
					source.Pause();
				}
			}
		
		}else{
			
			if (GameState.FACEBOOK)
			{
				FacebookManager.Instance.OnGameplayUnpaused();
			}
			
			Debug.Log ("Unpausing");
			UIPanelManager.instance.BringIn("GameplayPanel");
			
			isPaused = false;
			PauseCountdownText.transform.localPosition = pauseCountdownTextInitialPosition;
			
			pauseCountdownNumber = 3;
			PauseCountdownText.Text = "3";
			// The value falls from 3.9 to 1.1 and is truncated when shown, so the countdown
			// displays 3, 2, 1 and never shows 0.
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "pause",
				"from", 3.9f,
				"to", 1.1f,
				"time", 2.75f,
				"ignoretimescale", true,
				"onupdate", "OnPauseCountdownUpdate",
				"oncomplete", "OnPauseCountdownComplete",
				"easetype", iTween.EaseType.linear
				)
			);
			
			RadialMeterGameObject.SetActiveRecursively(true);
			UpdateMeterLevelImages();
			// This restores the meter fill. For example, 30 of 50 coins gives 0.6.
			maskAnimationState.normalizedTime = (float)currentStageCoinCount / (float)currentCoinCountPerMeter;
			
			for (int i = 0; i < GameSource.Length; i++)
			{
				
				if(bSourcesWerePlaying[i])
				{
					GameSource[i].Play ();
				}
			}	
			
			AudioMgr.Instance.getVoSource.Play ();
			MusicMgr.Play (MusicMgr.audioTag);
			
			foreach(GameObject obj in ObjSnd3d)
			{
				AudioSource source = obj.GetComponent<AudioSource>();
				if(source != null){
					source.Play();
				}
			}
			ObjSnd3d = null;
		}
	}
	
	private void OnPauseCountdownUpdate(float newValue){
		// The text is only rebuilt when the whole number changes.
		if((int)newValue != pauseCountdownNumber){
			pauseCountdownNumber = (int)newValue;
			PauseCountdownText.Text = pauseCountdownNumber.ToString();
		}
	}
	
	private void OnPauseCountdownComplete(){
		Time.timeScale = 1f;
		PauseCountdownText.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
	}
	
	private void OnCoinCollected(GameObject collectibleGameObject)
	{
		AddCoinCount(1);
	}
	
	private void OnPowerUpCollected(PowerUp.Type type)
	{
		wasPowerUpCollected = true;
		if(type == PowerUp.Type.MegaCoin)
		{
			AddCoinCount(MegaCoinValues[skillzManager.MegaCoinLevel]);
		}else if(type == PowerUp.Type.CoinMagnet)
		{
			
			if (skillzManager.CoinMagnetLevel == 10) {
				coinMagnetMultiplier = 3;
			} else if (skillzManager.CoinMagnetLevel > 4) {
				coinMagnetMultiplier = 2;
			} else {
				coinMagnetMultiplier = 1;
			}
		}
	}
	
	private void AddCoinCount(int coinCount)
	{
		int actualCoinCount = 0;
		if(coinCount == 1){
			// Only single coins take the multipliers. Larger amounts, such as mega coins, are
			// added as given.
			actualCoinCount = coinValueMultiplier * coinMagnetMultiplier * counterfeitMultiplier;
		}else{
			actualCoinCount = coinCount;
		}
		currentCoinCount += actualCoinCount;
		gameState.CurrentCoins += actualCoinCount;
		// Each coin is worth 5 × player level points. For example, 18 coins at level 4 add 360.
		gameState.CurrentScore += actualCoinCount * 5 * getPlayerLevel();
		currentStageCoinCount += actualCoinCount;
		// A loop lets one large add fill several meters. meterLevel is capped at 3, so the top
		// bonus keeps paying.
		while(currentStageCoinCount >= currentCoinCountPerMeter){
			currentStageCoinCount -= currentCoinCountPerMeter;
			++meterLevel;
			if(meterLevel >= MeterLevelCount){
				meterLevel = MeterLevelCount - 1;
			}
			UpdateMeterLevelImages();
			gameState.CurrentScore += (MeterFillValues[meterLevel] + 500) * getPlayerLevel();
			MeterParticles.Play();
			AudioMgr.Instance.PlayAtVolume(SfxMeterParticles, 1f);
		}
		
		if(!gameState.ZenModeActive){
			CoinText.Text = currentCoinCount.ToString("n0");
		}else{
			CoinText.Text = string.Empty;
		}
		maskAnimationState.normalizedTime = (float)currentStageCoinCount / (float)currentCoinCountPerMeter;
	}
	
	private void TurnOffMagnet()
	{
		coinMagnetMultiplier = 1;
	}
	
	private void OnGameOver()
	{
		// Zen runs record no coins, distance, leaderboards or achievements.
		if(gameState.ZenModeActive){
			// disable coin meter
			RadialMeterGameObject.SetActiveRecursively(false);
			BringInResults();
			return;
		}
		
		long newScore = gameState.CurrentScore;
		// The loop runs from the highest threshold down, and every threshold met is reported, not
		// just the top one.
		for(int i = SingleRunObjectiveScores.Length - 1; i >= 0; --i){
			
			if(newScore >= SingleRunObjectiveScores[i]){
				
				F84GameCenterBinding.ReportAchievement(SingleRunObjectiveIDs[i], 1f);
				F84GooglePlayGameServices.ReportAchievement(SingleRunObjectiveIDs[i], 1f);
				
				// This relies on the single-run keys being consecutive in GameState.SaveKey.
				GameState.SaveKey objectiveKey = SingleRunObjectiveKeys.First + i;
				gameState.SetIsObjectiveEarned(objectiveKey, true);
			}
		}
		
		// TotalCoins is updated before the total-coins objectives below, so this run counts.
		gameState.Coins += currentCoinCount;
		gameState.TotalCoins += currentCoinCount;
		
		if(currentCoinCount > gameState.MostCoins){
			gameState.MostCoins = currentCoinCount;
			F84GameCenterBinding.ReportScore("com.lanvadex.survivalrun.coinsrecovered", currentCoinCount);
			F84GooglePlayGameServices.ReportLeaderboardScore("GPGS_LEADERBOARD_MOST_COINS", currentCoinCount);
		}
		if(gameState.CurrentDistance > gameState.LongestRun){
			gameState.LongestRun = gameState.CurrentDistance;
			F84GameCenterBinding.ReportScore("com.lanvadex.survivalrun.meterstraveled", gameState.LongestRun);
			F84GooglePlayGameServices.ReportLeaderboardScore("GPGS_LEADERBOARD_LONGEST_RUN", gameState.LongestRun);
		}
		gameState.TotalDistance += gameState.CurrentDistance;
		
		for(int i = TotalCoinsObjectives.Length - 1; i >= 0; --i){
			if(gameState.TotalCoins >= TotalCoinsObjectives[i]){
				F84GameCenterBinding.ReportAchievement(TotalCoinsObjectiveIDs[i], 1f);
				F84GooglePlayGameServices.ReportAchievement(TotalCoinsObjectiveIDs[i], 1f);
				
				GameState.SaveKey objectiveKey = TotalCoinsObjectiveKeys.First + i;
				gameState.SetIsObjectiveEarned(objectiveKey, true);
			}else{
				// For example, 2500 coins towards a 10000 goal reports 0.25.
				float percentComplete = (float)gameState.TotalCoins / (float)TotalCoinsObjectives[i];
				if(percentComplete > 1f){
					percentComplete = 1f;
				}
				F84GameCenterBinding.ReportAchievement(TotalCoinsObjectiveIDs[i], percentComplete);
				F84GooglePlayGameServices.ReportAchievement(TotalCoinsObjectiveIDs[i], percentComplete);
			}
		}
		
		// disable coin meter
		RadialMeterGameObject.SetActiveRecursively(false);
		
		//hide the pause button
		PauseButton.SetActiveRecursively(false);
		BringInResults();
	}

	// The results come in (a Skillz match brings in its own): first the objectives the run earned, if it earned any.
	private void BringInResults()
	{
		if(!skillzManager.inGame){
			UIPanelManager.instance.BringIn(gameState.ObjectivesLastEarned.Count > 0 ? "ObjectivesEarnedPanel" : "GameOverPanel");
		}
	}
	
	public void ShowDistanceMarker(float value)
	{
		if(gameState.ZenModeActive){
			return;
		}
		if(gameState.IsGearEquipped(StoreItem.Gear.MarathonNumber)){
			// For example, a 1000 m marker adds 3000 points.
			float bonusPoints = 3f * value;
			gameState.CurrentScore += (long)bonusPoints;
			ShowItemUsedText(bonusPoints.ToString("n0") + " POINTS");
			// ShowItemUsedText hides the title, so the title is re-shown after that call.
			ItemUsedTitleText.gameObject.SetActiveRecursively(true);
		}
		
		DistanceMarkerText.Text = value.ToString("n0") + "m";
		AudioMgr.Instance.PlayAtVolume(SfxDistanceMark, 1f);
		Adventurer.Instance.OnGoodVo();
		
		iTween.MoveTo(DistanceMarkerTransform.gameObject, iTween.Hash("y", initialDistanceMarkerY, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
		Invoke("HideDistanceMarker", 3f);
	}
	
	private void HideDistanceMarker()
	{
		iTween.MoveTo(DistanceMarkerTransform.gameObject, iTween.Hash("y", 10, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
	}
	
	private void OnSuperBoostPressed()
	{
		F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.HeadStart", 1f);
		F84GooglePlayGameServices.ReportAchievement("GPGS_ACHIEVEMENT_HEAD_START", 1f);
		GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.HeadStart, true);
		
		Adventurer.Instance.TurnOnBoost(13.333333f, true, false);
		HideBoostButtons();
	}

	private void OnMegaBoostPressed()
	{
		F84GameCenterBinding.ReportAchievement("com.lanvadex.survivalrun.SuperHeadStart", 1f);
		F84GooglePlayGameServices.ReportAchievement("GPGS_ACHIEVEMENT_SUPER_HEAD_START", 1f);
		GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperHeadStart, true);
		
		Adventurer.Instance.TurnOnBoost(33.333332f, true, true);
		HideBoostButtons();
	}
	
	/// <summary>
	/// Clearing both flags also stops the triggers from firing a boost.
	/// </summary>
	private void HideBoostButtons()
	{
		Adventurer.Instance.hasParagliderAvailable = false;
		Adventurer.Instance.hasSuperParagliderAvailable = false;
		
		SuperBoost.SetActiveRecursively(false);
		MegaBoost.SetActiveRecursively(false);
	}
	
	private void OnLeftTriggerPressed(){
		// The left trigger fires the SuperBoost button's action, and the right trigger fires
		// MegaBoost's.
		if(Adventurer.Instance.hasSuperParagliderAvailable){
			OnSuperBoostPressed();
		}
	}
	
	private void OnRightTriggerPressed(){
		if(Adventurer.Instance.hasParagliderAvailable){
			OnMegaBoostPressed();
		}
	}
	
	private void OnChopperStateChange(Chopper.ChopperState newState){
		// In zen mode, or when consumables are not allowed, every chopper icon stays hidden.
		if(gameState.ZenModeActive || !skillzManager.consumablesAllowed){
			HelicopterIcon.SetActiveRecursively(false);
			HelicopterPlusIcon.SetActiveRecursively(false);
			HelicopterPulse.SetActiveRecursively(false);
			return;
		}
		if(newState == Chopper.ChopperState.ReadyForCall){
			if(chopper.IsSuperChopper){
				HelicopterPlusIcon.SetActiveRecursively(true);
			}else{
				HelicopterIcon.SetActiveRecursively(true);
			}
			HelicopterPulse.SetActiveRecursively(false);
		}else if(newState == Chopper.ChopperState.FlyingOver){
			if(chopper.IsSuperChopper){
				HelicopterPlusIcon.SetActiveRecursively(true);
			}else{
				HelicopterIcon.SetActiveRecursively(true);
			}
			HelicopterPulse.SetActiveRecursively(true);
		}else{
			HelicopterIcon.SetActiveRecursively(false);
			HelicopterPlusIcon.SetActiveRecursively(false);
			HelicopterPulse.SetActiveRecursively(false);
		}
	}
	
	private void OnDeath(){
		HideBoostButtons();
	}

	/// <summary>
	/// Any other movement state leaves the icons as they were.
	/// </summary>
	public void OnMovementStateChanged(Adventurer.MovementState movementState){
		if(movementState == Adventurer.MovementState.Running || 
			movementState == Adventurer.MovementState.Paragliding){
			IconRun.active = true;
			IconJump.active = false;
			IconSlide.active = false;
			IconDeath.active = false;
		}else if(movementState == Adventurer.MovementState.Jumping){
			IconRun.active = false;
			IconJump.active = true;
			IconSlide.active = false;
			IconDeath.active = false;
		}else if(movementState == Adventurer.MovementState.Dead){
			IconRun.active = false;
			IconJump.active = false;
			IconSlide.active = false;
			IconDeath.active = true;
		}else if(movementState == Adventurer.MovementState.Sliding ||
			movementState == Adventurer.MovementState.InclineSliding){
			IconRun.active = false;
			IconJump.active = false;
			IconSlide.active = true;
			IconDeath.active = false;
		}
	}
	
	private void UpdateMeterLevelImages()
	{
		for(int i = 0; i < MeterLevelGameObjects.Length; ++i){
			// Exactly one meter image is active, the one matching meterLevel.
			MeterLevelGameObjects[i].SetActiveRecursively(i == meterLevel);
		}
	}
	
	private void OnStartButtonPressed(){
		if(UIPanelManager.instance.CurrentPanel.index == (int)UIPanel.Type.Game){
			
			UIPanelManager.instance.BringIn("PausePanel");
			OnPausePressed();
		}else if(UIPanelManager.instance.CurrentPanel.index == (int)UIPanel.Type.Pause){
			
			OnPausePressed();
		}
	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue){
		if(buttonValue == F84iCadeManager.iCadeState.Start){
			// Time.timeScale > 0.5 blocks pausing during the resume countdown, while time is still
			// frozen.
			if(UIPanelManager.instance.CurrentPanel.index == (int)UIPanel.Type.Game && Time.timeScale > 0.5f){
				UIPanelManager.instance.BringIn("PausePanel");
				OnPausePressed();
			}else if(UIPanelManager.instance.CurrentPanel.index == (int)UIPanel.Type.Pause){
				OnPausePressed();
			}
		}
		else if(	buttonValue == F84iCadeManager.iCadeState.Up
						|| buttonValue == F84iCadeManager.iCadeState.Down
						|| buttonValue == F84iCadeManager.iCadeState.Left
						|| buttonValue == F84iCadeManager.iCadeState.Right
						|| buttonValue == F84iCadeManager.iCadeState.A
						|| buttonValue == F84iCadeManager.iCadeState.B
						|| buttonValue == F84iCadeManager.iCadeState.OK)
		{
			// While paused, any direction or action button resumes play.
			if(UIPanelManager.instance.CurrentPanel.index == (int)UIPanel.Type.Pause){
				
				UIPanelManager.instance.BringIn("GameplayPanel");
				OnPausePressed();
			}
		}
	}
	
	private void OnUtilityUpdated(StoreItem.Utility utility){
		switch(utility){
			case StoreItem.Utility.Hatchet:
				if(gameState.HatchetCount > 0 && !GameState.Instance.ZenModeActive && skillzManager.consumablesAllowed){
					HatchetIcon.SetActiveRecursively(true);
				}else{
					HatchetIcon.SetActiveRecursively(false);
				}
				break;
			case StoreItem.Utility.Hercules:
				if(gameState.HerculesCount > 0 && !GameState.Instance.ZenModeActive && skillzManager.consumablesAllowed){
					HerculesIcon.SetActiveRecursively(true);
				}else{
					HerculesIcon.SetActiveRecursively(false);
				}
				break;
			case StoreItem.Utility.SpiritOfAdventure:
				if(gameState.SpiritOfAdventureCount > 0 && !GameState.Instance.ZenModeActive && skillzManager.consumablesAllowed){
					SoAIcon.SetActiveRecursively(true);
				}else{
					SoAIcon.SetActiveRecursively(false);
				}
				break;
		}
		UpdateUtilityPositions();
	}
	
	/// <summary>
	/// Icons shown are packed into slots in Hatchet, SoA, Hercules order, so no gaps appear.
	/// </summary>
	private void UpdateUtilityPositions(){
		int index = 0;
		if(gameState.HatchetCount > 0 && skillzManager.consumablesAllowed){
			HatchetIcon.transform.localPosition = UtilityIconPositions[index];
			++index;
		}
		if(gameState.SpiritOfAdventureCount > 0 && skillzManager.consumablesAllowed){
			SoAIcon.transform.localPosition = UtilityIconPositions[index];
			++index;
		}
		if(gameState.HerculesCount > 0 && skillzManager.consumablesAllowed){
			HerculesIcon.transform.localPosition = UtilityIconPositions[index];
			++index;
		}
	}
	
	private void OnEnterLeftTreasure(){
		TreasureArrowLeft.SetActiveRecursively(true);
		// One timer hides both arrows.
		Invoke("HideTreasureArrows", 0.75f);
	}
	
	private void OnEnterRightTreasure(){
		TreasureArrowRight.SetActiveRecursively(true);
		Invoke("HideTreasureArrows", 0.75f);
	}
	
	private void HideTreasureArrows(){
		TreasureArrowLeft.SetActiveRecursively(false);
		TreasureArrowRight.SetActiveRecursively(false);
	}
	
	private void HideGPSArrows(){
		GPSArrowLeft.SetActiveRecursively(false);
		GPSArrowRight.SetActiveRecursively(false);
	}
	
	private void OnEnterTurnTrigger(PlatformPiece platform){
		if(gameState.IsGearEquipped(StoreItem.Gear.GPS) && !Adventurer.Instance.IsBoostEnabled){
			Vector3 toPos = new Vector3(-2f, 0f, 0f);
			// An intersection shows both arrows.
			if(platform.PieceType == PlatformPiece.PlatformType.CornerLeft || platform.PieceType == PlatformPiece.PlatformType.Intersection){
				GPSArrowLeft.SetActiveRecursively(true);
				GPSArrowLeft.transform.localPosition = Vector3.zero;
				iTween.MoveBy(GPSArrowLeft, iTween.Hash("amount", toPos, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "HideGPSArrows"));
			}
			if(platform.PieceType == PlatformPiece.PlatformType.CornerRight || platform.PieceType == PlatformPiece.PlatformType.Intersection){
				GPSArrowRight.SetActiveRecursively(true);
				GPSArrowRight.transform.localPosition = Vector3.zero;
				iTween.MoveBy(GPSArrowRight, iTween.Hash("amount", toPos, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject, "oncomplete", "HideGPSArrows"));
			}
		}
	}
	
	private void OnSpiritOfAdventureEnabled(){
		ShowItemUsedText("SPIRIT OF ADVENTURE!");
	}
	
	private void OnFlareEnabled(){
		ShowItemUsedText("FLARE ACTIVATED!");
	}
	
	/// <summary>
	/// The text grows in 0.25 s, holds for 1 s, then shrinks in 0.25 s, 1.5 s in all. The title is
	/// hidden each time.
	/// </summary>
	private void ShowItemUsedText(string message){
		ItemUsedText.Text = message;
		ItemUsedText.gameObject.SetActiveRecursively(true);
		ItemUsedText.transform.localScale = Vector3.zero;
		Tween inTween = new Tween(ItemUsedText.transform, 0.25f, itemUsedInTweenConfig);
		Tween outTween = new Tween(ItemUsedText.transform, 0.25f, itemUsedOutTweenConfig);
		TweenChain tweenChain = new TweenChain();
		tweenChain.append(inTween).appendDelay(1f).append(outTween);
		tweenChain.play();
		
		ItemUsedTitleText.gameObject.SetActiveRecursively(false);
	}
	
	private int getPlayerLevel(){
		return skillzManager.getPlayerLevel();
	}
}
