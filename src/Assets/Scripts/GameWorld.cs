/*
 * Runs the scrolling play field. Each physics step it moves the world toward the player, who stays
 * near the origin. It builds track ahead from pooled PrefabCache pieces and recycles pieces left
 * behind. Track is a linked graph of PlatformPiece nodes joined by PreviousPiece, NextPiece,
 * LeftPiece and RightPiece. FillConnections grows this graph recursively from currentJointPiece,
 * and TurnWorld or GeneratePlatformsAtEnvironmentChange move that joint forward and refill.
 * Handlers subscribed in OnEnable react to Adventurer, Collectible, PowerUp, GameState, F84Xplode
 * and F84GameCenterManager events, and they share speed, distance, stage and environment fields
 * with FixedUpdate. Start must run before StartNewGame, because it publishes the instance, sets up
 * gameState, skillzManager and the camera pose, and builds the tween configs that StartNewGame
 * uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameWorld : MonoBehaviour
{
	#region Constants
	
	/// <summary>
	/// Matches the five Environment values. Every per-environment array (cache arrays,
	/// EnvironmentColors, FloorTextures, wasEnvironmentVisited) is indexed by (int)Environment, so
	/// each needs at least this many entries.
	/// </summary>
	public const int EnvironmentCount = 5;

    /// <summary>
    /// Starting speed in world units per second and the zero point of SpeedRatio. FixedUpdate also
    /// divides the chase timer by it, and FillAmbient uses it as the lower bound for tree and rock
    /// z offsets.
    /// </summary>
    private const float MinSpeed = 15.0f;
	/// <summary>
	/// Speed caps that handlers assign to currentMaxSpeed for normal running, boost and paraglider.
	/// FixedUpdate clamps currentSpeed against whichever cap is current.
	/// </summary>
	private const float NormalMaxSpeed = 35.0f;
	private const float BoostMaxSpeed = 60.0f;
	private const float ParagliderMaxSpeed = 75.0f;

	/// <summary>
	/// Acceleration in units per second, used when F84SkillzManager.instance.inGame is false. At
	/// 0.1 it takes 200 seconds to climb from 15 to 35.
	/// </summary>
	private const float NonSkillzNormalAcceleration = 0.1f;

	/// <summary>
	/// Seconds that FixedUpdate spends lerping fog and background colour from fromColor to toColor
	/// after an environment change.
	/// </summary>
	private const float FogFadeTime = 2.0f;
	/// <summary>
	/// Local z distance behind the player that the chasing animals reach when the chase ratio hits
	/// 1.
	/// </summary>
	private const float AnimalsChaseDistance = 1.0f;
	/// <summary>
	/// UpdateAnimalsJump traces an arc that peaks at AnimalsJumpHeight halfway through
	/// AnimalsJumpTime. The jump begins AnimalsJumpDelay seconds after the adventurer's own jump,
	/// and TurnWorld reuses the delay as its base turn duration.
	/// </summary>
	private const float AnimalsJumpTime = 0.5f;
	private const float AnimalsJumpHeight = 1.0f;
	private const float AnimalsJumpDelay = 0.2f;
	
	/// <summary>
	/// Spacing between consecutive coins along a platform, the lateral offset for lane 1 (negative
	/// x) and lane 2 (positive x), and the height of coins above the platform surface.
	/// </summary>
	private const float CollectibleSpacing = 2.25f;
	private const float CollectibleSideOffset = 0.8f;
	private const float CollectibleBaseHeight = 0.5f;

	/// <summary>
	/// Pitch applied to Origin when leaving an incline start and undone at the incline end.
	/// Power-ups and coins on incline pieces are tilted by its negation so they stand upright on
	/// the slope.
	/// </summary>
	private const float InclineAngle = -38.72f;
	/// <summary>
	/// A coin run stops after this many coins, except during base jumping or on a treasure branch.
	/// </summary>
	private const int MaxCollectibleCount = 20;
	/// <summary>
	/// Bounds passed to RandomRange to set how many platforms pass between coin runs.
	/// </summary>
	private const int MinCollectibleCountdown = 3;
	private const int MaxCollectibleCountdown = 8;
	
	/// <summary>
	/// The golden grub target distance is interpolated between these two values by CurrentLevel/75.
	/// For example, level 15 gives a fraction of 0.2 and a target of 1000 + 0.2*4000 = 1800. The
	/// minimum is also the lower bound for the far-away spot where finished coins are parked.
	/// </summary>
	private const float MinGrubSpawnDistance = 1000f;
	private const float MaxGrubSpawnDistance = 5000f;
	
	private const bool IsTestingMaxValues = false;
	
	/// <summary>
	/// Length of the two per-game random tables that FillConnections reads round-robin for power-up
	/// choice and spacing.
	/// </summary>
	private const int StoredRandomCount = 20;

	/// <summary>
	/// Yaw in degrees for each rotation or join index. Only indices 0, 1 and 3 are ever produced by
	/// TurnWorld and GetRotationIndexForStraightPiece.
	/// </summary>
	private static float[] RotationAmounts = { 0.0f, 90.0f, 180.0f, 270.0f };
	/// <summary>
	/// Distances that fire DistanceMarkerHit, checked in ascending order. FixedUpdate advances
	/// distanceMarkerTargetIndex past each one and sets it to -1 after the last.
	/// </summary>
	private static float[] MarkerDistances = { 250.0f, 500.0f, 750.0f, 1000.0f, 1500.0f, 2000.0f, 2500.0f, 3000.0f, 4000.0f, 5000.0f };

	/// <summary>
	/// Coin path shapes used by FillCollectibles: flat, a jump arc, a sine sweep across inclines,
	/// or a spiral for base-jump pieces.
	/// </summary>
	private enum CollectibleSpawnState
	{
		Normal,
		Jumping,
		Sliding,
		BaseJumping
	}

	/// <summary>
	/// Shape used in the BaseJumping state. Nothing in this class assigns any value other than
	/// Straight (the default) or Spiral.
	/// </summary>
	private enum CoinPatternType
	{
		Straight,
		HorizontalWave,
		VerticalWave,
		Spiral
	}

	#endregion
	
	#region Public Types
	
	/// <summary>
	/// Declaration order matters, because the cast values index EnvironmentColors, FloorTextures
	/// and every per-environment cache array.
	/// </summary>
	public enum Environment
	{
		Forest,
		Sahara,
		Jungle,
		Patagonia,
		Swamp
	}
	
	/// <summary>
	/// FillConnections advances stages in this order with stageBeingGenerated++. Reaching
	/// StageCount wraps back to Platforms and triggers an environment change.
	/// </summary>
	public enum Stage
	{
		Platforms,
		Gully,
		River,
		Inclines,
		Basejumping,
		StageCount
	}
	
	/// <summary>
	/// Leaderboard entry used to place friend distance markers. The temp left and right flags track
	/// the two branches of an intersection separately, because only one branch survives the
	/// player's turn.
	/// </summary>
	public class FriendScore
	{
		public string playerId;
		public string alias;
		public long score;
		public bool wasDisplayed;
		
		public bool tempWasDisplayedLeft;
		public bool tempWasDisplayedRight;
	}
	
	/// <summary>
	/// Static events raised only through the FireEvent helpers below, which skip the call when
	/// nothing is subscribed.
	/// </summary>
	public delegate void GameWorldEventHandler();
	public static event GameWorldEventHandler startTutorialStage;
	public static event GameWorldEventHandler enterLeftTreasure;
	public static event GameWorldEventHandler enterRightTreasure;
	
	/// <summary>
	/// Raised by FixedUpdate with the MarkerDistances value that the run has just passed.
	/// </summary>
	public delegate void DistanceEventHandler(float distance);
	public static event DistanceEventHandler DistanceMarkerHit;
	
	#endregion

	#region Public Properties

    /// <summary>
    /// Equals 0 at MinSpeed and 1 at NormalMaxSpeed, and is recomputed every FixedUpdate. It goes
    /// above 1 while boosting; for example, 60 gives (60-15)/20 = 2.25.
    /// </summary>
    public static float SpeedRatio = 0.0f;
	
	/// <summary>
	/// Assigned in Start, so it is null until the first Start has run.
	/// </summary>
	public static GameWorld Instance
	{
		get { return instance; }
	}
	
	public Camera MainCamera
	{
		get { return mainCamera; }
	}

    /// <summary>
    /// Each helper copies nothing and checks the static event for null before invoking, so raising
    /// an event with no subscribers does nothing.
    /// </summary>
    public static void FireEventStartTutorialStage()
    {
        if (startTutorialStage != null)
        {
            startTutorialStage();
        }
    }

    public static void FireEventEnterLeftTreasure()
    {
        if (enterLeftTreasure != null)
        {
            enterLeftTreasure();
        }
    }

    public static void FireEventEnterRightTreasure()
    {
        if (enterRightTreasure != null)
        {
            enterRightTreasure();
        }
    }
    
    public static void FireEventDistanceMarkerHit(float distance)
    {
        if( DistanceMarkerHit != null )
        {
            DistanceMarkerHit(distance);
        }
    }

	public Environment EnvironmentBeingDisplayed
	{
		get { return environmentBeingDisplayed; }
	}
	public Stage StageBeingDisplayed
	{
		get { return stageBeingDisplayed; }
	}
	public Stage StageBeingGenerated
	{
		get { return stageBeingGenerated; }
	}
	/// <summary>
	/// The setter replaces the whole list. OnDisable and OnPlayerAuthenticated instead clear the
	/// current list in place.
	/// </summary>
	public List<FriendScore> FriendScores
	{
		get { return friendScores; }
		set { friendScores = value; }
	}
	#endregion
	
	#region Public Variables
	
	/// <summary>
	/// When set, the Gully stage is replaced by Basejumping and the random skip of base jumping is
	/// bypassed, so base-jump track arrives right after the first Platforms stage.
	/// </summary>
	public bool IsDebuggingBaseJump = false;
	/// <summary>
	/// Environment used for colours, floor texture and water height at the start of each game.
	/// </summary>
	public Environment InitialEnvironment;
	
	/// <summary>
	/// Raises most of the events handled here. Its movementState gates FixedUpdate and several
	/// handlers.
	/// </summary>
	public Adventurer adventurer;
	/// <summary>
	/// Coin pool. FillCollectibles spawns from it, while DestroyPlatform and OnCollected hand coins
	/// back.
	/// </summary>
	public CollectibleSpawner collectibleSpawner;
	
	/// <summary>
	/// Origin is the rotating parent of the world and turns for corners, inclines and base jumps.
	/// CameraOrigin carries the camera and is what the transition tweens move.
	/// </summary>
	public Transform Origin;
	public Transform CameraOrigin;
	public Transform CameraTransform;
	public Transform AnimalsTransform;
	public Transform CoinTargetTransform;
	public Transform PlatformContainerTransform;
	
	/// <summary>
	/// Fog and background colour for each environment, indexed by (int)Environment.
	/// </summary>
	public Color[] EnvironmentColors;
	
	/// <summary>
	/// Water planes scrolled by UpdateWater and raised or lowered per stage. The starting height of
	/// element 0 is saved as initialFloorHeight in Start.
	/// </summary>
	public Transform[] WaterTransforms;
	
	/// <summary>
	/// Shared material whose main texture is swapped to the environment's FloorTextures entry at
	/// game start and at each environment change.
	/// </summary>
	public Material FloorMaterial;
	public Texture[] FloorTextures;
	
	public GameObject CavePrefab;
	
	public GameObject MegaCoinPrefab;
	public GameObject CoinMagnetPrefab;
	public GameObject BoostPrefab;
	public GameObject GoldenGrubPrefab;
	
	public GameObject[] StraightPrefabs;
	public GameObject[] CornerRightPrefabs;
	public GameObject[] CornerLeftPrefabs;
	public GameObject[] IntersectionPrefabs;
	public GameObject[] JumpPrefabs;
	public GameObject[] SlidePrefabs;
	public GameObject[] ForcedSlidePrefabs;
	public GameObject[] GapPrefabs;
	public GameObject[] RunningLogPrefabs;
	public GameObject ForestPlatformWaterfallPrefab;
	
	public GameObject[] GullyStraightPrefabs;
	public GameObject[] GullyStraight2Prefabs;
	public GameObject[] GullyRightPrefabs;
	public GameObject[] GullyLeftPrefabs;
	public GameObject[] GullyIntersectionPrefabs;
	public GameObject[] GullyJumpAndSlidePrefabs;
	public GameObject[] EdgeLeftPrefabs;
	public GameObject[] EdgeRightPrefabs;
	
	public GameObject[] StageChangePrefabs;
	
	public GameObject[] StampedePrefabs;
	
	public GameObject[] InclineStartPrefabs;
	public GameObject[] InclineEndPrefabs;
	public GameObject[] InclinePrefabs;
	public GameObject[] InclineLeftPrefabs;
	public GameObject[] InclineRightPrefabs;
	public GameObject[] GullyExitPrefabs;
	public GameObject[] GiantRockPrefabs;
	public GameObject[] TripPrefabs;
	public GameObject[] DunePrefabs;
	public GameObject[] TreesPrefabs;
	
	public GameObject[] BaseJumpStartPrefabs;
	public GameObject[] BaseJumpEndPrefabs;
	public GameObject[] BaseJumpStraightPrefabs;
	public GameObject[] BaseJumpWaterfallPrefabs;
	public GameObject[] BaseJumpDoublePrefabs;
	public GameObject[] BaseJumpDouble2Prefabs;
	
	public GameObject[] RiverPrefabs;
	public GameObject[] River2Prefabs;
	public GameObject[] RiverStartPrefabs;
	public GameObject[] RiverEndPrefabs;
	public GameObject[] RiverCrocLeftPrefabs;
	public GameObject[] RiverCrocRightPrefabs;
	public GameObject[] RiverOverheadPrefabs;
	
	public GameObject HighScoreMarkerPrefab;
	
	public AudioClip SfxLongRun;
	public AudioClip SfxBridgeBreak;
	public AudioClip[] VoBearEscape;
	
	/// <summary>
	/// Enabled in StartNewGame and disabled in OnGameOver.
	/// </summary>
	public List<AudioSource> StampedeSources = new List<AudioSource>();

    public MusicManager MusicMgr;
	
	public Camera GUICamera;
	
	#endregion

	#region Public Prefab Caches

	/// <summary>
	/// Pools indexed by (int)Environment where they are arrays. FillConnections and FillAmbient
	/// spawn from them, and DestroyPlatform returns pieces through PlatformPiece.ParentCache. This
	/// class only reads these fields.
	/// </summary>
	public PrefabCache MegaCoinCache;
	public PrefabCache CoinMagnetCache;
	public PrefabCache BoostCache;
	public PrefabCache[] StraightCaches;
	public PrefabCache[] CornerRightCaches;
	public PrefabCache[] CornerLeftCaches;
	public PrefabCache[] IntersectionCaches;
	public PrefabCache[] JumpCaches;
	public PrefabCache[] SlideCaches;
	public PrefabCache[] ForcedSlideCaches;
	public PrefabCache[] GapCaches;
	public PrefabCache[] RunningLogCaches;
	public PrefabCache JungleWaterfallCache;
	public PrefabCache ForestPlatformWaterfallCache;
	public PrefabCache[] GullyStraightCaches;
	public PrefabCache[] GullyStraight2Caches;
	public PrefabCache[] GullyRightCaches;
	public PrefabCache[] GullyLeftCaches;
	public PrefabCache[] GullyIntersectionCaches;
	public PrefabCache[] GullyJumpAndSlideCaches;
	public PrefabCache[] EdgeLeftCaches;
	public PrefabCache[] EdgeRightCaches;
	public PrefabCache[] StageChangeCaches;
	public PrefabCache[] StampedeCaches;
	public PrefabCache[] InclineStartCaches;
	public PrefabCache[] InclineEndCaches;
	public PrefabCache[] InclineCaches;
	public PrefabCache[] InclineLeftCaches;
	public PrefabCache[] InclineRightCaches;
	public PrefabCache[] GullyExitCaches;
	public PrefabCache[] GiantRockCaches;
	public PrefabCache[] TripCaches;
	public PrefabCache[] DuneCaches;
	public PrefabCache[] TreesCaches;
	public PrefabCache CaveCache;
	public PrefabCache[] BaseJumpStartCaches;
	public PrefabCache[] BaseJumpEndCaches;
	public PrefabCache[] BaseJumpStraightCaches;
	public PrefabCache[] BaseJumpWaterfallCaches;
	public PrefabCache[] BaseJumpDoubleCaches;
	public PrefabCache[] BaseJumpDouble2Caches;
	public PrefabCache[] RiverCaches;
	public PrefabCache[] River2Caches;
	public PrefabCache[] RiverStartCaches;
	public PrefabCache[] RiverEndCaches;
	public PrefabCache[] RiverCrocLeftCaches;
	public PrefabCache[] RiverCrocRightCaches;
	public PrefabCache[] RiverOverheadCaches;
	
	public PrefabCache PatagoniaPillarCache;
	public PrefabCache ForestLoadingGapCache;

	#endregion
	
	#region TweenConfigs
	
	/// <summary>
	/// Built once in InitializeTweenConfigs and reused by every Go.to call. OnEnterBaseJumpEnd sets
	/// onComplete again on two of them each time it runs.
	/// </summary>
	private TweenConfig introMoveTweenConfig;
	private TweenConfig introRotateTweenConfig;
	private TweenConfig coinToMeterTweenConfig;
	private TweenConfig turnWorldCameraTweenConfig;
	private TweenConfig turnWorldAnimalsTweenConfig;
	private TweenConfig enterInclineCameraTweenConfig;
	private TweenConfig exitInclineCameraTweenConfig;
	private TweenConfig enterSlideBoxCameraOriginTweenConfig;
	private TweenConfig exitSlideBoxCameraOriginTweenConfig;
	private TweenConfig enterSlideBoxCameraTweenConfig;
	private TweenConfig exitSlideBoxCameraTweenConfig;
	private TweenConfig enterSlideBoxAnimalsTweenConfig;
	private TweenConfig enterBaseJumpCameraMoveTweenConfig;
	private TweenConfig enterBaseJumpEndCameraMoveInTweenConfig;
	private TweenConfig enterBaseJumpEndCameraMoveOutTweenConfig;
	private TweenConfig enterBaseJumpEndCameraRotateTweenConfig;
	private TweenConfig exitBaseJumpCameraMoveTweenConfig;
	private TweenConfig enterRiverCameraTweenConfig;
	private TweenConfig enterRiverCameraBoatTweenConfig;
	private TweenConfig exitRiverCameraTweenConfig;
	
	#endregion

	#region Private Variables
	
	/// <summary>
	/// Roots of every live platform, including the cave. It is used for teardown, the
	/// floating-origin shift in FixedUpdate, and the bridge and power-up sweeps. Teardown paths
	/// either Remove an entry before recycling it or clear the whole list afterwards.
	/// </summary>
	private List<Transform> platformTransforms = new List<Transform>(64);
	
	/// <summary>
	/// Last piece the generator has built up to. The player's next turn, or a stage trigger,
	/// decides what is built beyond it.
	/// </summary>
	private PlatformPiece currentJointPiece;
	
	/// <summary>
	/// Power-ups that F84SkillzManager has unlocked, rebuilt in StartNewGame. Entries of
	/// randomPowerUpCacheValues index into this list.
	/// </summary>
	private List<PrefabCache> currentPowerUpCaches = new List<PrefabCache>();
	
	/// <summary>
	/// Collected coins still tweening toward the GUI meter. They are parked far away and removed
	/// when their tween completes, or all at once by RemoveAllCoinsMovingToMeter.
	/// </summary>
	private List<GameObject> coinsMovingToMeter = new List<GameObject>(32);
	
	private Transform worldTransform;
	
	private Camera mainCamera;
	
	private GameState gameState;
	private F84SkillzManager skillzManager;
	
	/// <summary>
	/// The generated values describe track being built ahead of the player.
	/// environmentBeingDisplayed catches up only in OnExitGully or when a base jump ends.
	/// </summary>
	private Environment environmentBeingGenerated;
	private Environment environmentBeingDisplayed;
	private Stage stageBeingGenerated;
	private Stage stageBeingDisplayed;
	/// <summary>
	/// Stage before the latest increment. It hides mining-cart tracks and blocks golden grubs right
	/// after a river, and it tilts grubs after base jumping.
	/// </summary>
	private Stage previousStageBeingGenerated;
	private static GameWorld instance;
	
	/// <summary>
	/// Counts how many stretches are left before the next stage change. FillConnections decrements
	/// it when a stretch ends at a non-intersection joint, and refills it from the stage-length
	/// choice.
	/// </summary>
	private int minSectionsCountdown;
	private int maxSectionsCountdown;
	private int sectionsCountdown;
	/// <summary>
	/// Range from which UpdateStraightConnectionsForSection picks the number of straights in each
	/// stretch. The stage-length switch in FillConnections overwrites it.
	/// </summary>
	private int minStraightConnections = 4;
	private int maxStraightConnections = 11;
	/// <summary>
	/// Number of eligible straights between obstacles. obstacleIndex records the latest obstacle
	/// choice: -1 means none and 999 marks the forest waterfall. FillCollectibles, FillAmbient and
	/// the power-up check read it after each piece is chosen.
	/// </summary>
	private int minObstacleCountdown = 4;
	private int maxObstacleCountdown = 8;
	private int obstacleCountdown = 8;
	private int obstacleIndex = -1;
	/// <summary>
	/// Eligible straights left before the next power-up. Once it reaches 0 it is reloaded from
	/// randomPowerUpCountdownValues.
	/// </summary>
	private int powerUpCountdown = 25;

	/// <summary>
	/// Platforms left before the next coin run starts; it only counts down while no run is in
	/// progress.
	/// </summary>
	private int collectibleCountdown = 8;
	
	/// <summary>
	/// Camera pose captured in Start. It is restored at each new game, when the intro rotation
	/// ends, and when boost fades or a revive repositions the world.
	/// </summary>
	private Quaternion initialCameraRotation;
	private Vector3 initialCameraPosition;
	private Vector3 initialCameraLocalPosition;
	
	/// <summary>
	/// Straight count for the stretch being built. FillConnections and GetPlatformPrefabCache
	/// compare the remaining count against it to place start and end pieces, and treasure branches
	/// temporarily set it to 15.
	/// </summary>
	private int straightConnectionsForSection = 0;
	/// <summary>
	/// While positive, gully obstacles repeat the ledge side of the base piece, and FillConnections
	/// does not reduce straightCount, so ledge pieces lengthen the stretch.
	/// </summary>
	private int ledgeCountdown = 0;
	/// <summary>
	/// Index into MarkerDistances of the next distance to report, or -1 once all have fired.
	/// </summary>
	private int distanceMarkerTargetIndex = 0;
	
	private int coinsCollected = 0;
	
	/// <summary>
	/// Coin-run state carried from platform to platform. collectibleRemainingSpace holds the
	/// leftover distance from the previous piece so spacing stays even across joins. hoverTimer
	/// advances 0.05 per step to offset each coin's hover phase.
	/// </summary>
	private int collectibleCount = 0;
	private float collectibleRemainingSpace = CollectibleSpacing;
	private int collectibleSideIndex = 0;
	private float hoverTimer = 0f;
	
	private float multiplier = 10.0f;
	
	/// <summary>
	/// currentSpeed moves toward currentMaxSpeed by acceleration each second. preBoostSpeed is the
	/// speed to return to after boost or the river.
	/// </summary>
	private float currentSpeed = MinSpeed;
	private float acceleration = 0.0f;
	private float NormalAcceleration = NonSkillzNormalAcceleration;
	private float preBoostSpeed;
	/// <summary>
	/// Speed saved when the player falls, so OnDeath or OnSpiritOfAdventureEnabled can restore it.
	/// -100 means nothing is saved, and the restore checks for a value above 0.
	/// </summary>
	private float preDeathSpeed = -100f;
	private float distanceTravelled = 0.0f;
	private float currentMaxSpeed = NormalMaxSpeed;
	/// <summary>
	/// Once true, no longest-run marker is spawned for the rest of the run. StartNewGame presets it
	/// to true when LongestRun is under 50.
	/// </summary>
	private bool isHighScoreMarkerDisplayed = false;
	
	private float initialFloorHeight = 0.0f;
	
	/// <summary>
	/// Timers for the animal jump arc and for the 15-second chase that FixedUpdate runs at game
	/// start and after a trip.
	/// </summary>
	private float animalsJumpTimer = 0.0f;
	private float animalsChaseTimer = 0.0f;
	
	/// <summary>
	/// Endpoints and elapsed time of the fog colour fade, which FixedUpdate runs while
	/// isTransitioningEnvironment is true.
	/// </summary>
	private Color fromColor;
	private Color toColor;
	private float fogFadeTimer = 0.0f;
	
	private bool isTransitioningEnvironment = false;
	private bool areAnimalsJumping = false;
	private bool areAnimalsChasing = false;
	/// <summary>
	/// While true, FixedUpdate stops steering the chasing animals so the slide-box animal tween is
	/// not overwritten.
	/// </summary>
	private bool isWithinSlideBox = false;
	private bool isSpawningCollectibles = false;
	private float collectibleSlidingDistance;
	private float chanceToSpawnCollectibles = 1.0f;
	private bool isBoostEnabled = false;
	private bool isBoostFading = false;
	/// <summary>
	/// Allows OnEnterInclineStart to regenerate track only once per gully. While true, it also
	/// makes a piece tagged "Start" stop the piece walks in GetEndPiece and the marker and grub
	/// searches.
	/// </summary>
	private bool isFirstIncline = true;
	private bool isFirstSectionAfterEnvironmentChange = false;
	private bool isParagliderActive = false;
	private bool doesSectionHaveStampede = false;
	/// <summary>
	/// Either flag multiplies scrolling by 1.5 in FixedUpdate. isInBaseJump also scales how far the
	/// camera follows the player sideways.
	/// </summary>
	private bool isInBaseJump = false;
	private bool isInMiningCart = false;
	
	/// <summary>
	/// Set by FillConnections while it builds the treasure branch of an intersection.
	/// isTreasureSpawningOnLeft tells TurnWorld and OnEnterTurnTrigger which side that branch is
	/// on.
	/// </summary>
	private bool isSpawningTreasure = false;
	private bool isTreasureSpawningOnLeft;
	
	private bool isInRiver = false;
	
	/// <summary>
	/// Makes OnEnterGully act only once per environment. FillConnections clears it when the
	/// environment changes.
	/// </summary>
	private bool hasEnteredGully = false;
	
	/// <summary>
	/// Set once an incline-start piece has been spawned. After that, FillConnections hides
	/// mining-cart tracks.
	/// </summary>
	private bool hasGeneratedFirstIncline = false;
	
	/// <summary>
	/// At most one golden grub is on the track at a time. goldenGrubDistance is the run distance a
	/// piece must pass before it can hold one, and DestroyPlatform moves it forward when a grub is
	/// lost uncollected.
	/// </summary>
	private bool wasGoldenGrubCollected = false;
	private bool wasGoldenGrubSpawned = false;
	private float goldenGrubDistance;
	
	/// <summary>
	/// One visited flag per environment, used by the environment draw in FillConnections.
	/// completedEnvironmentCount counts gully exits, for the achievement check in OnGameOver.
	/// </summary>
	private bool[] wasEnvironmentVisited = new bool[EnvironmentCount];
	private int completedEnvironmentCount = 0;
	
	private List<FriendScore> friendScores = new List<FriendScore>();
	
	/// <summary>
	/// -1 when no tutorial is running; otherwise it steps through the phases named in the
	/// FillConnections comments. The countdown counts stretches within a phase, and
	/// tutorialTurnIndex chooses the turn pieces.
	/// </summary>
	private int tutorialIndex = -1;
	private int tutorialSectionsCountdown = 5;
	private int tutorialTurnIndex = 0;
	
	private Transform preloadedCachesTransform;
	/// <summary>
	/// Filled once per game from F84SkillzManager and consumed round-robin, wrapping after
	/// StoredRandomCount entries. Power-up choice and spacing therefore follow a sequence fixed
	/// when the game starts.
	/// </summary>
	private List<int> randomPowerUpCacheValues     = new List<int>(StoredRandomCount);
	private int currentPowerUpCacheRandomIndex = 0;
	private List<int> randomPowerUpCountdownValues = new List<int>(StoredRandomCount);
	private int currentPowerUpCountdownRandomIndex = 0;
	
	#endregion
	
	/// <summary>
	/// Subscribes every handler to its static event. OnDisable mirrors this list, because a static
	/// event keeps this component referenced for as long as it stays subscribed. It also requests
	/// local-player authentication when available and starts session tracking.
	/// </summary>
	void OnEnable()
	{
		Adventurer.beginTurn += TurnWorld;
		Adventurer.beginJump += OnJump;
		Adventurer.beginFall += OnFall;
		
		Adventurer.beginCrash += OnCrash;
		
		Adventurer.platformBroken += OnPlatformBroken;
		
		Adventurer.enterSlideBox += OnEnterSlideBox;
		Adventurer.enterTurnTrigger += OnEnterTurnTrigger;
		
		Adventurer.enterInclineStart += OnEnterInclineStart;
		Adventurer.exitInclineStart += OnExitInclineStart;
		Adventurer.enterInclineEnd += OnEnterInclineEnd;
		
		Adventurer.enterBaseJumpStart += OnEnterBaseJumpStart;
		Adventurer.exitBaseJumpStart += OnExitBaseJumpStart;
		Adventurer.enterBaseJumpEnd += OnEnterBaseJumpEnd;
		Adventurer.exitBaseJumpEnd += OnExitBaseJumpEnd;

		Adventurer.enterRiverStart += OnEnterRiverStart;
		Adventurer.exitRiverStart += OnExitRiverStart;
		Adventurer.enterRiverEnd += OnEnterRiverEnd;
		
		Adventurer.enterLoadingGap += OnEnterLoadingGap;
		Adventurer.enterGully += OnEnterGully;
		Adventurer.exitGully += OnExitGully;
		
		Adventurer.beginTrip += OnTrip;
		Adventurer.beginEaten += OnEaten;

		Adventurer.boostEnabled += OnBoostEnabled;
		Adventurer.boostFading += OnBoostFading;
		Adventurer.boostDisabled += OnBoostDisabled;
		
		Adventurer.death += OnDeath;
		
		Adventurer.spiritOfAdventureEnabled += OnSpiritOfAdventureEnabled;
		
		Collectible.collected += OnCollected;
		
		PowerUp.Collected += OnPowerUpCollected;
		
		GameState.StartNewGame += StartNewGame;
		GameState.GameOver += OnGameOver;
		
		F84Xplode.WillOpenForBreakPointEvent += OnXplodeWillOpen;
		F84Xplode.WillCloseForBreakPointEvent += OnXplodeWillClose;
		F84Xplode.DidFailLoadingForBreakpoint += OnXplodeDidFailToLoad;

		GameState.StartRibMinigame += StartRibMinigame;

		F84GameCenterManager.playerAuthenticated += OnPlayerAuthenticated;
		F84GameCenterManager.friendsScoresLoaded += OnFriendsScoresLoaded;
		F84GameCenterManager.playerDataLoaded += OnPlayerDataLoaded;

		if (F84GameCenterBinding.isGameCenterAvailable)
			F84GameCenterBinding.AuthenticateLocalPlayer();

		SessionStats.Instance.OnSessionStart();
		
		Debug.Log( "Current Distance: " + GameState.Instance.CurrentDistance );
	}
	
	/// <summary>
	/// Removes the same handlers and ends the session. It empties friendScores so they are rebuilt
	/// after the next authentication.
	/// </summary>
	void OnDisable()
	{
		Adventurer.beginTurn -= TurnWorld;
		Adventurer.beginJump -= OnJump;
		Adventurer.beginFall -= OnFall;
		
		Adventurer.beginCrash -= OnCrash;
		
		Adventurer.platformBroken -= OnPlatformBroken;
		
		Adventurer.enterSlideBox -= OnEnterSlideBox;
		Adventurer.enterTurnTrigger -= OnEnterTurnTrigger;

		Adventurer.enterInclineStart -= OnEnterInclineStart;
		Adventurer.exitInclineStart  -= OnExitInclineStart;
		Adventurer.enterInclineEnd -= OnEnterInclineEnd;

		Adventurer.enterBaseJumpStart -= OnEnterBaseJumpStart;
		Adventurer.exitBaseJumpStart  -= OnExitBaseJumpStart;
		Adventurer.enterBaseJumpEnd -= OnEnterBaseJumpEnd;
		Adventurer.exitBaseJumpEnd  -= OnExitBaseJumpEnd;

		Adventurer.enterRiverStart -= OnEnterRiverStart;
		Adventurer.exitRiverStart -= OnExitRiverStart;
		Adventurer.enterRiverEnd -= OnEnterRiverEnd;

		Adventurer.enterLoadingGap -= OnEnterLoadingGap;
		Adventurer.enterGully -= OnEnterGully;
		Adventurer.exitGully -= OnExitGully;
		
		Adventurer.beginTrip -= OnTrip;
		Adventurer.beginEaten -= OnEaten;
		
		Adventurer.boostEnabled -= OnBoostEnabled;
		Adventurer.boostFading -= OnBoostFading;
		Adventurer.boostDisabled -= OnBoostDisabled;
		
		Adventurer.death -= OnDeath;
		
		Adventurer.spiritOfAdventureEnabled -= OnSpiritOfAdventureEnabled;
		
		Collectible.collected -= OnCollected;
		
		PowerUp.Collected -= OnPowerUpCollected;
		
		GameState.StartNewGame -= StartNewGame;
		GameState.GameOver -= OnGameOver;
		GameState.StartRibMinigame -= StartRibMinigame;
		
		F84GameCenterManager.playerAuthenticated -= OnPlayerAuthenticated;
		F84GameCenterManager.friendsScoresLoaded -= OnFriendsScoresLoaded;
		F84GameCenterManager.playerDataLoaded -= OnPlayerDataLoaded;
		
		F84Xplode.WillOpenForBreakPointEvent -= OnXplodeWillOpen;
		F84Xplode.WillCloseForBreakPointEvent -= OnXplodeWillClose;
		F84Xplode.DidFailLoadingForBreakpoint -= OnXplodeDidFailToLoad;
		
		GameState.StartRibMinigame -= StartRibMinigame;

		SessionStats.Instance.OnSessionEnd();
		
		// Reset Leaderboards
		friendScores.Clear();
	}
	
	/// <summary>
	/// Input stays locked while the F84Xplode overlay is open. It is unlocked both on close and on
	/// load failure, so a failed load does not leave it locked.
	/// </summary>
	private void OnXplodeWillOpen()
	{
		Debug.Log ("GameWorld.OnXplodeWillOpen()");
		UIManager.instance.LockInput();
	}
	
    private void OnXplodeWillClose()
    {
		Debug.Log ("GameWorld.OnXplodeWillClose()");
		UIManager.instance.UnlockInput();
	}
	
	private void OnXplodeDidFailToLoad()
	{
		Debug.Log ("GameWorld.OnXplodeDidFailToLoad()");
		UIManager.instance.UnlockInput();
	}
	
	/// <summary>
	/// Subscribed to GameState.StartRibMinigame; its body does nothing.
	/// </summary>
	private void StartRibMinigame()
	{
	}

	/// <summary>
	/// Starts from an empty list and asks for the top friends' scores on the distance leaderboard;
	/// the results arrive in OnFriendsScoresLoaded.
	/// </summary>
	void OnPlayerAuthenticated()
	{
		Debug.Log ("OnPlayerAuthenticated");
		friendScores.Clear();
		F84GameCenterBinding.RetrieveTopTenFriendsScores( "com.f84games.survivalrun.meterstraveled" );
	}
	
	/// <summary>
	/// Does nothing unless the player is authenticated and at least one score arrived. New entries
	/// are marked as already displayed, so no friend marker can appear until StartNewGame resets
	/// the flags from AreFriendMarkersActive. Entries are appended to the existing list.
	/// </summary>
	void OnFriendsScoresLoaded( PlayerScore[] playerScores )
	{
		Debug.Log ("OnFriendsScoresLoaded");
		
		if( F84GameCenterBinding.isPlayerAuthenticated && playerScores.Length > 0 )
		{
			string[] playerIds = new string[ playerScores.Length ];
			
			Debug.Log ("playerScores.Length = " + playerScores.Length);
			
			for( int p=0; p < playerScores.Length; p++ )
			{
				playerIds[p] = playerScores[p].playerId;
				
				FriendScore fs = new FriendScore();
				fs.playerId = playerScores[p].playerId;
				fs.score = playerScores[p].score;
				
				fs.wasDisplayed = true;
				fs.tempWasDisplayedLeft = true;
				fs.tempWasDisplayedRight = true;
				
				friendScores.Add( fs );
			}
			
			// Aliases are requested separately; OnPlayerDataLoaded fills them in by playerId.
			F84GameCenterBinding.LoadPlayerData( playerIds );
		}
	}
	
	/// <summary>
	/// For each alias, sets it on the first friend entry with the same playerId. Entries that get
	/// no alias keep null, and CheckSectionForDistanceMarkers never shows a marker for those.
	/// </summary>
	void OnPlayerDataLoaded( PlayerAlias[] playerAliases )
	{
		Debug.Log ("OnPlayerDataLoaded");
		
		for( int p=0; p < playerAliases.Length; p++ )
		{
			for( int f=0; f < friendScores.Count; f++ )
			{
				if( friendScores[f].playerId == playerAliases[p].playerId )
				{
					Debug.Log ("Setting alias: " + playerAliases[p].alias );
					friendScores[f].alias = playerAliases[p].alias;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs before Start. It caches the main camera and this transform as the scrolling world, and
	/// finds the MusicManager on the object tagged AudioListener.
	/// </summary>
	void Awake ()
	{
		mainCamera = Camera.main;
		
		// Field of view is changed only when the pixel height is exactly 1136.
		if ( mainCamera.pixelHeight == 1136 )
		{
			mainCamera.fieldOfView = 71.0f;
		}
		
		worldTransform = transform;

		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
	}
	
	/// <summary>
	/// Publishes the singleton and records the water floor height and camera pose that StartNewGame
	/// restores. It then starts background loading and builds the tween configs.
	/// </summary>
	void Start () 
	{
		skillzManager = F84SkillzManager.instance;
		gameState = GameState.Instance;
		
		instance = this;
		
		initialFloorHeight = WaterTransforms[0].position.y; 
		
		initialCameraRotation = CameraTransform.rotation;
		initialCameraPosition = CameraTransform.position;
		initialCameraLocalPosition = CameraTransform.localPosition;
		
		InitializePrefabCaches();
		
		InitializeTweenConfigs();
	}
	
	/// <summary>
	/// On pause, saves the exit time and writes save data. On resume, asks GameState to check
	/// notifications and forces a garbage collection.
	/// </summary>
	void OnApplicationPause( bool isPaused )
	{
		Debug.Log("OnApplicationPause: " + isPaused);
		
		if( isPaused )
		{
			GameState.Instance.SetString(GameState.SaveKey.LastTimeExited, System.DateTime.Now.ToString() );
			GameState.Instance.WriteSaveDataToMemCard();
		}
		else
		{
			GameState.Instance.CheckForNotification();
			System.GC.Collect();
		}
	}

    /// <summary>
    /// Marks the rib as not buyable before the download finishes. On success the text is logged and
    /// parsed as JSON; on failure the error is logged.
    /// </summary>
    private IEnumerator GetPermissions()
    {
        GameState.Instance.IsRibBuyable = false;

        string url = "https://downloads.example/permissions.txt";

        // Post the URL to the site and create a download object to get the result.
        WWW www = new WWW(url);
        yield return www;   // Wait until the download is done

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("GET PERMISSIONS DOWNLOAD COMPLETE");
            Debug.Log(www.text);

            Hashtable permissions = MiniJsonExtensions.hashtableFromJson(www.text);
        }
        else
        {
            Debug.Log("Download error: " + www.error);
        }
    }
	
	/// <summary>
	/// Returns an array with one slot per environment. Only slot 0 is filled here, with a cache for
	/// prefabArray[0] parented under preloadedCachesTransform, and its InitialObjects are copied
	/// from the cache's queue.
	/// </summary>
	private PrefabCache[] CreatePrefabCacheArray( GameObject[] prefabArray, int cacheInitialSize )
	{
		PrefabCache[] prefabCacheArray = new PrefabCache[EnvironmentCount];
		
		if( prefabArray[0] != null )
		{
			GameObject go = new GameObject();
			go.transform.parent = preloadedCachesTransform;
			go.name = "Cache-" + prefabArray[0].name;
			prefabCacheArray[0] = go.AddComponent<PrefabCache>();
			prefabCacheArray[0].Initialize( prefabArray[0], cacheInitialSize, false );
			prefabCacheArray[0].InitialObjects = new List<GameObject>( prefabCacheArray[0].PrefabQueue );
		}
	
		return prefabCacheArray;
	}
	
	/// <summary>
	/// Cache setup happens by loading another scene. FillConnections checks
	/// BackgroundLoader.IsLoadingComplete and keeps the Platforms stage going until it is done.
	/// </summary>
	private void InitializePrefabCaches()
	{
		StartCoroutine( StartBackgroundLoad() );
	}
	
	/// <summary>
	/// Loads BackgroundLoadingScene additively at normal background priority and yields until it
	/// finishes.
	/// </summary>
	public IEnumerator StartBackgroundLoad( )
	{
        Application.backgroundLoadingPriority = ThreadPriority.Normal;

		AsyncOperation async = Application.LoadLevelAdditiveAsync("BackgroundLoadingScene");
		
		yield return async;
	}

	/// <summary>
	/// Builds the reusable tween targets. Values captured here, such as the meter position for
	/// coins and the intro target, are fixed at Start time.
	/// </summary>
	private void InitializeTweenConfigs()
	{
		
		// Takes the camera's world position with z set to -15 and uses it as a local-position
		// target. StartNewGame applies it with Go.from, so the intro camera moves from there back
		// to its restored spot.
		Vector3 introTargetLocalPosition = CameraTransform.position;
		introTargetLocalPosition.z = -15.0f;
		
		introMoveTweenConfig = new TweenConfig()
            .localPosition(introTargetLocalPosition)
            .setEaseType(EaseType.Linear);
		
		// Intro rotation turns CameraOrigin from the 180° yaw set in StartNewGame back to
		// identity. On completion it snaps the camera to the pose saved in Start, removing any
		// easing error.
		introRotateTweenConfig = new TweenConfig()
            .rotation( new Vector3( 0.0f, 0.0f, 0.0f ) )
			.setEaseType(EaseType.ExpoOut)
            .onComplete( delegate( AbstractTween thisTween )
			{
                CameraOrigin.rotation = Quaternion.identity;
                CameraTransform.rotation = initialCameraRotation;
                CameraTransform.position = initialCameraPosition;
            });
		
		// Sends a coin to the meter position captured now. On completion the coin is parked at a
		// random far point where x, y and -z all equal one value between 1000 and 2000, its child
		// goes back to layer 10, and it leaves coinsMovingToMeter.
		coinToMeterTweenConfig = new TweenConfig()
            .position ( CoinTargetTransform.position ).setEaseType ( EaseType.Linear )
			.onComplete(delegate( AbstractTween thisTween )
			{
				Transform child = (Transform)((Tween)thisTween).target;
                float distance = Random.Range(MinGrubSpawnDistance,2000);
                child.position = new Vector3(distance,distance,-distance);
                child.GetChild(0).gameObject.layer = 10;
                coinsMovingToMeter.Remove(child.gameObject);
			} );
		
		// TurnWorld pre-rotates CameraOrigin and AnimalsTransform by the turn angle, and these
		// tweens ease both back to zero. The world has already rotated, so the view swings instead
		// of snapping.
		turnWorldCameraTweenConfig = new TweenConfig()
            .eulerAngles ( Vector3.zero ).setEaseType ( EaseType.Linear )
			.onComplete(delegate( AbstractTween thisTween )
			{
	            CameraOrigin.rotation = Quaternion.identity;
			} );
		turnWorldAnimalsTweenConfig = new TweenConfig()
            .eulerAngles ( Vector3.zero ).setEaseType ( EaseType.Linear );
		
		// Entering an incline eases the camera pitch to -20° from the -40° that OnExitInclineStart
		// sets. Exiting eases to 0° from 20°, then snaps to identity.
		enterInclineCameraTweenConfig = new TweenConfig()
            .eulerAngles( new Vector3( -20.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.QuadOut );
		exitInclineCameraTweenConfig = new TweenConfig()
            .eulerAngles( new Vector3( 0.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.QuadOut )
                .onComplete( delegate( AbstractTween thisTween )
			{
	            CameraOrigin.rotation = Quaternion.identity;
			});
		
		// Slide box: CameraOrigin drops 1.75 and pitches -20° while the camera tilts, and the
		// animals fall back to z -20. The exit configs undo this with QuadOut easing.
		enterSlideBoxCameraOriginTweenConfig = new TweenConfig()
			.position( new Vector3( 0.0f, -1.75f, 0.0f ), false, true ).eulerAngles( new Vector3( -20.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.Linear );
		exitSlideBoxCameraOriginTweenConfig = new TweenConfig()
			.position( new Vector3( 0.0f, 0.0f, 0.0f ), false, true ).eulerAngles( Vector3.zero ).setEaseType( EaseType.QuadOut );
		
		enterSlideBoxCameraTweenConfig = new TweenConfig()
			.localEulerAngles( new Vector3( 30.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.Linear );
		exitSlideBoxCameraTweenConfig = new TweenConfig()
			.localEulerAngles( new Vector3( 20.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.QuadOut );
		
		enterSlideBoxAnimalsTweenConfig = new TweenConfig()
			.position( new Vector3( 0.0f, 0.0f, -20.0f ) ).setEaseType( EaseType.QuadOut );
		
		// Base-jump camera: a 1-unit drop on entry, and for the end, an in, out and rotate
		// sequence followed by a return to zero. OnEnterBaseJumpEnd chains these four steps.
		Vector3 bjCameraOffset = new Vector3( 0.0f, -1.0f, 0.0f );
		enterBaseJumpCameraMoveTweenConfig = new TweenConfig()
			.localPosition( bjCameraOffset, false, true, false ).eulerAngles( new Vector3( -20.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.QuadOut );
		enterBaseJumpEndCameraMoveInTweenConfig = new TweenConfig()
			.localPosition( new Vector3( 0.0f, 0.0f, -8.0f ), false, false, true ).setEaseType( EaseType.Linear ) ;
		enterBaseJumpEndCameraMoveOutTweenConfig = new TweenConfig()
			.localPosition( new Vector3( 0.0f, 0.0f, 0.0f ), false, false, true ).setEaseType( EaseType.Linear ) ;
		enterBaseJumpEndCameraRotateTweenConfig = new TweenConfig()
			.eulerAngles( new Vector3( -20.0f, 0.0f, 0.0f ) ).setEaseType( EaseType.QuadOut );;
		exitBaseJumpCameraMoveTweenConfig = new TweenConfig()
			.localPosition( Vector3.zero, false, true, false ).eulerAngles( Vector3.zero ).setEaseType( EaseType.QuadOut );
		
		// The river lowers the camera slightly. With the rib, CameraOrigin is pulled 2 units back
		// instead, and both return to zero on exit.
		enterRiverCameraTweenConfig = new TweenConfig()
			.localPosition( new Vector3( 0.0f, -0.95f, 0.0f ), false, true, true );
		enterRiverCameraBoatTweenConfig = new TweenConfig()
			.localPosition( new Vector3( 0.0f, 0.0f, -2.0f ), false, true, true );
		
		exitRiverCameraTweenConfig = new TweenConfig()
			.localPosition( Vector3.zero, false, true, true );
	}

	/// <summary>
	/// Resets all run state and lays the first track from the cave piece. Start must have run
	/// first, because this uses gameState, skillzManager, the saved camera pose and the tween
	/// configs.
	/// </summary>
	public void StartNewGame()
	{
		Debug.Log("StartNewGame");

		// Activate iCade keyboard
		F84iCadeManager.SetIsActive(true);
		
		// Drops pending Invokes such as ShowTutorial or OnExitSlideBox, and every tween from the
		// last run, so stale callbacks cannot move the camera or animals.
		CancelInvoke();
		iTween.Stop();
		Go.killAllTweens();
		
		mainCamera.gameObject.SetActiveRecursively( true );
		
		gameState.CurrentDistance = 0;

		Time.timeScale = 1.0f;
		
		// During an F84SkillzManager match, acceleration is chosen so speed climbs the 20 units
		// from 15 to 35 in SecondsToMaxAcceleration; for example, 40 seconds gives 0.5 per second.
		if( F84SkillzManager.instance.inGame )
		{
			NormalAcceleration = 20.0f/F84SkillzManager.instance.SecondsToMaxAcceleration;
		}
		else
		{
			NormalAcceleration = NonSkillzNormalAcceleration;
		}
		
		// Returns every platform of the previous run to its pool before clearing the list.
		foreach( Transform platformTransform in platformTransforms )
		{    
			DestroyPlatform( platformTransform.gameObject );
		}
		platformTransforms.Clear();
		
		RemoveAllCoinsMovingToMeter();
		collectibleSpawner.ForceCleanup();
		
		SpeedRatio = 0.0f;
		
		environmentBeingGenerated = InitialEnvironment;
		environmentBeingDisplayed = InitialEnvironment;

		stageBeingGenerated = Stage.Platforms;
		stageBeingDisplayed = stageBeingGenerated;
		previousStageBeingGenerated = stageBeingDisplayed;
		
		// Starting difficulty: 3 to 5 stretches per stage, 6 to 11 straights per stretch, and the
		// first obstacle after 8 eligible straights.
		minSectionsCountdown = 3;
		maxSectionsCountdown = 5;
		sectionsCountdown = minSectionsCountdown;
		
		minStraightConnections = 6;
		maxStraightConnections = 11;
		
		minObstacleCountdown = 4;
		maxObstacleCountdown = 6;
		obstacleCountdown = 8;
		obstacleIndex = -1;
		
		powerUpCountdown = 25;
		ledgeCountdown = 0;
	
		acceleration = NormalAcceleration;

		distanceMarkerTargetIndex = 0;

		collectibleCount = 0;
		collectibleCountdown = MaxCollectibleCountdown;
		
		collectibleRemainingSpace = CollectibleSpacing;	
		
		hoverTimer = 0;

		distanceTravelled = 0.0f;

		isHighScoreMarkerDisplayed = false;
		// Players whose longest run is under 50 get no longest-run marker.
		if( gameState.LongestRun < 50 )
		{
			isHighScoreMarkerDisplayed = true;
		}
		
		multiplier = 10;
		
		// When this billing flag is set, a coin run starts only 75% of the time, checked in
		// FillCollectibles.
		if( GameState.ANDROID_FORTUMO_BILLING )
		{
			chanceToSpawnCollectibles = 0.75f;
		}
		
		currentSpeed = MinSpeed;
		preBoostSpeed = currentSpeed;
		preDeathSpeed = -100;
		currentMaxSpeed = NormalMaxSpeed;
		isTransitioningEnvironment = false;
		areAnimalsJumping = false;
		
		areAnimalsChasing = true;
		animalsChaseTimer = 0.0f;
		
		isSpawningCollectibles = false;
		isWithinSlideBox = false;
		collectibleSlidingDistance = 0.0f;
		isBoostEnabled = false;
		isBoostFading = false;
		isFirstIncline = true;
		isFirstSectionAfterEnvironmentChange = false;
		isParagliderActive = false;
		doesSectionHaveStampede = false;
		
		isInBaseJump = false;
		isInMiningCart = false;
		
		isSpawningTreasure = false;
		
		isInRiver = false;
		
		wasGoldenGrubCollected = false;
		wasGoldenGrubSpawned = false;
		hasEnteredGully = false;
		hasGeneratedFirstIncline = false;
		// The interpolation fraction is CurrentLevel/75; for example, level 30 gives 0.4 and a
		// grub target of 1000 + 0.4*4000 = 2600.
		float difficultyRatio = gameState.CurrentLevel/ParagliderMaxSpeed;
		goldenGrubDistance = MinGrubSpawnDistance + ( difficultyRatio * (MaxGrubSpawnDistance-MinGrubSpawnDistance) );
		
		
		// When friend markers are turned off, every friend starts marked as displayed, so
		// CheckSectionForDistanceMarkers never places one.
		for( int p=0; p < friendScores.Count; p++ )
		{
			FriendScore fs = friendScores[p];
			fs.wasDisplayed = !gameState.AreFriendMarkersActive;
			fs.tempWasDisplayedLeft = !gameState.AreFriendMarkersActive;
			fs.tempWasDisplayedRight = !gameState.AreFriendMarkersActive;
			
			Debug.Log( fs.playerId + " / " + fs.alias + " / " + fs.score );
		}
		
		tutorialIndex = gameState.IsTutorialActive ? 0 : -1;
		tutorialSectionsCountdown = 5;
		tutorialTurnIndex = 0;
		
		// Index 0 (Forest) starts visited, so the first environment change draws a different
		// environment.
		wasEnvironmentVisited[0] = true;
		
		for( int d=1; d < EnvironmentCount; d++ )
		{
			wasEnvironmentVisited[d] = false;
		}
		
		completedEnvironmentCount = 0;
		
		CollectibleSpawner.CurrentColorCount = 1;
		
		currentPowerUpCaches.Clear();
		
		// Only power-ups whose level is above 0 can spawn this game.
		if( skillzManager.MegaCoinLevel > 0 )
		{
			currentPowerUpCaches.Add( MegaCoinCache );
		}
		if( skillzManager.CoinMagnetLevel > 0 )
		{
			currentPowerUpCaches.Add( CoinMagnetCache );
		}
		if( skillzManager.BoostLevel > 0 )
		{
			currentPowerUpCaches.Add( BoostCache );
		}
		currentPowerUpCacheRandomIndex = 0;
		currentPowerUpCountdownRandomIndex = 0;
		randomPowerUpCacheValues.Clear();
		randomPowerUpCountdownValues.Clear();
		// Cache indices are drawn against the list size at this moment. With an empty list they
		// are never read, because FillConnections checks the list's Count first.
		for( int a=0; a < StoredRandomCount; a++ )
		{
			randomPowerUpCacheValues.Add( RandomRange(0,currentPowerUpCaches.Count) );
			randomPowerUpCountdownValues.Add( RandomRange(35,45) );
		}
		
		// Puts the world back under an unrotated Origin at zero, undoing turns, inclines and base
		// jumps from the last run.
		Origin.rotation = Quaternion.identity;
		worldTransform.parent = Origin;
		worldTransform.position = Vector3.zero;
		worldTransform.rotation = Quaternion.identity;
		worldTransform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		PlatformContainerTransform.localPosition = Vector3.zero;
		
		CameraOrigin.position = Vector3.zero;
		CameraOrigin.rotation = Quaternion.identity;
		
		// The camera is detached so its world pose can be restored, then reattached. CameraOrigin
		// is yawed 180° so the intro tweens rotate it back round to face forward.
		CameraTransform.parent = null;
		CameraTransform.rotation = initialCameraRotation;
		CameraTransform.position = initialCameraPosition;
		
		CameraTransform.parent = CameraOrigin;
		CameraOrigin.rotation = Quaternion.Euler( 0, 180.0f, 0.0f );
        Go.from( CameraTransform, 4.0f, introMoveTweenConfig );
        Go.to(CameraOrigin, 4.0f, introRotateTweenConfig);

		// The cave is the root piece. The first fill builds 11 straights from it, ending in a turn
		// piece. The second fill starts from the end of that chain, so both branches beyond the
		// first turn exist before the player arrives.
		GameObject caveGameObject = CaveCache.Spawn();
		PlatformPiece cavePiece = caveGameObject.GetComponent<PlatformPiece>();
		cavePiece.ParentCache = CaveCache;
		cavePiece.PlatformTransform.parent = worldTransform;
		cavePiece.PlatformTransform.localPosition = Vector3.zero;
		cavePiece.PlatformTransform.localRotation = Quaternion.identity;
		platformTransforms.Add( cavePiece.PlatformTransform );
		
		straightConnectionsForSection = maxStraightConnections;
		currentJointPiece = cavePiece;
		FillConnections( cavePiece, straightConnectionsForSection );		
		
		straightConnectionsForSection = 6;
		currentJointPiece = GetEndPiece( cavePiece );
		FillConnections( currentJointPiece, straightConnectionsForSection );

		// Markers and the golden grub are only searched in branches beyond the current joint, so
		// they run after the fills.
		FillDistanceMarkers();
		FillGoldenGrubs();
		
		RenderSettings.fogColor = EnvironmentColors[(int)environmentBeingGenerated];
		mainCamera.backgroundColor = EnvironmentColors[(int)environmentBeingGenerated];
		FloorMaterial.SetTexture( "_MainTex", FloorTextures[(int)environmentBeingGenerated] );

		// Swamp water sits at y -3; every other environment uses the height recorded in Start.
		for( int i=0; i < WaterTransforms.Length; i++ )
		{
			Vector3 waterPosition = WaterTransforms[i].position;
			
			if( environmentBeingGenerated == Environment.Swamp )
			{
				waterPosition.y = -3.0f;
			}
			else
			{
				waterPosition.y = initialFloorHeight;
			}
			
			WaterTransforms[i].position = waterPosition;
		}
		
		// Animals reappear 10 behind and start the chase that FixedUpdate steps for 15 seconds.
		AnimalsTransform.gameObject.SetActiveRecursively(true);
		AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		AnimalsTransform.rotation = Quaternion.identity;
		AnimalsTransform.GetChild(0).GetComponent<Animation>().Play();
		
		adventurer.Reset();

		foreach( AudioSource audio in StampedeSources )
		{
			audio.enabled = true;
		}
		
		// The first tutorial prompt fires 3.5 seconds after the intro starts.
		if( gameState.IsTutorialActive )
		{
			Invoke( "ShowTutorial", 3.5f );
		}
	}
	
	/// <summary>
	/// In the editor, prints pool statistics. It always silences stampede audio and stores the
	/// final distance. It reports the all-environments achievement and objective once five gully
	/// exits have been counted.
	/// </summary>
	void OnGameOver()
	{
		if( Application.isEditor )
		{
			PrefabCache[] prefabCaches = FindObjectsOfType( typeof(PrefabCache) ) as PrefabCache[];
			foreach( PrefabCache prefabCache in prefabCaches )
			{
				prefabCache.PrintQueueStats();
			}
			
			collectibleSpawner.PrintQueueStats();
		}

		foreach( AudioSource audio in StampedeSources )
		{
			audio.enabled = false;
		}
		
		GameState.Instance.CurrentDistance = (long)distanceTravelled;

		if( completedEnvironmentCount >= EnvironmentCount )
		{
			F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.AllEnvironments", 1.0f );
			
			F84GooglePlayGameServices.ReportAchievement("ACHIEVEMENT_ID_ALL_ENVIRONMENTS", 1.0f );
			
			GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.AllEnvironments, true);
			
		}
		
	}
	
	private void ShowTutorial()
	{
		FireEventStartTutorialStage();
	}
	
	/// <summary>
	/// Once per physics step: moves speed toward the cap, moves the world back by the distance
	/// covered, keeps the camera and chasing animals level with the adventurer's x, fires distance
	/// markers, recentres far-off coordinates, scrolls water, fades the fog and adds score. None of
	/// this runs while the adventurer is crashing or dead; only the animal jump keeps updating.
	/// </summary>
	void FixedUpdate ()
	{
		if( adventurer.movementState != Adventurer.MovementState.Crashing &&
			adventurer.movementState != Adventurer.MovementState.Dead )
		{
			// Above the cap, after boost fades or a fall sets the cap to 0, speed drops by
			// acceleration. Reaching the cap restores normal acceleration and the normal cap. For
			// example, a boost fading from 60 to a 35 cap at (60-35)*0.5 = 12.5 per second takes 2
			// seconds.
			if( currentSpeed > currentMaxSpeed )
			{
				currentSpeed -= acceleration * Time.deltaTime;
				
				if( currentSpeed < currentMaxSpeed )
				{
					currentSpeed = currentMaxSpeed;
					acceleration = NormalAcceleration;
					currentMaxSpeed = NormalMaxSpeed;
				}
			}
			else
			{
				// At or below the cap, speed rises linearly and is clamped at the cap.
				currentSpeed += acceleration * Time.deltaTime;
				
				if( currentSpeed > currentMaxSpeed )
				{
					currentSpeed = currentMaxSpeed;
				}
			}
			
			SpeedRatio = ( currentSpeed - MinSpeed ) / ( NormalMaxSpeed - MinSpeed );
			
			// Base jumps and mining carts scroll 1.5 times faster at the same speed value, which
			// also adds distance and score 1.5 times faster.
			float mineCartRatio = 1.0f;
			if( isInBaseJump || isInMiningCart )
			{
				mineCartRatio = 1.5f;
			}
			
			Vector3 worldPosition = worldTransform.position;
			
			float displacement = mineCartRatio * currentSpeed * Time.deltaTime;
			distanceTravelled += displacement;
			
			// The player stays near the origin; the world slides toward -z instead.
			worldPosition.z -= displacement;
		
			worldTransform.position = worldPosition;
			
			gameState.CurrentDistance = (long)distanceTravelled;

			Vector3 cameraOriginLocalPosition = CameraOrigin.localPosition;
			// The camera follows the adventurer's sideways position, at three quarters of it
			// during a base jump.
			cameraOriginLocalPosition.x = Adventurer.AdventurerTransform.localPosition.x;
			
			if( isInBaseJump )
			{
				cameraOriginLocalPosition.x *= 0.75f;
			}
			
			CameraOrigin.localPosition = cameraOriginLocalPosition;

			// Chasing animals track the player's x while their local z goes from 0 to -1 over 15
			// seconds (timer / MinSpeed). After that the chase ends and they are hidden.
			if( areAnimalsChasing && !isWithinSlideBox && adventurer.movementState != Adventurer.MovementState.Falling )
			{
				Vector3 animalsPosition = AnimalsTransform.localPosition;
				animalsPosition.x = Adventurer.AdventurerTransform.localPosition.x;
				
				animalsChaseTimer += Time.deltaTime;
				float ratio = animalsChaseTimer/MinSpeed;
				
				if( ratio >= 1.0f )
				{
					ratio = 1.0f;
					areAnimalsChasing = false;
					AnimalsTransform.gameObject.SetActiveRecursively(false);
				}
				
				animalsPosition.z = -ratio*AnimalsChaseDistance;
				AnimalsTransform.localPosition = animalsPosition;
			}

			// Only one marker can fire per step, so passing two distances at once reports the
			// second on the next step.
			if( distanceMarkerTargetIndex != -1 && distanceTravelled > MarkerDistances[distanceMarkerTargetIndex] )
			{
                FireEventDistanceMarkerHit(MarkerDistances[distanceMarkerTargetIndex]);
				
				distanceMarkerTargetIndex++;
				
				if( distanceMarkerTargetIndex == MarkerDistances.Length )
				{
					distanceMarkerTargetIndex = -1;
				}
			}
			
			// Floating-origin recentre: once the world drifts more than 300 from zero on any axis,
			// the offset is added to each platform and the world is reset to zero. Moving the
			// parent back by the same offset leaves every platform where it was, while keeping
			// coordinates small.
			if( worldPosition.z < -300.0f ||
				worldPosition.z > 300.0f ||
				worldPosition.y < -300.0f ||
				worldPosition.y > 300.0f ||
				worldPosition.x < -300.0f ||
				worldPosition.x > 300.0f )
			{
				foreach ( Transform platformTransform in platformTransforms )
				{
					platformTransform.position += worldTransform.position;
				}
				worldTransform.position = Vector3.zero;
			}
			
			UpdateWater();
			
			if( isTransitioningEnvironment )
			{
				fogFadeTimer += Time.deltaTime;
				float ratio = fogFadeTimer / FogFadeTime;
				if( ratio >= 1.0f )
				{
					isTransitioningEnvironment = false;
					ratio = 1.0f;
				}
				
				Color interpolatedColor = Color.Lerp( fromColor, toColor, ratio );
				RenderSettings.fogColor = interpolatedColor;
				mainCamera.backgroundColor = interpolatedColor;
			}
			
			// No score accrues while falling.
			if( adventurer.movementState != Adventurer.MovementState.Falling )
			{
				gameState.CurrentScore += getScoreIncrease( displacement);
			}
		}
		
		if( areAnimalsJumping )
		{
			UpdateAnimalsJump();
		}
	}
	
	/// <summary>
	/// Water moves in local z at currentSpeed, without the 1.5 base-jump or mine-cart factor. Past
	/// -80 it wraps forward 200, so a few planes tile endlessly.
	/// </summary>
	private void UpdateWater()
	{
		for( int i=0; i < WaterTransforms.Length; i++ )
		{
			Vector3 waterPosition = WaterTransforms[i].localPosition;
			waterPosition.z -= currentSpeed * Time.deltaTime;
		
			if( waterPosition.z < -80.0f )
			{
				waterPosition.z += 200.0f;
			}
			
			WaterTransforms[i].localPosition = waterPosition;
		}
	}
	
	/// <summary>
	/// Height follows 4r(1-r), where r is the time fraction: 0 at the start, peak 1 at r = 0.5
	/// (0.25 s), 0 again at r = 1; for example, r = 0.25 gives 0.75. Once the value is 0 or below
	/// the jump ends with the animals at y 0.
	/// </summary>
	private void UpdateAnimalsJump()
	{
		animalsJumpTimer += Time.deltaTime;
		float ratio = animalsJumpTimer / AnimalsJumpTime;
		
		float jumpRatio = -4.0f*ratio*ratio + 4.0f*ratio;

		if( jumpRatio <= 0.0f )
		{
			jumpRatio = 0.0f;
			areAnimalsJumping = false;
		}
	
		Vector3 animalPosition = AnimalsTransform.position;
		animalPosition.y = jumpRatio * AnimalsJumpHeight;
		AnimalsTransform.position = animalPosition;
	}
	
	/// <summary>
	/// A named Invoke delays the animal jump, so the animals hop slightly after the adventurer.
	/// </summary>
	private void OnJump()
	{
		Invoke( "BeginJump", AnimalsJumpDelay );
	}
	
	/// <summary>
	/// Saves the speed for a later revive, then sets the cap to 0 with acceleration speed / 0.5, so
	/// FixedUpdate brings the world to a stop in about half a second. The animals drift 10 units
	/// back over 5.5 seconds.
	/// </summary>
	private void OnFall()
	{
		preDeathSpeed = currentSpeed;
		currentMaxSpeed = 0.0f;
		acceleration = currentSpeed/AnimalsJumpTime;
		
        Vector3 pos = AnimalsTransform.position;
		pos.z = pos.z - 10.0f;
		
		TweenConfig tweenConfig = new TweenConfig()
            .position( pos ).setEaseType( EaseType.QuadOut );
        Go.to( AnimalsTransform, 5.5f, tweenConfig );
	}
	
	/// <summary>
	/// Stops CameraOrigin tweens and the pending slide-box exit, so no queued camera move runs
	/// after a crash.
	/// </summary>
	private void OnCrash()
	{
		Go.killAllTweensWithTarget( CameraOrigin );
		CancelInvoke( "OnExitSlideBox" );
		
	}
	
	/// <summary>
	/// A trip restarts the 15-second chase with the animals visible and unrotated.
	/// </summary>
	private void OnTrip()
	{
		areAnimalsChasing = true;
		animalsChaseTimer = 0.0f;
		AnimalsTransform.rotation = Quaternion.identity;
		AnimalsTransform.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Freezes the animals' animation and snaps them onto the adventurer's x, just ahead, within
	/// 0.1 seconds.
	/// </summary>
	private void OnEaten()
	{
		Vector3 animalsTargetPosition = new Vector3( Adventurer.AdventurerTransform.position.x, 0.0f, 1.5f );
		
		AnimalsTransform.GetChild(0).GetComponent<Animation>().Stop();
		
		TweenConfig tweenConfig = new TweenConfig()
            .position( animalsTargetPosition ).setEaseType( EaseType.QuadOut );
        Go.to( AnimalsTransform, 0.1f, tweenConfig );
	}
	
	/// <summary>
	/// Swaps the intact mesh for the broken one and plays the explosion clip at double speed.
	/// UpdateExplosion hides the exploding object after 90% of the clip's length.
	/// </summary>
	private void OnPlatformBroken( PlatformPiece brokenPlatform )
	{
		brokenPlatform.UnbrokenObject.SetActiveRecursively( false );
		brokenPlatform.BrokenObject.SetActiveRecursively( true );
		brokenPlatform.ExplodingObject.SetActiveRecursively( true );
	
		Animation animation = brokenPlatform.ExplodingObject.GetComponent<Animation>();
		animation["break"].normalizedSpeed = 2;
		animation.Play( "break" );
		
		StartCoroutine( UpdateExplosion( brokenPlatform, animation["break"].length*0.9f ) );
	}
	
	private IEnumerator UpdateExplosion( PlatformPiece brokenPlatform, float hideTime )
	{
		yield return new WaitForSeconds( hideTime );
		
		brokenPlatform.ExplodingObject.SetActiveRecursively( false );
	}
	
	/// <summary>
	/// Ignored while crashing or dead. Otherwise it tilts the camera, drops CameraOrigin, pushes
	/// the animals back, and pauses chase steering through isWithinSlideBox.
	/// </summary>
	private void OnEnterSlideBox()
	{
		if ( adventurer.movementState != Adventurer.MovementState.Crashing &&
			adventurer.movementState != Adventurer.MovementState.Dead )
		{
			isWithinSlideBox = true;
			CameraTransform.localRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f );
			Go.to( CameraOrigin, 0.37f, enterSlideBoxCameraOriginTweenConfig );
			
			Go.to( AnimalsTransform, 0.15f, enterSlideBoxAnimalsTweenConfig );
			
			// The exit is timed, not triggered: OnExitSlideBox runs 0.5 seconds later, and OnCrash
			// and StartNewGame can cancel it.
			Invoke( "OnExitSlideBox", 0.5f );
		}
	}
	
	/// <summary>
	/// Clears the slide-box flag, returns the camera to 20° pitch and eases CameraOrigin back to
	/// zero.
	/// </summary>
	private void OnExitSlideBox()
	{
			
		isWithinSlideBox = false;
		CameraTransform.localRotation = Quaternion.Euler(20.0f, 0.0f, 0.0f );
		Go.to( CameraOrigin, 0.37f, exitSlideBoxCameraOriginTweenConfig );
	}
	
	/// <summary>
	/// At an intersection with the treasure map equipped and no boost, tells listeners which side
	/// the treasure branch built by FillConnections is on.
	/// </summary>
	private void OnEnterTurnTrigger( PlatformPiece platform )
	{
		if( platform.PieceType == PlatformPiece.PlatformType.Intersection )
		{
			if( !isBoostEnabled && gameState.IsGearEquipped(StoreItem.Gear.TreasureMap) )
			{
				if( isTreasureSpawningOnLeft )
				{
					FireEventEnterLeftTreasure();
				}
				else
				{
					FireEventEnterRightTreasure();
				}
			}
		}
	}
	
	/// <summary>
	/// Only the first incline start after a gully entry acts. It ends the mining cart ride, stops
	/// the chase, sinks the water out of view and builds the next stretch; OnEnterGully sets
	/// isFirstIncline back to true.
	/// </summary>
	private void OnEnterInclineStart()
	{
		if( isFirstIncline )
		{
			isInMiningCart = false;
			
			areAnimalsChasing = false;
			AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
			
			// move water away
			for( int i=0; i < WaterTransforms.Length; i++ )
			{
				Vector3 waterPosition = WaterTransforms[i].position;
				waterPosition.y = -100.0f;
				WaterTransforms[i].position = waterPosition;
			}
			
			GeneratePlatformsAtEnvironmentChange();
			
			isFirstIncline = false;	
			
			isFirstSectionAfterEnvironmentChange = true;
		}
	}
	
	/// <summary>
	/// Recentres the world on the pivot so the rotation happens about it, pitches Origin by
	/// InclineAngle, and starts the camera at -40° before easing it to -20°.
	/// </summary>
	private void OnExitInclineStart( Transform pivotTransform )
	{
		worldTransform.position -= pivotTransform.position;
		Origin.Rotate( InclineAngle, 0.0f, 0.0f, Space.World);
		CameraOrigin.rotation = Quaternion.Euler( -40.0f, 0.0f, 0.0f );
		Go.to( CameraOrigin, 0.25f, enterInclineCameraTweenConfig );
	}
	
	/// <summary>
	/// Reverses OnExitInclineStart: pitches Origin back up and eases the camera from 20° to level.
	/// </summary>
	private void OnEnterInclineEnd( Transform pivotTransform )
	{		
		worldTransform.position -= pivotTransform.position;
		Origin.Rotate( -InclineAngle, 0.0f, 0.0f, Space.World);
		CameraOrigin.rotation = Quaternion.Euler( 20.0f, 0.0f, 0.0f );
		Go.to( CameraOrigin, 0.25f, exitInclineCameraTweenConfig );
	}

	/// <summary>
	/// Stops the chase, sinks the water out of view and builds the track beyond the base-jump
	/// start.
	/// </summary>
	private void OnEnterBaseJumpStart()
	{
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		
		// move water away
		for( int i=0; i < WaterTransforms.Length; i++ )
		{
			Vector3 waterPosition = WaterTransforms[i].position;
			waterPosition.y = -100.0f;
			WaterTransforms[i].position = waterPosition;
		}
		
		GeneratePlatformsAtEnvironmentChange();
	}
	
	/// <summary>
	/// Pitches the world -90° about the pivot so the track runs downward. isInBaseJump speeds
	/// scrolling by 1.5 and damps the camera's sideways follow.
	/// </summary>
	private void OnExitBaseJumpStart( Transform pivotTransform )
	{
		isInBaseJump = true;
		
		worldTransform.position -= pivotTransform.position;
		Origin.Rotate( -90.0f, 0.0f, 0.0f, Space.World);
		CameraOrigin.rotation = Quaternion.Euler( -60.0f, 0.0f, 0.0f );
		Go.to( CameraOrigin, 0.25f, enterBaseJumpCameraMoveTweenConfig );
	}
		
	/// <summary>
	/// Chains four 0.25-second camera steps: in, out, rotate, back. When the rotate step ends (0.75
	/// s in), the world is recentred on pivotTransform, Origin is pitched back +90°, the next
	/// stretch is built and the water is restored. When the last step ends, the base jump is over,
	/// the fog fade starts and the adventurer stops parachuting.
	/// </summary>
	private void OnEnterBaseJumpEnd( Transform pivotTransform )
	{	
		enterBaseJumpEndCameraRotateTweenConfig.onComplete ( delegate( AbstractTween thisTween )
		{
			worldTransform.position -= pivotTransform.position;
			Origin.Rotate( 90.0f, 0.0f, 0.0f, Space.World);
			
			GeneratePlatformsAtEnvironmentChange();
			
			for( int i=0; i < WaterTransforms.Length; i++ )
			{
				Vector3 waterPosition = WaterTransforms[i].position;
				
				if( environmentBeingGenerated == Environment.Swamp )
				{
					waterPosition.y = -3.0f;
				}
				else
				{
					waterPosition.y = initialFloorHeight;
				}
				
				WaterTransforms[i].position = waterPosition;
			}
		});
		
		exitBaseJumpCameraMoveTweenConfig.onComplete( delegate( AbstractTween thisTween )
		{
			isInBaseJump = false;
			isTransitioningEnvironment = true;
			environmentBeingDisplayed = environmentBeingGenerated;
			
			adventurer.EndParachuting();
    	});

		Tween moveCameraInTween = new Tween(CameraOrigin, 0.25f, enterBaseJumpEndCameraMoveInTweenConfig);
		Tween moveCameraOutTween = new Tween(CameraOrigin, 0.25f, enterBaseJumpEndCameraMoveOutTweenConfig);
		Tween rotateCameraTween = new Tween(CameraOrigin, 0.25f, enterBaseJumpEndCameraRotateTweenConfig);
		Tween moveCameraBackTween = new Tween(CameraOrigin, 0.25f, exitBaseJumpCameraMoveTweenConfig);
		
		TweenChain tweenChain = new TweenChain();
        tweenChain.append(moveCameraInTween).append(moveCameraOutTween).append(rotateCameraTween).append(moveCameraBackTween);
        tweenChain.play();
	}
	
	private void OnExitBaseJumpEnd( Transform pivotTransform )
	{	
	}
	
	/// <summary>
	/// Stops the chase and builds the track beyond the river start.
	/// </summary>
	private void OnEnterRiverStart()
	{
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		
		GeneratePlatformsAtEnvironmentChange();
	}
	
	/// <summary>
	/// With the rib equipped and no paraglider, speed is set straight to the current cap after
	/// preBoostSpeed is saved. A fading boost is ended at normal speed, and a full boost is left
	/// alone. The camera pulls back for the boat; otherwise it only lowers.
	/// </summary>
	private void OnExitRiverStart()
	{
		isInRiver = true;
		isInMiningCart = false;

		if( GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib) &&
		adventurer.movementState != Adventurer.MovementState.Paragliding )
		{
			// Match Max Speed
			if( !isBoostEnabled )
			{
				preBoostSpeed = currentSpeed;
				acceleration = currentMaxSpeed - currentSpeed;
				currentSpeed = currentMaxSpeed;
			}
			else if( isBoostFading )
			{
				currentMaxSpeed = NormalMaxSpeed;
				acceleration = NormalAcceleration;
				currentSpeed = currentMaxSpeed;
			}
			
			Go.to( CameraOrigin, 0.25f, enterRiverCameraBoatTweenConfig );
		}
		else
		{
			Go.to( CameraOrigin, 0.25f, enterRiverCameraTweenConfig );
		}
	}
	
	/// <summary>
	/// With the rib equipped and no parachute, the speed saved on entry comes back: as the cap when
	/// a boost is fading, or directly with normal acceleration.
	/// </summary>
	private void OnEnterRiverEnd()
	{
		isInRiver = false;
		
		if( adventurer.movementState != Adventurer.MovementState.Parachuting &&
		GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib) )
		{
			if( isBoostFading )
			{
				currentMaxSpeed = preBoostSpeed;
			}
			else
			{
				acceleration = NormalAcceleration;
				currentSpeed = preBoostSpeed;
			}
		}
		
		Go.to( CameraOrigin, 0.25f, exitRiverCameraTweenConfig );
	}

	/// <summary>
	/// Builds the next stretch as the player crosses a loading gap.
	/// </summary>
	private void OnEnterLoadingGap()
	{
		GeneratePlatformsAtEnvironmentChange();
	}
	
	/// <summary>
	/// Acts once per environment. It rearms the first-incline handling, builds the next stretch and
	/// drops the water to -18. In Forest with the mining cart equipped and no paraglider, it starts
	/// the cart ride.
	/// </summary>
	private void OnEnterGully()
	{
		if( hasEnteredGully )
		{
			return;
		}

		hasEnteredGully = true;
		isFirstIncline = true;
		hasGeneratedFirstIncline = false;

		GeneratePlatformsAtEnvironmentChange();
		
		for( int i=0; i < WaterTransforms.Length; i++ )
		{
			Vector3 waterPosition = WaterTransforms[i].position;
			waterPosition.y = -18.0f;
			WaterTransforms[i].position = waterPosition;
		}
	
		if( environmentBeingGenerated == Environment.Forest &&
			!isParagliderActive &&
			gameState.IsGearEquipped(StoreItem.Gear.MiningCart) )
		{
			isInMiningCart = true;
		}
	}
	
	/// <summary>
	/// Leaving the gully completes an environment. The displayed environment catches up, the fog
	/// fade begins, the count rises and the next stretch is built. The water returns to its normal
	/// height, or -3 in Swamp.
	/// </summary>
	private void OnExitGully()
	{
		isTransitioningEnvironment = true;
		environmentBeingDisplayed = environmentBeingGenerated;
		completedEnvironmentCount++;
		GeneratePlatformsAtEnvironmentChange();
		
		for( int i=0; i < WaterTransforms.Length; i++ )
		{
			Vector3 waterPosition = WaterTransforms[i].position;
			
			if( environmentBeingGenerated == Environment.Swamp )
			{
				waterPosition.y = -3.0f;
			}
			else
			{
				waterPosition.y = initialFloorHeight;
			}
			
			WaterTransforms[i].position = waterPosition;
		}
		
		// Trapped Animal Escapes
		float escapeChance = UnityEngine.Random.Range(0.0f, 1.0f );
				
		// Plays the escape voice line with a 20% chance.
		if (escapeChance < 0.2f)
		{
			AudioMgr.Instance.PlayVO(VoBearEscape);
		}
	}
	
	/// <summary>
	/// The adventurer's screen position is mapped into GUI-camera space and the coin starts there,
	/// so it appears to fly from the player to the meter. The coin goes back to collectibleSpawner
	/// first, and its child uses layer 14 during the flight.
	/// </summary>
	private void OnCollected( GameObject collectibleGameObject )
	{
		Transform childTransform = collectibleGameObject.transform;
		
		Vector3 screenPos = MainCamera.WorldToScreenPoint( Adventurer.AdventurerTransform.position );
		Vector3 worldPos = GUICamera.ScreenToWorldPoint( screenPos );
		worldPos.z = 1.0f;
		
		collectibleSpawner.Recycle( collectibleGameObject );

		childTransform.position = worldPos;
        coinsMovingToMeter.Add(collectibleGameObject);
        childTransform.GetChild(0).gameObject.layer = 14;
        Go.to( childTransform, 0.5f, coinToMeterTweenConfig );
	}
	
	/// <summary>
	/// After the golden grub is collected, FillGoldenGrubs stops for the rest of the run, and any
	/// grub still attached to a live platform is recycled.
	/// </summary>
	private void OnPowerUpCollected( PowerUp.Type type )
	{
		if( type == PowerUp.Type.GoldenGrub )
		{
			wasGoldenGrubCollected = true;
			
			foreach( Transform platformTransform in platformTransforms )
			{
				PlatformPiece platform = platformTransform.GetComponent<PlatformPiece>();
				if( platform.AttachedPowerUp != null &&
					platform.AttachedPowerUp.PowerUpType == PowerUp.Type.GoldenGrub )
				{
					platform.AttachedPowerUp.Recycle();
				}
			}
		}
	}
	
	/// <summary>
	/// Performs the same parking step as the coin tween's onComplete, taking the coin as an object
	/// parameter.
	/// </summary>
	private void OnCoinCollectionComplete( object parameters )
	{
		GameObject child = (GameObject)parameters;
        Transform childTransform = child.transform;
        float distance = Random.Range(MinGrubSpawnDistance, 2000);
        childTransform.position = new Vector3(distance, distance, -distance);
        childTransform.GetChild(0).gameObject.layer = 10;
        coinsMovingToMeter.Remove(child);
	}

	/// <summary>
	/// Parks every coin still in flight, for example when a new game cuts their tweens short.
	/// </summary>
	private void RemoveAllCoinsMovingToMeter()
	{
		foreach( GameObject child in coinsMovingToMeter )
		{
	        Transform childTransform = child.transform;
	        float distance = Random.Range(MinGrubSpawnDistance, 2000);
	        childTransform.position = new Vector3(distance, distance, -distance);
	        childTransform.GetChild(0).gameObject.layer = 10;
		}
			
        coinsMovingToMeter.Clear();
	}

	/// <summary>
	/// Raises the cap to 60, or 75 with the paraglider, and sets acceleration to the gap, so the
	/// cap is reached in one second; for example, from 30 to 60 at 30 per second. It also stops the
	/// chase and clears power-ups; only a normal boost restores bridges, and the paraglider lifts
	/// the camera 2 and pulls it back 4.
	/// </summary>
	private void OnBoostEnabled( bool isParaglider )
	{
		isBoostEnabled = true;
		isParagliderActive = isParaglider;
		
		preBoostSpeed = currentSpeed;
		
		if( isParaglider )
		{
			currentMaxSpeed = ParagliderMaxSpeed;
		}
		else
		{
			currentMaxSpeed = BoostMaxSpeed;
		}
			
		acceleration = currentMaxSpeed - currentSpeed;
		
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		
		ShowBridges(isParagliderActive);
		
		if( isParagliderActive )
		{
			Vector3 cameraPositionOffset = initialCameraLocalPosition;
			cameraPositionOffset.y += 2.0f;
			cameraPositionOffset.z -= 4.0f;
			CameraTransform.localPosition = cameraPositionOffset;
		}
	}
	
	/// <summary>
	/// Without the paraglider, every bridge in live track is made crossable through ShowBridge. In
	/// both cases, power-ups other than the golden grub are recycled from live platforms.
	/// </summary>
	private void ShowBridges(bool isParagliderActive)
	{
		foreach( Transform platformTransform in platformTransforms )
		{
			PlatformPiece platform = platformTransform.GetComponent<PlatformPiece>();
			if( !isParagliderActive && platform.BridgeGameObject != null )
			{
				platform.BridgeGameObject.SetActiveRecursively( true );
				ShowBridge( platform );
			}
			// Destroy mega coin in platform if the player has boost or paraglider
			if( platform.AttachedPowerUp != null &&
				platform.AttachedPowerUp.PowerUpType != PowerUp.Type.GoldenGrub )
			{
				platform.AttachedPowerUp.Recycle();
			}
		}
	}
	
	/// <summary>
	/// Picks the cap to settle at: 23.5 with the paraglider (and bridges appear so the player can
	/// land on them), normal speed on the rib, otherwise the speed from before the boost.
	/// Acceleration is half the gap, so FixedUpdate takes about two seconds to slow down.
	/// </summary>
	private void OnBoostFading()
	{
		isBoostFading = true;
		
		if( isParagliderActive )
		{
			currentMaxSpeed = 23.5f;
			foreach( Transform platformTransform in platformTransforms )
			{
				PlatformPiece platform = platformTransform.GetComponent<PlatformPiece>();
				if( platform.BridgeGameObject != null )
				{
					platform.BridgeGameObject.SetActiveRecursively( true );
					ShowBridge( platform );
				}
			}
		}
		else if( adventurer.movementState == Adventurer.MovementState.Rib )
		{
			currentMaxSpeed = NormalMaxSpeed;
		}
		else
		{
			currentMaxSpeed = preBoostSpeed;
		}
		
		acceleration = (currentSpeed-currentMaxSpeed) * 0.5f;

		CameraTransform.localPosition = initialCameraLocalPosition;
	}
		
	/// <summary>
	/// Breaks every bridge in live track again by re-enabling the collider ShowBridge disabled and
	/// playing the break clip at double speed. Toboggan bridges stay intact when the Toboggan is
	/// equipped.
	/// </summary>
	private void OnBoostDisabled()
	{
		isBoostEnabled = false;
		isBoostFading = false;
		
		foreach( Transform platformTransform in platformTransforms )
		{
			PlatformPiece platform = platformTransform.GetComponent<PlatformPiece>();
			if( platform.BridgeGameObject != null )
			{
				if( platform.HasTobboganBridge &&
					gameState.IsGearEquipped(StoreItem.Gear.Toboggan) )
				{
					continue; // Don't break the toboggan bridge
				}
				
				platform.BoxColliders[0].enabled = true;

				Animation animation = platform.BridgeAnimation;
				animation["break"].time = 0.0f;
				animation["break"].speed = 2.0f;
				animation.Play("break");			
				
				AudioMgr.Instance.PlayAtVolume( SfxBridgeBreak, 1.0f );
			}
		}
		
        isParagliderActive = false;
	}
	
	/// <summary>
	/// Starts the arc that FixedUpdate steps through UpdateAnimalsJump.
	/// </summary>
	private void BeginJump()
	{
		areAnimalsJumping = true;
		animalsJumpTimer = 0.0f;
	}
	
	/// <summary>
	/// Takes the chosen branch off currentJointPiece. A missing branch crashes the player inside a
	/// gully and drops them elsewhere. Otherwise it removes the track behind the joint and the
	/// branch not taken, rotates the world about the joint so the new branch runs along +z, moves
	/// the joint to the end of that branch and builds the next stretch.
	/// </summary>
	private void TurnWorld( InputManager.SwipeDirection direction, bool isGully )
	{
		PlatformPiece nextPiece = null;
		int joinIndex = 0;
		
		if( adventurer.IsAutorunEnabled )
		{
			// Autorun keeps rolling 0 for straight, 1 for left or 2 for right until the joint has
			// that branch. With the treasure map at an intersection and no boost, the roll is
			// forced toward the treasure side.
			do
			{
				int turnChance = RandomRange( 0, 3 );
				
				if( currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection &&
					!isBoostEnabled && gameState.IsGearEquipped(StoreItem.Gear.TreasureMap) )
				{
					turnChance = isTreasureSpawningOnLeft ? 1 : 2;
				}
				
				switch( turnChance )
				{
					case 0:
						nextPiece = currentJointPiece.NextPiece;
						break;
					case 1:
						nextPiece = currentJointPiece.LeftPiece;
						joinIndex = 1;
						break;
					case 2:
						nextPiece = currentJointPiece.RightPiece;
						joinIndex = 3;
						break;
				}
			}
			while( nextPiece == null );
		}
		else
		{
			if( direction == InputManager.SwipeDirection.Left )
			{
				nextPiece = currentJointPiece.LeftPiece;
				joinIndex = 1;
			}
			else if( direction == InputManager.SwipeDirection.Right )
			{
				nextPiece = currentJointPiece.RightPiece;
				joinIndex = 3;
			}
		}
		
		// Nothing is built or destroyed when the turn fails.
		if( nextPiece == null )
		{
			if( isGully )
			{
				adventurer.BeginCrash();
			}
			else
			{
				adventurer.BeginFall();
			}
			return;
		}
		
		DestroyPlatformsBeforePiece( currentJointPiece );
		
		// At an intersection, the branch not taken is destroyed piece by piece from its first
		// piece.
		if( currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection )
		{
			PlatformPiece otherPiece = currentJointPiece.RightPiece;
			if( nextPiece == currentJointPiece.RightPiece )
			{
				otherPiece = currentJointPiece.LeftPiece;
			}
			
			DestroyPlatformsStartingFromPiece( otherPiece );
		}
		
		// joinIndex 0, a straight continuation in autorun, needs no rotation.
		if( joinIndex > 0 )
		{
			// Move World to push the dude back to the center
			worldTransform.position -= currentJointPiece.transform.position;

			// Recentring first makes the joint the pivot. The world's yaw accumulates on Origin,
			// while the camera and animals are pre-rotated by the same amount and tweened back to
			// zero.
			Origin.rotation = Quaternion.Euler( 0.0f, Origin.eulerAngles.y + RotationAmounts[joinIndex], 0.0f );

			float targetAngle = RotationAmounts[joinIndex];
            Vector3 targetRotation = new Vector3( 0.0f, targetAngle, 0.0f );
			
			CameraOrigin.rotation = Quaternion.Euler( targetRotation );

            // Faster runs turn faster: time = 0.2 + (1 - (speed - 15) / 60) * 0.2. That gives 0.4
            // s at speed 15 and 0.3 s at speed 45; the animals finish at 95% of that time.
            float ratio = ( currentSpeed - MinSpeed ) / BoostMaxSpeed;
            float otherRatio = 1.0f-ratio;
            float animationTime = AnimalsJumpDelay + otherRatio*AnimalsJumpDelay;
			Go.to( CameraOrigin, animationTime, turnWorldCameraTweenConfig );
            
            AnimalsTransform.rotation = Quaternion.Euler( 0.0f, RotationAmounts[joinIndex], 0.0f );
			Go.to( AnimalsTransform, animationTime*0.95f, turnWorldAnimalsTweenConfig );
		}

		currentJointPiece = GetEndPiece( nextPiece );
		
		UpdateStraightConnectionsForSection();
		
		// Tutorial phases replace the random stretch length with fixed lengths.
		if( gameState.IsTutorialActive )
		{
			switch( tutorialIndex )
			{
				case 0:
					straightConnectionsForSection = 6;
					break;
				case 1:
					straightConnectionsForSection = 24;
					break;
				case 2:
					straightConnectionsForSection = 24;
					break;
				case 3:
					straightConnectionsForSection = 30;
					break;
			}
		}
		
		isSpawningTreasure = false;
		FillConnections( currentJointPiece, straightConnectionsForSection );
		FillDistanceMarkers();
		FillGoldenGrubs();
	}
	
	/// <summary>
	/// Called by stage triggers rather than turns. It removes pieces behind the joint, moves to the
	/// end of the chain after the joint's NextPiece and builds the next stretch, so the joint must
	/// have a NextPiece.
	/// </summary>
	public void GeneratePlatformsAtEnvironmentChange()
	{		
		DestroyPlatformsBeforePiece( currentJointPiece );
		
		currentJointPiece = GetEndPiece( currentJointPiece.NextPiece );
		
		UpdateStraightConnectionsForSection();
		
		isSpawningTreasure = false;
		FillConnections( currentJointPiece, straightConnectionsForSection );
		FillDistanceMarkers();
		FillGoldenGrubs();
	}

	/// <summary>
	/// Picks the straight count for the next stretch from the current stage-length range.
	/// </summary>
	private void UpdateStraightConnectionsForSection()
	{	
		straightConnectionsForSection = RandomRange( minStraightConnections, maxStraightConnections, true );
	}
	
	/// <summary>
	/// Returns a platform and everything it owns to pools: coins, its power-up, ambient items and
	/// distance markers. Links are cleared so a reused piece does not point at old track. Pieces
	/// without a ParentCache are logged and destroyed instead.
	/// </summary>
	private void DestroyPlatform( GameObject platformGameObject )
	{
		PlatformPiece platformPiece = platformGameObject.GetComponent<PlatformPiece>();
		
		Collectible[] collectibles = platformGameObject.GetComponentsInChildren< Collectible >();
		foreach( Collectible collectible in collectibles )
		{
			collectibleSpawner.Recycle( collectible.gameObject );
		}
		
		if( platformPiece.AttachedPowerUp != null )
		{
			// Losing an uncollected grub allows a new one 15% of the base distance ahead; at level
			// 0 that is 150 past the current distance.
			if( platformPiece.AttachedPowerUp.PowerUpType == PowerUp.Type.GoldenGrub )
			{
				wasGoldenGrubSpawned = false;
				float difficultyRatio = gameState.CurrentLevel/ParagliderMaxSpeed;
				goldenGrubDistance = distanceTravelled + 0.15f * ( MinGrubSpawnDistance + ( difficultyRatio * (MaxGrubSpawnDistance-MinGrubSpawnDistance) ) );
			}
			
			platformPiece.AttachedPowerUp.Recycle();
		}
		
		if( platformPiece.CachedItems != null )
		{
			foreach( CachedItem item in platformPiece.CachedItems )
			{
				item.ItemTransform.parent = item.ParentCache.CacheTransform;
				item.ParentCache.Recycle( item.gameObject );
			}
			platformPiece.CachedItems.Clear();
		}
		
		if( platformPiece.DistanceMarkers != null )
		{
			foreach( GameObject marker in platformPiece.DistanceMarkers )
			{
				Destroy( marker );
			}
			platformPiece.DistanceMarkers.Clear();
		}

		if( platformPiece.ParentCache != null )
		{
			foreach( BoxCollider collider in platformPiece.BoxColliders)
			{
				collider.enabled = true;
			}
			
			platformPiece.PreviousPiece = null;
			platformPiece.NextPiece = null;
			platformPiece.LeftPiece = null;
			platformPiece.RightPiece = null;
			
			platformPiece.PlatformTransform.parent = platformPiece.ParentCache.CacheTransform;
			platformPiece.ParentCache.Recycle( platformGameObject );
		}
		else
		{
			Debug.Log ("ERROR: Destroying Platform: " + platformGameObject );
			Destroy( platformGameObject );
		}
	}

	/// <summary>
	/// Walks PreviousPiece links back from the given piece, removing and recycling each one. The
	/// given piece stays, but loses its back link.
	/// </summary>
	private void DestroyPlatformsBeforePiece( PlatformPiece platformPiece )
	{
		PlatformPiece previousPiece = platformPiece.PreviousPiece;
		
		platformPiece.PreviousPiece = null;
		
		while( previousPiece != null )
		{
			PlatformPiece currentPiece = previousPiece;
			previousPiece = currentPiece.PreviousPiece;
			
			platformTransforms.Remove( currentPiece.PlatformTransform );
			
			DestroyPlatform( currentPiece.gameObject );
		}
	}
	
	/// <summary>
	/// Walks NextPiece links from the given piece onward, itself included. Only NextPiece is
	/// followed, not left or right branches.
	/// </summary>
	private void DestroyPlatformsStartingFromPiece( PlatformPiece platformPiece )
	{
		PlatformPiece nextPiece = platformPiece;

		while( nextPiece != null )
		{
			PlatformPiece currentPiece = nextPiece;
			nextPiece = currentPiece.NextPiece;
			
			platformTransforms.Remove( currentPiece.PlatformTransform );
			
			DestroyPlatform( currentPiece.gameObject );
		}
	}
	
	/// <summary>
	/// Builds track recursively from basePlatformPiece. For each outgoing connection (index 1
	/// onward; 0 is the entry), it chooses a piece, aligns it to the connection, links and
	/// decorates it, then recurses with straightCount lowered by one. While straightCount is above
	/// 0 the piece is a straight or an obstacle; at 0 it is a turn piece, or a stage-change piece,
	/// and recursion stops there. Intersections have three connections, so both branches get built.
	/// </summary>
	private void FillConnections( PlatformPiece basePlatformPiece, int straightCount )
	{
		Transform baseTransform = basePlatformPiece.transform;
		int connectionCount = basePlatformPiece.ConnectionTransforms.Length;
		
		int treasureConnectionIndex = -1;
		int originalStraightPieceCount = straightConnectionsForSection;

		// With the treasure map, one branch (1 or 2) of a three-connection piece becomes a
		// 15-straight treasure stretch, and the other branch goes back to the original count.
		if( connectionCount == 3 &&
			gameState.IsGearEquipped(StoreItem.Gear.TreasureMap) )
		{
			treasureConnectionIndex = UnityEngine.Random.Range(1,3);
		}
		
		for( int t=1; t < connectionCount; t++ )
		{
			if( t == treasureConnectionIndex )
			{
				isSpawningTreasure = true;
				isTreasureSpawningOnLeft = ( t == 1 ) ? true : false;
				straightConnectionsForSection = 15;
				straightCount = straightConnectionsForSection;
			}
			else if( treasureConnectionIndex != -1 )
			{
				isSpawningTreasure = false;
				straightConnectionsForSection = originalStraightPieceCount;
				straightCount = straightConnectionsForSection;
			}
			
			PrefabCache prefabPlatformCache = null;
			int rotationIndex = 0;
			
			int platformTypeIndex = 0;
			bool didDecrementSections = false;
			
			// The stretch is used up, so the piece chosen here is a turn, or a stage change when
			// sectionsCountdown reaches 0.
			if( straightCount == 0 )
			{	
				if( gameState.IsTutorialActive )
				{
					// Each tutorial phase lasts a set number of stretches, then schedules its
					// prompt and sets the obstacle and coin countdowns that phase needs.
					tutorialSectionsCountdown--;
					
					if( tutorialSectionsCountdown == 0 )
					{
						tutorialIndex++;

						if( tutorialIndex == 1 )
						{
							// JUMPING
							tutorialSectionsCountdown = 1;
							obstacleCountdown = 10;
							
							Invoke( "ShowTutorial", 7.5f );
						}
						else if( tutorialIndex == 2 )
						{
							// SLIDING
							tutorialSectionsCountdown = 1;
							obstacleCountdown = 10;
							
							Invoke( "ShowTutorial", 15.0f );
						}
						else if( tutorialIndex == 3 )
						{
							// SWIPE COLLECTION
							tutorialSectionsCountdown = 1;
							obstacleCountdown = 12;
							collectibleCountdown = 10;
							
							Invoke( "ShowTutorial", 21.0f );
						}
						else if( tutorialIndex == 4 )
						{
							// END TUTORIAL
							tutorialIndex = -1;
							obstacleCountdown = 10;
							
							Invoke( "ShowTutorial", 19.0f );
						}
					}
				}
				else if( currentJointPiece.PieceType != PlatformPiece.PlatformType.Intersection )
				{
					sectionsCountdown--;
				}
				
				if( sectionsCountdown == 0 )
				{
					previousStageBeingGenerated = stageBeingGenerated;
					stageBeingGenerated++;
					didDecrementSections = true;
					
					// Debug shortcut that goes from Platforms straight to base jumping.
					if( IsDebuggingBaseJump && stageBeingGenerated == Stage.Gully )
					{
						stageBeingGenerated = Stage.Basejumping;
					}
					
					bool isBasejumpStart = false;
					
					// Until background loading is done, the Gully stage is refused and Platforms
					// repeats, with a loading-gap piece chosen below.
					bool isLoadingComplete = BackgroundLoader.IsLoadingComplete;
					
					if( stageBeingGenerated == Stage.Gully && !isLoadingComplete )
					{
						stageBeingGenerated = Stage.Platforms;
					}
					
					// The river is skipped while paragliding, or on a 50% roll without the rib.
					if( stageBeingGenerated == Stage.River )
					{
						bool isRiverStart = false;
						if( isParagliderActive || 
							( !GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib) && RandomRange( 0, 100, true ) < 50 ) )
						{
							isRiverStart = true;
						}
						
						if( isRiverStart )
						{
							stageBeingGenerated++;
						}
					}
					
					// Base jumping is skipped in Swamp, while paragliding, or on a 50% roll. The
					// stage then reaches StageCount, and isBasejumpStart selects the gully exit
					// piece below.
					if( stageBeingGenerated == Stage.Basejumping && !IsDebuggingBaseJump )
					{
						if( environmentBeingGenerated == Environment.Swamp ||
							isParagliderActive ||
							RandomRange( 0, 100, true ) < 50 )
						{
							isBasejumpStart = true;
							stageBeingGenerated++;
						}
					}

					Environment fromEnvironment = Environment.Forest;
					// Completing the stage cycle wraps back to Platforms, starts a fog fade and
					// draws a new environment. It also allows another stampede and another gully
					// entry.
					if( stageBeingGenerated == Stage.StageCount )
					{
						stageBeingGenerated = Stage.Platforms;
						
						fogFadeTimer = 0.0f;
						fromColor = EnvironmentColors[(int)environmentBeingGenerated];
						fromEnvironment = environmentBeingGenerated;
						
						doesSectionHaveStampede = false;
						hasEnteredGully = false;
						
						// Draws until an unvisited environment comes up. Drawing Forest when all
						// five are visited clears the marks and ends the loop on Forest, so once
						// all are visited the next environment is Forest.
						do
						{  
							environmentBeingGenerated = (Environment)RandomRange( 0, EnvironmentCount );
							if( environmentBeingGenerated == Environment.Forest )
							{
								bool wasAllVisited = true;
								
								for( int f=0; f < EnvironmentCount; f++ )
								{
									if( !wasEnvironmentVisited[f] )
									{
										wasAllVisited = false;
									}
								}
								
								if( wasAllVisited )
								{
									for( int f=0; f < EnvironmentCount; f++ )
									{
										wasEnvironmentVisited[f] = false;
									}
								}
							}
						}
						while( wasEnvironmentVisited[(int)environmentBeingGenerated] );
						
						wasEnvironmentVisited[ (int)environmentBeingGenerated] = true;
						
						toColor = EnvironmentColors[(int)environmentBeingGenerated];
						
						FloorMaterial.SetTexture( "_MainTex", FloorTextures[(int)environmentBeingGenerated] );
					}

					// Forces an obstacle soon after every stage change.
					obstacleCountdown = 2;
					
					// -1 means the piece's cache is chosen directly in this switch instead of by
					// GetPlatformPrefabCache.
					platformTypeIndex = -1;
					switch( stageBeingGenerated )
					{
						case Stage.Platforms:
			
							isFirstSectionAfterEnvironmentChange = true;
							
							// Back on Platforms, the piece is a loading gap while loading
							// continues. After a skipped base jump, a Swamp exit or while
							// paragliding it is a gully exit; otherwise it is an ordinary straight
							// (type 0).
							if( !isLoadingComplete )
							{
								prefabPlatformCache = ForestLoadingGapCache;
							}
							else if( isBasejumpStart ||
								fromEnvironment == Environment.Swamp ||
								isParagliderActive )
							{
								prefabPlatformCache = GullyExitCaches[ (int)fromEnvironment ];
							}
							else
							{
								platformTypeIndex = 0;
							}
								
						break;
						case Stage.Gully:
							prefabPlatformCache = StageChangeCaches[(int)environmentBeingGenerated];
						break;
						case Stage.River:
							prefabPlatformCache = GullyStraightCaches[(int)environmentBeingGenerated];
						break;
						case Stage.Inclines:
							prefabPlatformCache = GullyStraightCaches[(int)environmentBeingGenerated];
						break;
						case Stage.Basejumping:
							prefabPlatformCache = GullyStraightCaches[(int)environmentBeingGenerated];
						break;
					}
					
					// Stage-length class: 0 short, 1 medium, 2 long, 3 river. Past distance 3000
					// the default is long, before it medium. River, inclines and base jumps
					// override the default, boosting forces medium, and otherwise a coin flip may
					// re-roll for Platforms or Gully.
					int stageIndex = 2;
					
					if( distanceTravelled < 3000 )
					{
						stageIndex = 1;
					}
					
					if( stageBeingGenerated == Stage.River )
					{
						stageIndex = 3;
					}
					else if( stageBeingGenerated == Stage.Inclines )
					{
						stageIndex = 0;
					}
					else if( stageBeingGenerated == Stage.Basejumping )
					{
						stageIndex = 0;
					}
					else if( isBoostEnabled )
					{
						stageIndex = 1;
					}
					else if( RandomRange(0, 2) == 0 )
					{
						if( stageBeingGenerated == Stage.Platforms )
						{
							stageIndex = RandomRange( 0, 2 );
						}
						else if( stageBeingGenerated == Stage.Gully )
						{
							stageIndex = RandomRange( 1, 2 );
						}
					}

					// Long sections have more turns with fewer straights between them (3 to 4),
					// and short sections fewer turns with 10 to 14 straights. A base jump is
					// always one stretch.
					switch( stageIndex )
					{
						case 0: // short
							sectionsCountdown = RandomRange( 1, minSectionsCountdown, true );
							if( stageBeingGenerated == Stage.Basejumping )
							{
								sectionsCountdown = 1;
							}
							minStraightConnections = 10;
							maxStraightConnections = 14;
							break;
						case 1: // medium
							sectionsCountdown = RandomRange( minSectionsCountdown, maxSectionsCountdown, true );
							minStraightConnections = 6;
							maxStraightConnections = 11;
							break;
						case 2: // long
							sectionsCountdown = maxSectionsCountdown;
							minStraightConnections = 3;
							maxStraightConnections = 4;
							break;
						case 3: // river
							sectionsCountdown = 1;
							minStraightConnections = 14;
							maxStraightConnections = 19;
							
							if( GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib) )
							{
								// With the rib the river is four times longer, 56 to 76 straights.
								minStraightConnections *= 4;
								maxStraightConnections *= 4;
							}
							break;
					}
				}
				else if( gameState.IsTutorialActive )
				{
					// Tutorial turns: the first two use type 2 (right corner), later ones type 3
					// (left corner).
					if( tutorialTurnIndex < 2 )
					{
						// Jump
						platformTypeIndex = 2;
					}
					else
					{
						// Slide
						platformTypeIndex = 3;
					}
					tutorialTurnIndex++;
				}
				else
				{
					// Otherwise a random turn type: intersection, right corner or left corner.
					platformTypeIndex = RandomRange( 1, 4 );	
				}
			}
			
			if( platformTypeIndex != -1 )
			{
				prefabPlatformCache = GetPlatformPrefabCache( platformTypeIndex, basePlatformPiece, straightCount );
				
				if( platformTypeIndex == 0 )
				{
					rotationIndex = GetRotationIndexForStraightPiece( t, basePlatformPiece );
				}
			}
			
			GameObject newGameObject = prefabPlatformCache.Spawn();
			PlatformPiece platformPiece = newGameObject.GetComponent<PlatformPiece>();
			// Remembering the cache lets DestroyPlatform recycle the piece into the right pool.
			platformPiece.ParentCache = prefabPlatformCache;
			
			// Setup New Piece
			Transform newPieceTransform = newGameObject.transform;
			newPieceTransform.rotation = Quaternion.identity;
			newPieceTransform.parent = worldTransform;
			// Yaw is the base piece's local yaw plus the join rotation, rounded to whole degrees
			// so repeated 90° turns do not drift.
			newPieceTransform.localRotation = Quaternion.Euler( 0.0f, Mathf.Round(baseTransform.localEulerAngles.y + RotationAmounts[rotationIndex]), 0.0f );
			platformTransforms.Add( newPieceTransform );
			
			// Set New Piece's position
			Transform newPieceConnectionTransform = platformPiece.ConnectionTransforms[0];
			// Offsets the new piece so that its entry connection (index 0) lands exactly on the
			// base piece's connection t.
			Vector3 offset = newPieceConnectionTransform.position - newPieceTransform.position;
			
			Vector3 connectionPosition = basePlatformPiece.ConnectionTransforms[t].position;
			newPieceTransform.position = connectionPosition - offset;
			
			// Get bridge animation ready
			if( platformPiece.BridgeGameObject != null )
			{
				// Bridges are made crossable by spirit of adventure, by the equipped Toboggan on
				// toboggan bridges, or by a 10% roll with the construction hat. Without those,
				// they are hidden when not boosting or during a paraglide that is not fading, and
				// crossable during any other boost.
				if( adventurer.IsSpiritOfAdventureActive ||
					( platformPiece.HasTobboganBridge && gameState.IsGearEquipped(StoreItem.Gear.Toboggan) ) ||
					( gameState.IsGearEquipped(StoreItem.Gear.ConstructionHat) && RandomRange( 0, 100 ) < 10 ) )
				{
					ShowBridge( platformPiece );
				}
				else if( !isBoostEnabled || ( isParagliderActive && !isBoostFading ) )
				{
					platformPiece.BridgeGameObject.SetActiveRecursively( false );
				}
				else
				{
					ShowBridge( platformPiece );
				}
			}
			
			if( platformPiece.TrackGameObject != null )
			{
				// Mining-cart tracks are kept only before the first incline, without the
				// paraglider, not right after a river, and with the mining cart equipped.
				if( hasGeneratedFirstIncline ||
					isParagliderActive ||
					previousStageBeingGenerated == Stage.River ||
					!gameState.IsGearEquipped(StoreItem.Gear.MiningCart) )
				{
					platformPiece.TrackGameObject.SetActiveRecursively( false );
				}
			}
			
			if( platformPiece.IsInclineStart )
			{
				hasGeneratedFirstIncline = true;
			}
			
			// Broken and exploding variants start hidden; OnPlatformBroken shows them.
			if( platformPiece.BrokenObject != null )
			{
				platformPiece.BrokenObject.SetActiveRecursively( false );
				platformPiece.ExplodingObject.SetActiveRecursively( false );
			}

			// Links by base type: intersection connection 1 becomes LeftPiece and 2 becomes
			// RightPiece, corners fill their one side, and everything else fills NextPiece.
			// TurnWorld and the marker and grub searches read these links.
			switch( basePlatformPiece.PieceType )
			{
				case PlatformPiece.PlatformType.Intersection:
					if( t == 1 )
					{
						basePlatformPiece.LeftPiece = platformPiece;
					}
					else
					{
						basePlatformPiece.RightPiece = platformPiece;
					}
				break;
				case PlatformPiece.PlatformType.CornerRight:
					basePlatformPiece.RightPiece = platformPiece;
				break;
				case PlatformPiece.PlatformType.CornerLeft:
					basePlatformPiece.LeftPiece = platformPiece;
				break;
				default:
					basePlatformPiece.NextPiece = platformPiece;
				break;
			}
			
			platformPiece.PreviousPiece = basePlatformPiece;

			FillAmbient( newPieceTransform, platformPiece, platformTypeIndex, straightCount );
			
			// Stage-change pieces get no coins, and during the tutorial coins appear only in the
			// swipe-collection phase.
			if( !didDecrementSections )
			{
				if( !gameState.IsTutorialActive
					|| tutorialIndex == 3 )
				{
					FillCollectibles( platformPiece );
				}
			}

			if( straightCount != 0 )
			{
				// don't spawn power ups if you just turned or are spawning an obstacle
				if( platformTypeIndex == 0
					&& obstacleIndex == -1
					&& straightCount > 2
					&& straightCount < (straightConnectionsForSection - 1)
					&& !gameState.IsTutorialActive
					&& !isBoostEnabled
					&& adventurer.movementState != Adventurer.MovementState.Paragliding
					&& stageBeingGenerated != Stage.River )
				{
					if( stageBeingGenerated != Stage.Basejumping ||
						platformPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight )
					{
						powerUpCountdown--;
						if( powerUpCountdown == 0 )
						{
							// The countdown reloads on every expiry, even when nothing can spawn.
							int randomValue = randomPowerUpCountdownValues[currentPowerUpCountdownRandomIndex];
							
							currentPowerUpCountdownRandomIndex++;
							if( currentPowerUpCountdownRandomIndex == StoredRandomCount )
							{
								currentPowerUpCountdownRandomIndex = 0;
							}
							powerUpCountdown = randomValue;
							
							if( currentPowerUpCaches.Count > 0 ||
								isSpawningTreasure )
							{
								PrefabCache powerUpCache = null;
								// Treasure branches always get mega coins; otherwise the next
								// precomputed index picks an unlocked power-up.
								if( isSpawningTreasure )
								{
									powerUpCache = MegaCoinCache;
								}
								else
								{
									randomValue = randomPowerUpCacheValues[currentPowerUpCacheRandomIndex];
									
									currentPowerUpCacheRandomIndex++;
									if( currentPowerUpCacheRandomIndex == StoredRandomCount )
									{
										currentPowerUpCacheRandomIndex = 0;
									}
									powerUpCache = currentPowerUpCaches[randomValue];
								}
								GameObject powerUp = powerUpCache.Spawn();
								PowerUp powerUpScript = powerUp.GetComponent<PowerUp>();
								powerUpScript.ParentCache = powerUpCache;
								platformPiece.AttachedPowerUp = powerUpScript;
								powerUpScript.ParentPlatform = platformPiece;
								
								// Midpoint between the entry and exit connections in piece space;
								// for example, entry (0,0,0) and exit (0,0,10) give (0,0,5). Flat
								// pieces then lift it to y 2.55.
								Vector3 platformEndPosition = platformPiece.ConnectionTransforms[1].localPosition;
								
								Vector3 platformDirection = 0.5f*(platformEndPosition - newPieceConnectionTransform.localPosition);
								Vector3 platformMidpoint = newPieceConnectionTransform.localPosition+platformDirection;
								
								float angle = 0.0f;
								
								if( platformPiece.PieceType == PlatformPiece.PlatformType.Incline ||
									platformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
									platformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight )
								{
									platformMidpoint.y += 0.7f;
									angle = -InclineAngle;
								}
								else if( platformPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight )
								{
									platformMidpoint.z += 1.0f;
									angle = 90.0f;
								}
								else
								{
									platformMidpoint.y = 2.55f;
								}
								
								powerUp.transform.parent = newPieceTransform;
								powerUp.transform.localPosition = platformMidpoint;
								powerUp.transform.localRotation = Quaternion.Euler( angle, 0.0f, 0.0f );
							}	
						}
						
						// With the SquirrelSuit, pieces flagged CanHaveEagleCoin get a mega coin 5
						// units to a random side, facing the base-jump direction. It becomes the
						// piece's AttachedPowerUp.
						if( platformPiece.CanHaveEagleCoin &&
							gameState.IsGearEquipped(StoreItem.Gear.SquirrelSuit) )
						{
							Debug.Log( "Spawning Eagle Mega Coin" );
							PrefabCache powerUpCache = MegaCoinCache;
							GameObject powerUp = powerUpCache.Spawn();
							PowerUp powerUpScript = powerUp.GetComponent<PowerUp>();
							powerUpScript.ParentCache = powerUpCache;
							platformPiece.AttachedPowerUp = powerUpScript;
							powerUpScript.ParentPlatform = platformPiece;
							
							Vector3 platformEndPosition = platformPiece.ConnectionTransforms[1].localPosition;
							
							Vector3 platformDirection = 0.5f*(platformEndPosition - newPieceConnectionTransform.localPosition);
							Vector3 platformMidpoint = newPieceConnectionTransform.localPosition+platformDirection;
							
							platformMidpoint.x = RandomRange( 0, 2 ) == 1 ? -5.0f : 5.0f;
							platformMidpoint.z += 1.0f;
							
							powerUp.transform.parent = newPieceTransform;
							powerUp.transform.localPosition = platformMidpoint;
							powerUp.transform.localRotation = Quaternion.Euler( 90.0f, 0.0f, 0.0f );
						}
					}
				}
				
				
				
				// Ledge pieces do not use up the stretch while ledgeCountdown is positive.
				if (ledgeCountdown == 0)
				{
					straightCount--;
				}
				
				// Fill next level
				FillConnections( platformPiece, straightCount );
			}
		}
	}
	
	/// <summary>
	/// True for a Forest gully with the mining cart equipped and no paraglider; in that case gully
	/// obstacles are limited to ledges.
	/// </summary>
	private bool GetIsGeneratingMiningCartGully()
	{
		if( environmentBeingGenerated == Environment.Forest &&
			stageBeingGenerated == Stage.Gully &&
			!isParagliderActive &&
			gameState.IsGearEquipped(StoreItem.Gear.MiningCart) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Maps platformTypeIndex (0 straight, 1 intersection, 2 right corner, 3 left corner) to a
	/// cache for the current stage and environment. It resets obstacleIndex to -1 first; only
	/// obstacle picks set it, and the caller reads it afterwards.
	/// </summary>
	private PrefabCache GetPlatformPrefabCache( int platformTypeIndex, PlatformPiece basePlatformPiece, int straightCount )
	{
		PrefabCache result = null;
		obstacleIndex = -1;
		switch( platformTypeIndex )
		{
			case -1:
				// don't add platform
				break;
			case 0: // Straight
			{
				// straightCount counts down, so a value equal to the stretch length is the first
				// piece (the start) and 1 is the last (the end).
				if( stageBeingGenerated == Stage.River )
				{
					if( straightCount == straightConnectionsForSection )
					{
						result = RiverStartCaches[(int)environmentBeingGenerated];
					}
					else if( straightCount == 1 )
					{
						result = RiverEndCaches[(int)environmentBeingGenerated];
					}
					else if( straightCount < (straightConnectionsForSection-1)
						&& straightCount > 1 && !isSpawningTreasure )
					{
						obstacleCountdown--;
						if( obstacleCountdown == 0 )
						{
							obstacleCountdown = RandomRange( minObstacleCountdown, maxObstacleCountdown );
							
							// Adjust obstacle probability for Rib
							obstacleIndex = 2;
							if( !GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib) )
							{
								obstacleIndex = RandomRange( 0, 3 );
							}
							
							switch( obstacleIndex )
							{
								case 0:
									result = RiverCrocLeftCaches[(int)environmentBeingGenerated];
									break;
								case 1:
									result = RiverCrocRightCaches[(int)environmentBeingGenerated];
									break;
								case 2:
									result = RiverOverheadCaches[(int)environmentBeingGenerated];
									break;
							}
						}
						else
						{
							if( RandomRange( 0, 100 ) > 50 )
							{
								result = RiverCaches[(int)environmentBeingGenerated];
							}
							else
							{
								result = River2Caches[(int)environmentBeingGenerated];
							}
						}
					}
					else
					{
						if( RandomRange( 0, 100 ) > 50 )
						{
							result = RiverCaches[(int)environmentBeingGenerated];
						}
						else
						{
							result = River2Caches[(int)environmentBeingGenerated];
						}
					}
				}
				else if( stageBeingGenerated == Stage.Inclines )
				{
					// Inclines also start right after an intersection. Obstacles are kept away
					// from the first three and last two pieces of the stretch.
					if( straightCount == straightConnectionsForSection ||
						basePlatformPiece.PieceType == PlatformPiece.PlatformType.Intersection )
					{
						result = InclineStartCaches[(int)environmentBeingGenerated];
					}
					else if( straightCount == 1 )
					{
						result = InclineEndCaches[(int)environmentBeingGenerated];
					}
					else if( straightCount < (straightConnectionsForSection-3)
						&& straightCount > 2 && !isSpawningTreasure )
					{
						obstacleCountdown--;
						if( obstacleCountdown == 0 )
						{
							obstacleCountdown = RandomRange( minObstacleCountdown, maxObstacleCountdown );
							obstacleIndex = RandomRange( 0, 2 );

							switch( obstacleIndex )
							{
								case 0:
									result = InclineLeftCaches[(int)environmentBeingGenerated];
									break;
								case 1:
									result = InclineRightCaches[(int)environmentBeingGenerated];
									break;
							}
						}
						else
						{
							result = InclineCaches[(int)environmentBeingGenerated];
						}
					}
					else
					{
						result = InclineCaches[(int)environmentBeingGenerated];
					}
				}
				else if( stageBeingGenerated == Stage.Basejumping )
				{
					// Base-jump obstacles are double pieces and recur every second eligible piece;
					// the other pieces mix waterfalls in.
					if( straightCount == straightConnectionsForSection )
					{
						result = BaseJumpStartCaches[(int)environmentBeingGenerated];
					}
					else if( straightCount == 1 )
					{
						result = BaseJumpEndCaches[(int)environmentBeingGenerated];
					}
					else if( straightCount < (straightConnectionsForSection-1)
						&& straightCount > 1 && !isSpawningTreasure )
					{
						obstacleCountdown--;
						if( obstacleCountdown == 0 )
						{
							obstacleCountdown = 2;
							if( RandomRange( 0, 100 ) > 50 )
							{
								result = BaseJumpDouble2Caches[(int)environmentBeingGenerated];
							}
							else
							{
								result = BaseJumpDoubleCaches[(int)environmentBeingGenerated];
							}
						}
						else
						{
							if( RandomRange( 0, 100 ) > 65 )
							{
								result = BaseJumpWaterfallCaches[(int)environmentBeingGenerated];
							}
							else
							{
								result = BaseJumpStraightCaches[(int)environmentBeingGenerated];
							}
						}
					}
					else
					{
						if( RandomRange( 0, 100 ) > 50 )
						{
							result = BaseJumpWaterfallCaches[(int)environmentBeingGenerated];
						}
						else
						{
							result = BaseJumpStraightCaches[(int)environmentBeingGenerated];
						}
					}
				}
				else if(	straightCount < (straightConnectionsForSection-2)
						 && straightCount > 3 )
				{
					// The first tutorial phase and treasure branches never count down to an
					// obstacle.
					if( tutorialIndex != 0 && !isSpawningTreasure )
					{
						obstacleCountdown--;
					}
					if( obstacleCountdown == 0 )
					{
						obstacleCountdown = RandomRange( minObstacleCountdown, maxObstacleCountdown );
						
						if( stageBeingGenerated == Stage.Platforms )
						{
							// Forest, Jungle and Swamp add a sixth obstacle type.
							int indexCount = 5;
							if( environmentBeingGenerated == Environment.Forest ||
								environmentBeingGenerated == Environment.Jungle ||
								environmentBeingGenerated == Environment.Swamp )
							{
								indexCount += 1;
							}
							
							obstacleIndex = RandomRange( 0, indexCount );
							// While paragliding, a forced slide becomes a gap. Tutorial phases
							// force the obstacle they teach.
							if( isParagliderActive && obstacleIndex == 2 )
							{
								obstacleIndex = 1;
							}
							else if( tutorialIndex == 1 )
							{
								obstacleIndex = RandomRange( 0, 2 );
							}
							else if( tutorialIndex == 2 )
							{
								obstacleIndex = 2;
							}
							else if( tutorialIndex == 3 )
							{
								obstacleIndex = 3;
							}
							
							switch( obstacleIndex )
							{
								case 0:
									result = JumpCaches[(int)environmentBeingGenerated];
									break;
								case 1:
									result = GapCaches[(int)environmentBeingGenerated];
									break;
								case 2:
									result = ForcedSlideCaches[(int)environmentBeingGenerated];
									// A forced slide is followed by the longest gap before the
									// next obstacle.
									obstacleCountdown = maxObstacleCountdown;
									break;
								case 3:
									result = RunningLogCaches[(int)environmentBeingGenerated];
									break;
								case 4:
									result = TripCaches[(int)environmentBeingGenerated];
									break;
								case 5:
									if( environmentBeingGenerated == Environment.Forest )
									{
										result = ForestPlatformWaterfallCache;
										obstacleIndex = 999; // Hack for coin logic
									}
									else
									{
										result = SlideCaches[(int)environmentBeingGenerated];
									}
									break;
							}
						}
						else
						{	
							// Gully obstacles are ledges (0, 1), jump-and-slide (2) or an
							// environment feature (3). Paragliding and mining-cart gullies allow
							// only ledges.
							int indexCount = 3;
							if( isParagliderActive ||
								GetIsGeneratingMiningCartGully() )
							{
								indexCount = 2;
							}
							else
							{
								indexCount = 4;
							}
							
							// A running ledge continues on the side of the piece before it.
							if( ledgeCountdown > 0 )
							{
								ledgeCountdown--;
								if( basePlatformPiece.PieceType == PlatformPiece.PlatformType.LedgeLeft)
								{
									obstacleIndex = 0;
								}
								else
								{
									obstacleIndex = 1;
								}
							}
							else
							{
								obstacleIndex = RandomRange( 0, indexCount );
								// A new ledge sets ledgeCountdown and an obstacleCountdown of 1,
								// so the next eligible piece is another ledge on the same side.
								if( stageBeingGenerated == Stage.Gully && (obstacleIndex <= 1) )
								{
									ledgeCountdown = RandomRange( 2, 4 );
									obstacleCountdown = 1;
								}
							}
							
							switch ( obstacleIndex )
							{
								case 0:
									result = EdgeLeftCaches[(int)environmentBeingGenerated];
									break;
								case 1:
									result = EdgeRightCaches[(int)environmentBeingGenerated];
									break;
								case 2:
									result = GullyJumpAndSlideCaches[(int)environmentBeingGenerated];
									break;
								case 3:
									if( environmentBeingGenerated == Environment.Forest ||
										environmentBeingGenerated == Environment.Sahara ||
										environmentBeingGenerated == Environment.Swamp )
									{
										// At most one stampede per environment; later picks become
										// plain gully straights.
										if( !doesSectionHaveStampede )
										{
											doesSectionHaveStampede = true;
											result = StampedeCaches[(int)environmentBeingGenerated];
										}
										else if( RandomRange( 0, 100 ) > 50 )
										{
											result = GullyStraight2Caches[(int)environmentBeingGenerated];
										}
										else
									    {
											result = GullyStraightCaches[(int)environmentBeingGenerated];
										}
									}
									else if( environmentBeingGenerated == Environment.Patagonia )
									{
										result = PatagoniaPillarCache;
									}
									else
									{
										result = JungleWaterfallCache;
									}
									break;
							}
						}
						
						// The tutorial spaces obstacles five eligible straights apart.
						if( gameState.IsTutorialActive )
						{
							obstacleCountdown = 5;
						}
					}
					else if( stageBeingGenerated == Stage.Platforms )
					{
						result = StraightCaches[(int)environmentBeingGenerated];
					}
					else if( RandomRange( 0, 100 ) > 50 )
					{
						result = GullyStraight2Caches[(int)environmentBeingGenerated];
					}
					else
				    {
						result = GullyStraightCaches[(int)environmentBeingGenerated];
					}
				}
				else if( stageBeingGenerated == Stage.Platforms )
				{
					result = StraightCaches[(int)environmentBeingGenerated];
				}
				else if( stageBeingGenerated == Stage.Gully )
				{
					if( RandomRange( 0, 100 ) > 50 )
					{
						result = GullyStraight2Caches[(int)environmentBeingGenerated];
					}
					else
				    {
						result = GullyStraightCaches[(int)environmentBeingGenerated];
					}
				}
				else if( stageBeingGenerated == Stage.River )
				{
					if( RandomRange( 0, 100 ) > 50 )
					{
						result = RiverCaches[(int)environmentBeingGenerated];
					}
					else
				    {
						result = River2Caches[(int)environmentBeingGenerated];
					}
				}
				break;
			}
			case 1: // Intersection
				
				if( stageBeingGenerated == Stage.Platforms )
				{	
					result = IntersectionCaches[(int)environmentBeingGenerated];	
				}
				else
				{
					result = GullyIntersectionCaches[(int)environmentBeingGenerated];
				}
				
				break;
			case 2: // CornerRight
							
				if( stageBeingGenerated == Stage.Platforms )
				{
					result = CornerRightCaches[(int)environmentBeingGenerated];
				}
				else
				{
					result = GullyRightCaches[(int)environmentBeingGenerated];
				}
				
				break;
			case 3: // CornerLeft
							
				if( stageBeingGenerated == Stage.Platforms )
				{
					result = CornerLeftCaches[(int)environmentBeingGenerated];
					
				}
				else
				{
					result = GullyLeftCaches[(int)environmentBeingGenerated];
				}
				
				break;
		}
		
		// A null result means no cache matched this combination; the values are logged for
		// diagnosis.
		if( result == null )
		{
			Debug.Log ("ERROR: stageBeingGenerated=" + stageBeingGenerated + " / straightCount=" + straightCount + " / environmentBeingGenerated=" + environmentBeingGenerated + " / platformTypeIndex=" + platformTypeIndex + " / obstacleIndex=" + obstacleIndex );
		}
		
		return result;
	}
	
	/// <summary>
	/// Shows the bridge intact by playing the break clip frozen at time 0 (speed 0), and disables
	/// the piece's first box collider. OnBoostDisabled undoes both.
	/// </summary>
	private void ShowBridge( PlatformPiece platformPiece )
	{
		platformPiece.BoxColliders[0].enabled = false;
		
		Animation animation = platformPiece.BridgeAnimation;
		animation["break"].time = 0.0f;
		animation["break"].speed = 0.0f;
		animation.Play("break");
	}
	
	/// <summary>
	/// Coins come in runs spanning several platforms. Between runs, collectibleCountdown counts
	/// platforms until a run starts in a random lane. During a run, coins are laid every spacing
	/// step, carrying leftover space into the next piece. A run ends at an intersection or
	/// coin-free straight, after MaxCollectibleCount coins, or on a failed chance roll.
	/// </summary>
	private void FillCollectibles( PlatformPiece platformPiece )
	{
		// During base jumping, every piece except StraightNoCoins starts or continues a run.
		if( stageBeingGenerated == Stage.Basejumping )
		{
			isSpawningCollectibles = ( platformPiece.PieceType != PlatformPiece.PlatformType.StraightNoCoins );
		}
		
		if( isSpawningCollectibles )
		{
			if( platformPiece.PieceType == PlatformPiece.PlatformType.Intersection || 
				platformPiece.PieceType == PlatformPiece.PlatformType.StraightNoCoins )
			{
				isSpawningCollectibles = false;
				// Coins resume two platforms after the run is broken.
				collectibleCountdown = 2;
				return;
			}
			
			if( isSpawningCollectibles &&
				!gameState.IsTutorialActive &&
				RandomRangeFloat( 0.0f, 1.0f ) > chanceToSpawnCollectibles )
			{
				isSpawningCollectibles = false;
				return;
			}
			
			int coinIndex = 0;
			
			Transform platformTransform = platformPiece.transform;
			
			Vector3 platformStartPosition = platformPiece.ConnectionTransforms[0].localPosition;
			Vector3 platformEndPosition = platformPiece.ConnectionTransforms[1].localPosition;
			
			CollectibleSpawnState state = CollectibleSpawnState.Normal;
			
			float platformLength = ( platformEndPosition - platformStartPosition ).magnitude;
			
			CoinPatternType coinPatternType = CoinPatternType.Straight;
			
			// On corners and intersections the path first runs from the entry to the piece centre
			// (local zero); a second leg then turns toward exit connection 1.
			if( GetIsTurnPlatform( platformPiece ) )
			{
				platformEndPosition = Vector3.zero;
			}
			else
			{
				// Obstacle types choose the path shape or lane: jump arcs over gaps, jumps and
				// stampedes, the side away from a ledge, a sweep on inclines, and a spiral on
				// base-jump pieces.
				switch( platformPiece.PieceType )
				{
					case PlatformPiece.PlatformType.Gap:
						state = CollectibleSpawnState.Jumping;
						break;
					case PlatformPiece.PlatformType.Jump:
						state = CollectibleSpawnState.Jumping;
						break;
					case PlatformPiece.PlatformType.Stampede:
						state = CollectibleSpawnState.Jumping;
						break;
					case PlatformPiece.PlatformType.SlideAndJump:
						state = ( RandomRange(0,2) % 2 == 0 ) ? CollectibleSpawnState.Jumping : CollectibleSpawnState.Normal;
						break;
					case PlatformPiece.PlatformType.LedgeLeft:
						collectibleSideIndex = 1;
						break;
					case PlatformPiece.PlatformType.InclineLedgeLeft:
						collectibleSideIndex = 1;
						break;
					case PlatformPiece.PlatformType.LedgeRight:
						collectibleSideIndex = 2;
						break;
					case PlatformPiece.PlatformType.InclineLedgeRight:
						collectibleSideIndex = 2;
						break;
					case PlatformPiece.PlatformType.Incline:
						collectibleSideIndex = 0;
						state = CollectibleSpawnState.Sliding;
						break;
					case PlatformPiece.PlatformType.Divider:							
						collectibleSideIndex = RandomRange( 1, 3 );
						break;
					case PlatformPiece.PlatformType.BaseJumpStraight:
						collectibleSideIndex = 0;
						coinPatternType = CoinPatternType.Spiral;
						state = CollectibleSpawnState.BaseJumping;
					break;
				}
			}
			
			if( obstacleIndex == 999 )
			{
				// The forest waterfall gets a single line of coins on the right lane.
				collectibleSideIndex = 2; // forest waterfall, single line coin for easier collection
			}
			
			bool isGeneratingMiningCartGully = false;
			if( environmentBeingGenerated == Environment.Forest &&
				stageBeingGenerated == Stage.Gully &&
				!isParagliderActive &&
				gameState.IsGearEquipped(StoreItem.Gear.MiningCart) )
			{
				isGeneratingMiningCartGully = true;
			}
			
			if( isGeneratingMiningCartGully )
			{
				collectibleSideIndex = 0;
			}
			
			// Lane 0 is the centre; 1 and 2 shift the path by the side offset.
			switch( collectibleSideIndex )
			{
				case 1:
					platformStartPosition.x = -CollectibleSideOffset;
					platformEndPosition.x = -CollectibleSideOffset;
					break;
				case 2:
					platformStartPosition.x = CollectibleSideOffset;
					platformEndPosition.x = CollectibleSideOffset;
					break;
			}
			
			// Rivers and dividers use double the lane offset.
			if( stageBeingGenerated == Stage.River ||
				platformPiece.PieceType == PlatformPiece.PlatformType.Divider )
			{
				platformStartPosition.x = platformStartPosition.x * 2.0f;
				platformEndPosition.x = platformEndPosition.x * 2.0f;
			}
			
			// On corners, the second-leg end is moved sideways to match the lane, and mirrored for
			// right corners.
			if( platformPiece.PieceType == PlatformPiece.PlatformType.CornerLeft ||
				platformPiece.PieceType == PlatformPiece.PlatformType.CornerRight )
			{
				switch( collectibleSideIndex )
				{
					case 1:
						platformEndPosition.z = -CollectibleSideOffset;
						break;
					case 2:
						platformEndPosition.z = CollectibleSideOffset;
						break;
				}
				
				if( platformPiece.PieceType == PlatformPiece.PlatformType.CornerRight )
				{
					platformEndPosition.z = platformEndPosition.z * -1.0f;
				}
			}
			
			// Base-jump and river coins sit at the path height, everywhere else 0.5 above it.
			if( stageBeingGenerated != Stage.Basejumping &&
			    stageBeingGenerated != Stage.River )
			{
				platformStartPosition.y += CollectibleBaseHeight;
				platformEndPosition.y += CollectibleBaseHeight;
			}

			Vector3 targetPosition = platformStartPosition;
			
			Vector3 direction = (platformEndPosition-platformStartPosition).normalized;
			
			// Centre of the base-jump spiral in z, one unit above the start.
			float originalZposition = platformStartPosition.z+1.0f;
			
			bool doesPlatformHaveSpace = false;
			
			// Each step moves forward by collectibleRemainingSpace. When the point has passed the
			// end by more than 0.9 (dot below -0.9), the overshoot is kept for the next piece. For
			// example, on a 10-long piece with 2.25 spacing, coins land at 2.25, 4.5, 6.75 and
			// 9.0, and 11.25 overshoots by 1.25.
			do
			{
				hoverTimer += 0.05f;
				
				targetPosition += collectibleRemainingSpace * direction;
				
				Vector3 normalVector = platformEndPosition - targetPosition;
	
				float endDot = Vector3.Dot( direction, normalVector );
				
				if( endDot < -0.9f )
				{
					collectibleRemainingSpace = normalVector.magnitude;

					// coinIndex counts legs, not coins. A straight piece ends after one leg, and a
					// corner's first stop turns onto the second leg.
					if( coinIndex == 0 )
					{
						coinIndex++;
		
						if( !GetIsTurnPlatform( platformPiece ) )
						{	
							doesPlatformHaveSpace = true;
						}
						else if( platformPiece.PieceType == PlatformPiece.PlatformType.Intersection )
						{
							doesPlatformHaveSpace = true;
							// Intersections end the run, because the player's branch is not known
							// yet.
							isSpawningCollectibles = false;
						}
						else
						{
							// Move onto the next piece, assuming there is one
							targetPosition = platformEndPosition;
							platformStartPosition = platformEndPosition;
							
							platformEndPosition = platformPiece.ConnectionTransforms[1].localPosition;
							platformEndPosition.y = CollectibleBaseHeight;
							platformEndPosition.z = platformStartPosition.z;
							
							direction = (platformEndPosition-platformStartPosition).normalized;
							
							targetPosition += collectibleRemainingSpace * direction;
							
							collectibleRemainingSpace = CollectibleSpacing;
						}
					}
					else
					{
						doesPlatformHaveSpace = true;
					}
				}
				else
				{
					// Inside the piece, the next step is a full spacing, 3.375 in base jumping.
					collectibleRemainingSpace = CollectibleSpacing;
					
					if( stageBeingGenerated == Stage.Basejumping )
					{
						collectibleRemainingSpace *= 1.5f;
					}
				}
				
				if( !doesPlatformHaveSpace )
				{
					switch( state )
					{
						// Height follows the same 4r(1-r) arc as the animals' jump, peaking 2
						// above base mid-piece. For example, 5 units into a 10-long gap gives 0.5
						// + 1*2 = 2.5. Past the end, r above 1 gives a negative value and the run
						// goes back to Normal.
						case CollectibleSpawnState.Jumping:
						{
							float currentPlatformLength = ( targetPosition - platformStartPosition ).magnitude;
							float pivotRatio = currentPlatformLength / platformLength;
							float ratio = -4.0f*pivotRatio*pivotRatio + 4.0f*pivotRatio;
							
							if( ratio < 0.0f )
							{
								state = CollectibleSpawnState.Normal;
							}
							
							float jumpHeight = 2.0f;
							
							targetPosition.y = CollectibleBaseHeight + ratio * jumpHeight;
							break;
						}	
						// Inclines sweep x by sin(2π·d/(3L)), where d includes
						// collectibleSlidingDistance from earlier pieces. The wave therefore
						// continues across consecutive incline pieces, with a period of three
						// piece lengths.
						case CollectibleSpawnState.Sliding:
						{
							float currentPlatformLength = ( targetPosition - platformStartPosition ).magnitude;
							
							float ratio = ( collectibleSlidingDistance + currentPlatformLength ) / 
							              ( 3.0f * platformLength );
							
							float x = Mathf.Sin( 2.0f * Mathf.PI * ratio );
							
							targetPosition.x = x;
							
							if( x > 1.0f ||
								x < -1.0f )
							{
								state = CollectibleSpawnState.Normal;
								collectibleSlidingDistance = 0.0f;
							}
						
							break;
						}
						// Progress along local y traces three full turns per piece length: x =
						// -2.65 cos(6πr), and z swings 2.65 sin(6πr) around the start z plus 1.
						case CollectibleSpawnState.BaseJumping:
						{
							float currentPlatformLength = ( targetPosition.y - platformStartPosition.y );
							
							float ratio = ( currentPlatformLength ) / 
							              ( platformLength );
							
							
							if( coinPatternType == CoinPatternType.HorizontalWave ||
								coinPatternType == CoinPatternType.VerticalWave ||
								coinPatternType == CoinPatternType.Spiral )
							{
								float x = Mathf.Cos( 3.0f * ( 2.0f * Mathf.PI ) * ratio );
								
								x *= 2.65f;
								
								targetPosition.x = -x;
							}
							
							if( coinPatternType == CoinPatternType.VerticalWave ||
								coinPatternType == CoinPatternType.Spiral )
							{
								float z = originalZposition + ( 2.65f * Mathf.Sin( 3.0f * ( 2.0f * Mathf.PI ) * ratio ) );
								targetPosition.z = z;
							}
							
							break;
						}
					}
					
					GameObject collectible = collectibleSpawner.Spawn();
					Transform collectibleTransform = collectible.transform;
					collectibleTransform.parent = platformTransform;
					collectibleTransform.localPosition = targetPosition;
					// Coins are tilted to lie on inclines, faced along the base-jump direction, or
					// turned sideways on the first leg of a corner.
					float angle = 0.0f;
					if( platformPiece.PieceType == PlatformPiece.PlatformType.Incline ||
							platformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
							platformPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight )
					{
						angle = -InclineAngle;
					}
					
					if( platformPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight )
					{
						collectibleTransform.localRotation = Quaternion.Euler(90.0f,0.0f,angle);
					}
					else if( coinIndex == 0 )
					{
						collectibleTransform.localRotation = Quaternion.Euler(0.0f,90.0f,angle);
					}
					else
					{
						collectibleTransform.localRotation = Quaternion.Euler(0.0f,0.0f,angle);
					}
					
					collectibleCount++;
					
					// Hitting the coin limit ends the run, except in base jumps and on treasure
					// branches.
					if( collectibleCount >= MaxCollectibleCount
						&& stageBeingGenerated != Stage.Basejumping
						&& !isSpawningTreasure )
					{
						doesPlatformHaveSpace = true;
						isSpawningCollectibles = false;
					}
					
					// Hover
					Collectible collectibleScript = collectible.GetComponent<Collectible>();
					collectibleScript.HoverAnimation.enabled = true;
					collectibleScript.HoverAnimation.Play();
					collectibleScript.HoverAnimationState.normalizedTime = hoverTimer;
				}
			}
			while( !doesPlatformHaveSpace );

			// Kept so the incline sweep continues into the next piece.
			collectibleSlidingDistance += platformLength;
		}
		else
		{
			// Between runs, each platform lowers the countdown. A new run resets spacing and count
			// and picks a lane, never the centre during the swipe tutorial.
			collectibleCountdown--;
			if( collectibleCountdown == 0 )
			{
				isSpawningCollectibles = true;
				int collectibleMinSideIndex = 0;
				if( gameState.IsTutorialActive &&
					tutorialIndex == 3 )
				{
					collectibleMinSideIndex = 1;
				}
				
				collectibleSideIndex = RandomRange( collectibleMinSideIndex, 3 );
				
				collectibleCountdown = RandomRange( MinCollectibleCountdown, MaxCollectibleCountdown );
				collectibleRemainingSpace = CollectibleSpacing;
				collectibleCount = 0;
			}
		}
	}
	
	/// <summary>
	/// Decorates Platforms-stage pieces, and Swamp gully pieces, with pooled trees, rocks and dunes
	/// registered through AddCachedItem so DestroyPlatform returns them. Turn pieces get a tree 15
	/// to 30 ahead in Forest, Jungle and Swamp, plus a rock half the time. Plain straights away
	/// from obstacles and stretch ends get a tree on even counts and random side rocks and dunes.
	/// </summary>
	private void FillAmbient( Transform childPlatformTransform, PlatformPiece childPlatformPiece, int childTypeIndex, int straightCount )
	{
		bool isGeneratingMiningCartPlatformZero = ( environmentBeingGenerated == Environment.Swamp && stageBeingGenerated == Stage.Gully ) ? true : false;
		
		if( stageBeingGenerated == Stage.Platforms || isGeneratingMiningCartPlatformZero )
		{
			PrefabCache cache = null;
			
			if( childTypeIndex > 0 )
			{
				if( environmentBeingGenerated == Environment.Forest ||
					environmentBeingGenerated == Environment.Jungle ||
					environmentBeingGenerated == Environment.Swamp )
				{
					cache = TreesCaches[(int)environmentBeingGenerated];
					GameObject tree = cache.Spawn();
					CachedItem castTree = tree.GetComponent<CachedItem>();
					castTree.ParentCache = cache;
					childPlatformPiece.AddCachedItem( castTree );
					
					Transform treeTransform = tree.transform;
					treeTransform.parent = childPlatformTransform;
					float zPosition = UnityEngine.Random.Range( MinSpeed, 30.0f );
					treeTransform.localRotation = Quaternion.identity;
					treeTransform.localPosition = new Vector3( 0.0f, 0.0f, zPosition );
				}
				
				if( UnityEngine.Random.Range( 0, 100 ) > 50 )
				{
					cache = GiantRockCaches[(int)environmentBeingGenerated];
					GameObject rock = cache.Spawn();
					CachedItem castRock = rock.GetComponent<CachedItem>();
					castRock.ParentCache = cache;
					childPlatformPiece.AddCachedItem( castRock );
					
					Transform rockTransform = rock.transform;
					rockTransform.parent = childPlatformTransform;
					float xPosition = UnityEngine.Random.Range( -2.0f, 2.0f );
					float yPosition = UnityEngine.Random.Range( -15.0f, -5.0f );
					float zPosition = UnityEngine.Random.Range( MinSpeed, 20.0f );
					rockTransform.localPosition = new Vector3( xPosition, yPosition, zPosition );
					rockTransform.localRotation = Quaternion.identity;
				}
			}
			else if( obstacleIndex == -1 &&
				straightCount > 1 &&
				straightCount < (straightConnectionsForSection - 1) )
			{
				int ambientMax = 4;
				
				if( straightCount % 2 == 0 )
				{
					if( environmentBeingGenerated == Environment.Forest ||
						environmentBeingGenerated == Environment.Jungle ||
						environmentBeingGenerated == Environment.Swamp )
					{
						cache = TreesCaches[(int)environmentBeingGenerated];
						GameObject tree = cache.Spawn();
						CachedItem castTree = tree.GetComponent<CachedItem>();
						castTree.ParentCache = cache;
						childPlatformPiece.AddCachedItem( castTree );
						
						Transform treeTransform = tree.transform;
						treeTransform.parent = childPlatformTransform;
						Quaternion rotation = Quaternion.identity;
						
						if( environmentBeingGenerated == Environment.Jungle &&
							UnityEngine.Random.Range( 0, 2 ) == 0 )
						{
							rotation = Quaternion.Euler( 0.0f, 180.0f, 0.0f );
						}
						treeTransform.localRotation = rotation;
						treeTransform.localPosition = Vector3.zero;
					}
				}
				
				// Swamp gully pieces only get trees.
				if( !isGeneratingMiningCartPlatformZero )
				{
					// Each roll gives a 25% chance of a rock on either side, and a second roll a
					// 25% chance of a dune on either side.
					int rand = UnityEngine.Random.Range( 0, ambientMax );
					switch( rand )
					{
						case 0:
						{
							cache = GiantRockCaches[(int)environmentBeingGenerated];
							GameObject rock = cache.Spawn();
							CachedItem castRock = rock.GetComponent<CachedItem>();
							castRock.ParentCache = cache;
							childPlatformPiece.AddCachedItem( castRock );
							
							Transform rockTransform = rock.transform;
							rockTransform.parent = childPlatformTransform;
							float xPosition = UnityEngine.Random.Range( 6.15f, 10.0f );
							float yPosition = UnityEngine.Random.Range( -15.0f, -5.0f );
							rockTransform.localPosition = new Vector3( xPosition, yPosition, 0.0f );
							rockTransform.localRotation = Quaternion.identity;
						}
						break;
						case 1:
						{
							cache = GiantRockCaches[(int)environmentBeingGenerated];
							GameObject rock = cache.Spawn();
							CachedItem castRock = rock.GetComponent<CachedItem>();
							castRock.ParentCache = cache;
							childPlatformPiece.AddCachedItem( castRock );
							
							Transform rockTransform = rock.transform;
							rockTransform.parent = childPlatformTransform;
							float xPosition = UnityEngine.Random.Range( -6.15f, -10.0f );
							float yPosition = UnityEngine.Random.Range( -15.0f, -5.0f );
							rockTransform.localPosition = new Vector3( xPosition, yPosition, 0.0f );
							rockTransform.localRotation = Quaternion.identity;
						}
						break;
					}
					
					rand = UnityEngine.Random.Range( 0, ambientMax );
					switch( rand )
					{
						case 0:
						{
							cache = DuneCaches[(int)environmentBeingGenerated];
							GameObject sandDune = cache.Spawn();
							CachedItem castDune = sandDune.GetComponent<CachedItem>();
							castDune.ParentCache = cache;
							childPlatformPiece.AddCachedItem( castDune );
							
							Transform duneTransform = sandDune.transform;
							duneTransform.parent = childPlatformTransform;
							float xPosition = UnityEngine.Random.Range( -3.0f, 1.0f );
							float yPosition = UnityEngine.Random.Range( -5.0f, 0.0f );
							duneTransform.localRotation = Quaternion.Euler( 0.0f, 180.0f, 0.0f );
							duneTransform.localPosition = new Vector3( xPosition, yPosition, 0.0f );
						}
						break;
						case 1:
						{
							cache = DuneCaches[(int)environmentBeingGenerated];
							GameObject sandDune = cache.Spawn();
							CachedItem castDune = sandDune.GetComponent<CachedItem>();
							castDune.ParentCache = cache;
							childPlatformPiece.AddCachedItem( castDune );
							
							Transform duneTransform = sandDune.transform;
							duneTransform.parent = childPlatformTransform;
							float xPosition = UnityEngine.Random.Range( -1.0f, 3.0f );
							float yPosition = UnityEngine.Random.Range( -5.0f, 0.0f );
							duneTransform.localRotation = Quaternion.identity;
							duneTransform.localPosition = new Vector3( xPosition, yPosition, 0.0f );
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True for intersections and both corners, the pieces where the player can turn.
	/// </summary>
	private bool GetIsTurnPlatform( PlatformPiece platform )
	{
		PlatformPiece.PlatformType pieceType = platform.PieceType;
		
		if( pieceType == PlatformPiece.PlatformType.Intersection ||
			pieceType == PlatformPiece.PlatformType.CornerRight || 
			pieceType == PlatformPiece.PlatformType.CornerLeft )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Finds the index of the piece's transform in platformTransforms by linear scan; the piece has
	/// to be in the list.
	/// </summary>
	private int GetPieceIndex( PlatformPiece platform )
	{
		int index = 0;
		
		for(	Transform platformTransform = platform.transform; 
				platformTransform != platformTransforms[index]; 
				index++ )
		{
		}
		
		return index;
	}
	
	/// <summary>
	/// Runs after each build. It returns early once a grub is collected or already on the track, in
	/// zen mode, or right after a river. Otherwise it searches the branches beyond
	/// currentJointPiece for a piece past goldenGrubDistance. The local wasGoldenGrubSpawned hides
	/// the field of the same name, which is set only on success.
	/// </summary>
	private void FillGoldenGrubs()
	{
		if( wasGoldenGrubCollected ||
			this.wasGoldenGrubSpawned ||
			gameState.ZenModeActive ||
			previousStageBeingGenerated == Stage.River )
		{
			return;
		}
		
		bool wasGoldenGrubSpawned = false;
		
		// Straight-line distance from the player at the origin to the joint, used as the length of
		// track up to it.
		float distanceToCurrentJoint = currentJointPiece.PlatformTransform.position.magnitude;

		// A straight or gap joint continues forward; corners and intersections search their side
		// branches.
		if( currentJointPiece.PieceType == PlatformPiece.PlatformType.Straight || 
			currentJointPiece.PieceType == PlatformPiece.PlatformType.Gap )
		{
			// forward
			wasGoldenGrubSpawned = CheckSectionForGoldenGrubs( currentJointPiece.NextPiece, distanceToCurrentJoint, true );
		}
		else
		{
			if(	currentJointPiece.PieceType == PlatformPiece.PlatformType.Straight || 
				currentJointPiece.PieceType == PlatformPiece.PlatformType.Gap || 
				currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerLeft ||
				currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection )
			{
				// left
				bool didSpawnLeft = CheckSectionForGoldenGrubs( currentJointPiece.LeftPiece, distanceToCurrentJoint, true );
				if( didSpawnLeft )
				{
					wasGoldenGrubSpawned = true;
				}
			}
			
			if( currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerRight ||
				currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection )
			{
				// right
				bool didSpawnRight = CheckSectionForGoldenGrubs( currentJointPiece.RightPiece, distanceToCurrentJoint, false );
				
				if( didSpawnRight )
				{
					wasGoldenGrubSpawned = true;
				}
			}
		}
		
		if( wasGoldenGrubSpawned )
		{
			this.wasGoldenGrubSpawned = true;
		}
	}
	
	/// <summary>
	/// Walks a branch by NextPiece. Each piece's run distance is estimated as travelled + distance
	/// to the joint + distance from the branch entry to the piece's exit. The first piece past the
	/// target with no power-up and no box colliders gets the grub. The walk stops at the last
	/// piece, or at a tagged boundary that still has a successor.
	/// </summary>
	private bool CheckSectionForGoldenGrubs( PlatformPiece basePlatformPiece, float distanceToCurrentJoint, bool isLeft )
	{
		bool result = false;
		
		Vector3 entryPosition =  basePlatformPiece.PreviousPiece.PlatformTransform.position;
		
		PlatformPiece currentPiece = basePlatformPiece;

		while( currentPiece.NextPiece != null )
		{	
			float distanceToPiece = Vector3.Distance( entryPosition, currentPiece.ConnectionTransforms[1].position );
			
			float potentialDistance = distanceTravelled + distanceToCurrentJoint + distanceToPiece;
			
			if( potentialDistance > goldenGrubDistance &&
				currentPiece.AttachedPowerUp == null &&
				currentPiece.BoxColliders.Length == 0 )
			{
				result = true;
				// Parented to the entry connection, so it is placed 2 units along the piece
				// direction from there.
				GameObject powerUp = Instantiate( GoldenGrubPrefab ) as GameObject;
				powerUp.transform.parent = currentPiece.ConnectionTransforms[0];
				currentPiece.AttachedPowerUp = powerUp.GetComponent<PowerUp>();	
				
				Vector3 platformStartPosition = currentPiece.ConnectionTransforms[0].localPosition;
				Vector3 platformEndPosition = currentPiece.ConnectionTransforms[1].localPosition;
				
				Vector3 direction = (platformEndPosition - platformStartPosition ).normalized;
				
				Vector3 targetPosition = 2.0f * direction;
	
				float angle = 0.0f;
				
				if( currentPiece.PieceType == PlatformPiece.PlatformType.Incline ||
				    currentPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft ||
				    currentPiece.PieceType == PlatformPiece.PlatformType.InclineLedgeRight)
				{
					targetPosition.y += 1.0f;
					angle = -InclineAngle;
				}
				else
				{
					// On base-jump pieces after base jumping, the grub is pushed out and turned to
					// face the fall; on flat pieces it sits at height 2.55.
					if( previousStageBeingGenerated == Stage.Basejumping &&
						( currentPiece.PieceType == PlatformPiece.PlatformType.BaseJumpStraight ||
						  currentPiece.PieceType == PlatformPiece.PlatformType.StraightNoCoins ) )
					{
						targetPosition.z += 1.0f;
						angle = 90.0f;
					}
					else
					{
						targetPosition.y = 2.55f;
					}
				}

				powerUp.transform.localPosition = targetPosition;
				powerUp.transform.localRotation = Quaternion.Euler( angle, 0.0f, 0.0f );
				
				break;
			}
				
			currentPiece = currentPiece.NextPiece;
			
			if( currentPiece.NextPiece != null )
			{
				string tag = currentPiece.tag;
				if( (isFirstIncline && tag == "Start") || tag == "Enter" || tag == "Exit" )
				{
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// After each build, searches the left and/or right branch of a corner or intersection joint
	/// for longest-run and friend markers. A longest-run marker appears once per run. Friends
	/// marked on either branch are then flagged wasDisplayed.
	/// </summary>
	private void FillDistanceMarkers()
	{
		bool wasHighScoreMarkerSpawned = false;
		
		float distanceToCurrentJoint = currentJointPiece.PlatformTransform.position.magnitude;
		
		if(	currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerLeft || 
			currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection )
		{
			// left
			bool didSpawnLeft = CheckSectionForDistanceMarkers( currentJointPiece.LeftPiece, distanceToCurrentJoint, true );
			if( didSpawnLeft )
			{
				wasHighScoreMarkerSpawned = true;
			}
		}
		
		if( currentJointPiece.PieceType == PlatformPiece.PlatformType.CornerRight ||
			currentJointPiece.PieceType == PlatformPiece.PlatformType.Intersection )
		{
			// right
			bool didSpawnRight = CheckSectionForDistanceMarkers( currentJointPiece.RightPiece, distanceToCurrentJoint, false );
			
			if( didSpawnRight )
			{
				wasHighScoreMarkerSpawned = true;
			}
		}
		
		if( wasHighScoreMarkerSpawned )
		{
			isHighScoreMarkerDisplayed = true;
		}
		
		for( int f=0; f < friendScores.Count; f++ )
		{
			FriendScore fs = friendScores[f];
			
			if( fs.tempWasDisplayedLeft || fs.tempWasDisplayedRight )
			{
				fs.wasDisplayed = true;
			}
		}
	}
	
	/// <summary>
	/// Uses the same distance estimate as the grub search. On each piece the longest-run marker
	/// takes priority; otherwise each friend whose score is passed and not yet shown on this branch
	/// gets a marker. Intersection branches keep separate left and right flags, because only one
	/// branch survives the turn.
	/// </summary>
	private bool CheckSectionForDistanceMarkers( PlatformPiece basePlatformPiece, float distanceToCurrentJoint, bool isLeft )
	{
		bool result = false;
		
		Vector3 entryPosition =  basePlatformPiece.PreviousPiece.PlatformTransform.position;
		
		PlatformPiece currentPiece = basePlatformPiece;
		
		while( currentPiece.NextPiece != null )
		{	
			float distanceToPiece = Vector3.Distance( entryPosition, currentPiece.ConnectionTransforms[1].position );
			
			float potentialDistance = distanceTravelled + distanceToCurrentJoint + distanceToPiece;
			
			if( !isHighScoreMarkerDisplayed && !result && potentialDistance > gameState.LongestRun && !gameState.ZenModeActive )
			{
				result = true;
				SpawnDistanceMarker( Localization.instance.Get("Generic.LongestRun"), currentPiece );
			}
			else
			{
				for( int f=0; f < friendScores.Count; f++ )
				{
					bool wasDisplayed = false;
					if( 	basePlatformPiece.PreviousPiece.PieceType == PlatformPiece.PlatformType.Intersection )
					{
						if(	( isLeft && friendScores[f].tempWasDisplayedLeft ) ||
							( !isLeft && friendScores[f].tempWasDisplayedRight ) )
						{	
							wasDisplayed = true;
						}
					}
					else if( friendScores[f].tempWasDisplayedLeft )
					{
						wasDisplayed = true;
					}
					
					// Friend markers need an alias and are never shown in zen mode or during an
					// F84SkillzManager match.
					if( !wasDisplayed &&
						friendScores[f].alias != null &&
						potentialDistance > friendScores[f].score &&
						!gameState.ZenModeActive &&
						!F84SkillzManager.instance.inGame )
					{
						FriendScore fs = friendScores[f];
						
						if(	basePlatformPiece.PreviousPiece.PieceType == PlatformPiece.PlatformType.Intersection )
						{
							if( isLeft )
							{
								fs.tempWasDisplayedLeft = true;
							}
							else
							{
								fs.tempWasDisplayedRight = true;
							}
						}
						else
						{
							fs.tempWasDisplayedLeft = true;
							fs.tempWasDisplayedRight = true;
						}
						
						SpawnDistanceMarker( friendScores[f].alias, currentPiece );
					}
				}
			}
			
			currentPiece = currentPiece.NextPiece;
		
			if( currentPiece.NextPiece !=  null )
			{
				string tag = currentPiece.tag;
				if( (isFirstIncline && tag == "Start") || tag == "Enter" || tag == "Exit" )
				{
					break;
				}
			}
		}
		
		return result;	
	}
	
	/// <summary>
	/// Instantiates a labelled marker, registers it so DestroyPlatform destroys it, and places it 2
	/// units into the piece at height 1 from its entry connection.
	/// </summary>
	private void SpawnDistanceMarker( string title, PlatformPiece currentPiece )
	{
		GameObject marker = Instantiate( HighScoreMarkerPrefab ) as GameObject;
		ScoreMarker markerScript = marker.GetComponent<ScoreMarker>();
		markerScript.ScoreText.Text = title;
		currentPiece.AddDistanceMarker( marker );
		marker.transform.parent = currentPiece.ConnectionTransforms[0];
		Vector3 platformStartPosition = currentPiece.ConnectionTransforms[0].localPosition;
		Vector3 platformEndPosition = currentPiece.ConnectionTransforms[1].localPosition;
		Vector3 direction = (platformEndPosition - platformStartPosition ).normalized;
		Vector3 targetPosition = 2.0f * direction;
		targetPosition.y = 1.0f;
		marker.transform.localPosition = targetPosition;
		marker.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Follows NextPiece to the last piece of a stretch. It stops early at a piece tagged "Enter",
	/// "Exit", "Loading", or "Start" during the first incline, when that piece has a successor; the
	/// trigger handlers later continue from there through GeneratePlatformsAtEnvironmentChange.
	/// </summary>
	private PlatformPiece GetEndPiece( PlatformPiece basePlatformPiece )
	{
		if (basePlatformPiece == null)
		{
			Debug.Log("ERROR: piece is null");
		}
		PlatformPiece result = basePlatformPiece;
		
		while (result.NextPiece != null)
		{
			result = result.NextPiece;
			
			if( result.NextPiece != null )
			{
				string tag = result.tag;
				if( (isFirstIncline && tag == "Start") || tag == "Enter" || tag == "Exit" || tag == "Loading" )
				{
					break;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Straights after a turn piece take the join rotation: at an intersection, by which side the
	/// connection lies on (x above 0 gives index 1, otherwise 3); corners always get a fixed index;
	/// any other base gets 0.
	/// </summary>
	private int GetRotationIndexForStraightPiece( int transformIndex, PlatformPiece basePlatformPiece )
	{
		int result = 0;
		
		switch( basePlatformPiece.PieceType )
		{
			case PlatformPiece.PlatformType.Intersection:
			{	
				Vector3 localPosition = basePlatformPiece.ConnectionTransforms[transformIndex].localPosition;
				
				if( localPosition.x > 0.0f )
				{
					result = 1;
				}
				else
				{
					result = 3;
				}
			}
			break;
		
			case PlatformPiece.PlatformType.CornerRight:
				result = 1;
				break;
			case PlatformPiece.PlatformType.CornerLeft:
				result = 3;
				break;
		}
		
		return result;
	}
	
	/// <summary>
	/// The player sits at world z 0, so the platform whose entry is behind (z below 0) and whose
	/// exit is ahead (z above 0) is underneath. Returns the first such platform in list order, or
	/// null.
	/// </summary>
	public PlatformPiece GetNearestPlatformToPlayer()
	{	
		foreach( Transform platformTransform in platformTransforms )
		{
			PlatformPiece platform = platformTransform.GetComponent<PlatformPiece>();
			
			
			Vector3 platformStartPosition = platform.ConnectionTransforms[0].position;
			
			if( platformStartPosition.z < 0.0f )
			{
				Vector3 platformEndPosition = platform.ConnectionTransforms[1].position;
				
				if( platformEndPosition.z > 0.0f )
				{
					return platform;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Used on revive. It moves the world so the player resumes on a piece that leads on, choosing
	/// by the type of piece they died on, and resets the camera offset.
	/// </summary>
	public void OrientWorldToNextSafePiece( PlatformPiece deathPlatform )
	{
		PlatformPiece safePlatform = null;
		
		CameraTransform.localPosition = initialCameraLocalPosition;
		
		// On a straight with no collider, the player resumes on the same piece.
		if( deathPlatform.PieceType == PlatformPiece.PlatformType.Straight &&
			deathPlatform.GetComponent<Collider>() == null )
		{
			// If died mid-platform, still safe to continue in same direction as platform
			// Destroyed segments have no colliders
			safePlatform = deathPlatform;

			// Move World to push the dude back to the center
			worldTransform.position -= safePlatform.transform.position;
		}
		else if( GetIsTurnPlatform( deathPlatform ) )
		{		
			// On a turn piece the world is turned as if the player had swiped: right for right
			// corners, random at intersections, otherwise left. It is then centred on that branch.
			InputManager.SwipeDirection turnDirection = InputManager.SwipeDirection.Left;
			safePlatform = deathPlatform.LeftPiece;
			
			if( deathPlatform.PieceType == PlatformPiece.PlatformType.CornerRight 
				||( deathPlatform.PieceType == PlatformPiece.PlatformType.Intersection && RandomRange( 0, 2 ) == 1 ) )
			{
				turnDirection = InputManager.SwipeDirection.Right;
				safePlatform = deathPlatform.RightPiece;
			}
			
			TurnWorld( turnDirection, false );

			// Move World to push the dude back to the center
			worldTransform.position -= safePlatform.transform.position;
		}
		else if( 	deathPlatform.PieceType == PlatformPiece.PlatformType.LedgeLeft ||
					deathPlatform.PieceType == PlatformPiece.PlatformType.LedgeRight ||
					deathPlatform.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft || 
				 	deathPlatform.PieceType == PlatformPiece.PlatformType.InclineLedgeRight )
		{
			// Find the first non-ledge piece and align after that, otherwise it may be left facing before an upcoming turn
			PlatformPiece currentPlatform = deathPlatform;
			// Walks forward past every ledge piece, shifting only z, so the player does not land
			// facing the wrong way before an upcoming turn.
			do
			{
				safePlatform = currentPlatform.NextPiece;
			
				currentPlatform = safePlatform;
				
				Vector3 localWorldPosition = worldTransform.position;
				localWorldPosition.z = worldTransform.position.z - safePlatform.transform.position.z;
				worldTransform.position = localWorldPosition;
			} 
			while( safePlatform.PieceType == PlatformPiece.PlatformType.LedgeLeft ||
			       safePlatform.PieceType == PlatformPiece.PlatformType.LedgeRight ||
			       safePlatform.PieceType == PlatformPiece.PlatformType.InclineLedgeLeft || 
			       safePlatform.PieceType == PlatformPiece.PlatformType.InclineLedgeRight );
		}
		else if( deathPlatform.transform.FindChild("EnterCollider") != null )
		{
			// A gully entry replays OnEnterGully and resumes on the next piece.
			OnEnterGully();
			
			safePlatform = deathPlatform.NextPiece;

			// Move World to push the dude back to the center
			worldTransform.position -= safePlatform.transform.position;
		}
		else if( deathPlatform.tag == "Start" )
		{
			// An incline start replays the first-incline handling and resumes on the next piece.
			OnEnterInclineStart();
			
			safePlatform = deathPlatform.NextPiece;

			// Move World to push the dude back to the center
			worldTransform.position -= safePlatform.transform.position;
		}
		else if( deathPlatform.tag == "BaseStart" )
		{
			// At a base-jump start, the first collider is disabled and the fall transition runs
			// with the exit connection as pivot.
			deathPlatform.BoxColliders[0].enabled = false;
			OnExitBaseJumpStart( deathPlatform.ConnectionTransforms[1] );
		}
		else
		{
			// Otherwise the player resumes on the next piece; during a base jump only z is
			// shifted, because the track runs vertically.
			safePlatform = deathPlatform.NextPiece;
			if( isInBaseJump )
			{
				// Move World to push the dude back to the center
				worldTransform.position -= new Vector3( 0.0f, 0.0f, safePlatform.transform.position.z );
			}
			else
			{
				// Move World to push the dude back to the center
				worldTransform.position -= safePlatform.transform.position;
			}
		}
	}
	
	#region Power Up Callbacks
	
	/// <summary>
	/// Stops the chase and restores the speed saved at a fall. The cap is set 0.1 above that speed,
	/// so speed stays within 0.1 of it until another handler changes the cap. Bridges are made
	/// crossable.
	/// </summary>
	private void OnSpiritOfAdventureEnabled()
	{
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		
		if( preDeathSpeed > 0.0f )
		{
			currentSpeed = preDeathSpeed;
			currentMaxSpeed = currentSpeed + NonSkillzNormalAcceleration;
			preDeathSpeed = -100.0f;
		}
		
		ShowBridges(false);
	}
	
	/// <summary>
	/// Stops the chase and restores the speed saved at a fall, clearing the saved value so it is
	/// used once.
	/// </summary>
	void OnDeath()
	{
		areAnimalsChasing = false;
		AnimalsTransform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		
		if( preDeathSpeed > 0.0f )
		{
			currentSpeed = preDeathSpeed;
			preDeathSpeed = -100.0f;
		}
	}

	#endregion
	
	#region Utility Functions
	
	/// <summary>
	/// Gameplay rolls go through F84SkillzManager, so generation follows its generator. Direct
	/// UnityEngine.Random calls elsewhere in this class do not.
	/// </summary>
	private int RandomRange( int min, int max, bool isMaxIfTesting = false )
	{
		return skillzManager.RandomRange( min, max );
	}
	
	private float RandomRangeFloat( float min, float max )
	{
		return skillzManager.RandomRange( min, max );
	}
	
	/// <summary>
	/// Score per step comes from F84SkillzManager, based on the distance covered and a level offset
	/// of 10.
	/// </summary>
	private long getScoreIncrease( float displacement, float levelOffset = 10f)
	{
		return skillzManager.getScoreIncrease( displacement, levelOffset );
	}

	#endregion
}
