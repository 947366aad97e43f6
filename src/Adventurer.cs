/*
 * Controls the player character of an endless runner. Each physics step it turns device tilt,
 * stick or arrow keys into a filtered sideways position, plus a vertical one while base jumping.
 * Trigger volumes tagged on level pieces, swipes and timers move it through a MovementState
 * machine of running, jumping, sliding, vehicles, river, base jump, falling, crashing and dead. A
 * crash ends in OnDeath, which picks a chopper rescue, a spirit-of-adventure revival, a
 * reward-video offer or game over; rescues rebuild the player through Reset and
 * ResetVehiclesAfterRescue. Reset prepares each run by loading the mesh and fetching the animation
 * states most methods use, and static events raised by the FireEvent methods announce every state
 * change. Many delays use Invoke and CancelInvoke with method names as strings, so renaming such a
 * method breaks its timer without any compile error.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class Adventurer : MonoBehaviour
{
    /// <summary>
    /// Public 15-second value reused for several timings: the window in which a second trip counts
    /// as being caught, the delay before a spirit-of-adventure run ends in a crash, and, read as
    /// degrees, the largest boat roll in a kayak or rib.
    /// </summary>
    public const float TripFrameTime = 15.0f;

    /// <summary>
    /// Length in seconds of one jump arc. UpdateJump divides its timer by this, so a jump lands
    /// when the timer reaches 0.85 and peaks at 0.425. OnUpDesired and OnDownDesired use 0.425 as
    /// the threshold for double jumps and buffered moves.
    /// </summary>
    private const float JumpTime = 0.85f;
    /// <summary>
    /// Peak height in world units. UpdateJump multiplies the normalised parabola, whose peak is
    /// 1.0, by this value, so the apex sits at y = 2.
    /// </summary>
    private const float JumpHeight = 2.0f;
    /// <summary>
    /// Seconds a swipe-down slide lasts before OnSlidingComplete returns to running. Each repeated
    /// slide cancels and restarts this timer, so swiping down again extends the slide.
    /// </summary>
    private const float SlideTime = 1.0f;

    private const bool IsInvicible = false;

    /// <summary>
    /// Divisor that turns a clamped tilt into a sideways ratio outside base jumps. It equals the
    /// river delta, so in a river a full tilt gives ratio 1 and the full 2-unit offset. The normal
    /// delta of 0.175 only reaches 0.175 / 0.3182 = 0.55, which is 1.1 units.
    /// </summary>
    private const float MaxHorizontalAccelerometerDelta = 0.3182f;
    /// <summary>
    /// World-space limits for the position UpdateAccelerometer writes. x is the horizontal ratio
    /// times the current maximum: 2 normally, 3 while base jumping. y is the vertical ratio times
    /// 1.5, and that ratio is nonzero only when the active vertical delta is nonzero.
    /// </summary>
    private const float MaxNormalHorizontalOffset = 2.0f;
    private const float MaxBaseJumpHorizontalOffset = 3.0f;
    private const float MaxVerticalOffset = 1.5f;

    /// <summary>
    /// FixedUpdate lerps the run clip's speed between these two values by GameWorld.SpeedRatio, so
    /// a ratio of 0.5 plays the run at 1.5.
    /// </summary>
    private const float MinRunAnimationSpeed = 1.25f;
    private const float MaxRunAnimationSpeed = 1.75f;

    /// <summary>
    /// Seconds the magnet and the boost spend fading once their timers end. Update switches each
    /// off when its fade ratio passes 1.
    /// </summary>
    private const float PowerUpFadeTime = 2.0f;

    /// <summary>
    /// Lifetime totals that earn objectives at game over in OnDeath. The achievement progress there
    /// divides by the same numbers (500 and 100), written as literals.
    /// </summary>
    private const int JumpCountObjective = 500;
    private const int SlideCountObjective = 500;

    private const int DoubleJumpCountObjective1 = 100;
    private const int DoubleJumpCountObjective2 = 500;

    private const int AlligatorJumpCountObjective1 = 100;
    private const int AlligatorJumpCountObjective2 = 500;

    /// <summary>
    /// Clip names looked up on the character's Animation component. Indexing an Animation with a
    /// name it lacks gives null, so the states Reset fetches need these clips on the loaded mesh.
    /// </summary>
    private const string flipString = "flip";
    private const string jumpString = "jump";
    private const string runString = "run";
    private const string slideEnterString = "slideenter";
    private const string slideString = "slide";
    private const string slideLeftString = "slideleft";
    private const string slideRightString = "slideright";
    private const string baseJumpLeftString = "tiltleft";
    private const string baseJumpRightString = "tiltright";
    private const string baseJumpForwardString = "tiltforward";
    private const string baseJumpBackwardString = "tiltbackward";
    private const string baseJumpCenterString = "basejumping";

    /// <summary>
    /// Low-pass smoothing factor, (1/60) / 0.17 ≈ 0.098. Each FixedUpdate moves the filtered tilt
    /// about 9.8% of the way toward the new reading, so after 20 steps about 13% of a sudden change
    /// is still left.
    /// </summary>
    private const float AccelerometerUpdateInterval = 1.0f / 60.0f;
    private const float LowPassKernelWidthInSeconds = 0.17f;
    private const float LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;

    public Animation cameraAnimation;
    public ParticleSystem DustParticleSystem;
    public ParticleSystem SnowParticleSystem;
    public ParticleSystem LandParticleSystem;
    public ParticleSystem[] JetpackParticleSystems;
    public GameObject MagnetTriggerGameObject;
    public GameObject MagnetParticleGameObject;
    public GameObject BoostParticleGameObject;
    public Transform BoostTransform;
    public Transform ParagliderSitTransform;
    public GameObject ParagliderGameObject;
    public GameObject[] ZennoroMeshes;
    public GameObject[] RocketBoots;
    public GameObject[] RocketBootLeftFlames;
    public GameObject[] RocketBootRightFlames;
    public SkinnedMeshRenderer[] ZennoroRenderers;
    public Material[] ZennoroInitialMaterials;
    public Material GhostMaterial;
    public Chopper chopper;
    public GameObject Torch;
    public GameObject ParachuteMesh;
    public GameObject MiningCart;
    public GameObject Kayak;
    public GameObject[] KayakPaddles;
    public GameObject Rib;
    public GameObject Toboggan;
    public GameObject Surfboard;
    public GameObject SwimSplashes;
    public GameObject RibSplashes;
    public GameObject[] MarathonNumbers;
    public Renderer ParachuteRenderer;
    public Texture[] ParachuteTextures;
    public GameObject SpeedLines;
    public ParticleSystem PaddleSplashLeft;
    public ParticleSystem PaddleSplashRight;

    private ParticleSystem currentParticleSystem;

    public delegate void AdventurerEventHandler();
    public delegate void InclineEventHandler(Transform pivotTransform);

    public enum MovementState
    {
        None,
        Running,
        Jumping,
        Sliding,
        InclineSliding,
        Tripping,
        Falling,
        Crashing,
        Dead,
        Paragliding,
        BaseJumping,
        Swimming,
        MiningCart,
        Kayak,
        Toboggan,
        Parachuting,
        Rib,
    }

    /// <summary>
    /// Current state of the state machine. Every Begin method writes it and then fires
    /// movementStateChanged, and most input and trigger handlers branch on it.
    /// </summary>
    public MovementState movementState = MovementState.Running;

    /// <summary>
    /// Static so other classes can reach the player through Instance and AdventurerTransform. Both
    /// are set in Awake and point at the last Adventurer to wake.
    /// </summary>
    private static Transform adventurerTransform;
    private static Adventurer instance;

    private GameObject adventurerMeshPrefab;
    private AdventurerMesh adventurerMesh;
    private Animation adventurerAnimation;
    private AnimationState runAnimationState;
    private AnimationState slideRightAnimationState;
    private AnimationState slideLeftAnimationState;
    private AnimationState baseJumpLeftAnimationState;
    private AnimationState baseJumpRightAnimationState;
    private AnimationState baseJumpForwardAnimationState;
    private AnimationState baseJumpBackwardAnimationState;
    private AnimationState baseJumpCenterAnimationState;
    /// <summary>
    /// Length of the trip clip, read in Reset. BeginTrip waits this long before calling
    /// OnTrippingComplete.
    /// </summary>
    private float tripAnimationLength;

    private Rigidbody adventurerRigidbody;
    private BoxCollider adventurerCollider;

    /// <summary>
    /// Swipe recorded while inside a turn trigger. OnSwipe keeps overwriting it until it holds Left
    /// or Right, then stops, so the first sideways swipe wins. It is cleared to None whenever a
    /// turn trigger is entered or left.
    /// </summary>
    private InputManager.SwipeDirection lastSwipeDirection;

    /// <summary>
    /// Collider shapes for each pose. The normal box is 1.75 tall with its centre at 0.875, so it
    /// spans y 0 to 1.75. The sliding box is a 0.5 cube centred on the origin, spanning y -0.25 to
    /// 0.25. The paraglider box is 5 by 3 by 2.
    /// </summary>
    private static Vector3 NormalColliderCenter = new Vector3(0.0f, 0.875f, 0.0f);
    private static Vector3 NormalColliderSize = new Vector3(0.5f, 1.75f, 0.5f);
    private static Vector3 SlidingColliderCenter = new Vector3(0.0f, 0.0f, 0.0f);
    private static Vector3 SlidingColliderSize = new Vector3(0.5f, 0.5f, 0.5f);
    private static Vector3 ParagliderColliderCenter = new Vector3(0.0f, 0.0f, 0.0f);
    private static Vector3 ParagliderColliderSize = new Vector3(5.0f, 3.0f, 2.0f);

    /// <summary>
    /// Steering centres and half-ranges. UpdateAccelerometer clamps each tilt axis to centre ±
    /// delta. A zero y delta keeps the vertical ratio at zero, so only the base-jump setting (y
    /// delta 0.1) moves the player vertically.
    /// </summary>
    private static Vector2 NormalAccelerometerCenter = Vector2.zero;
    private static Vector2 DividerAccelerometerCenter = new Vector2(0.2591f, 0.0f);
    private static Vector2 BaseJumpAccelerometerCenter = Vector2.zero;
    private static Vector2 RiverAccelerometerCenter = Vector2.zero;
    private static Vector2 NormalAccelerometerDelta = new Vector2(0.175f, 0.0f);      // 10 degrees
    private static Vector2 DividerAccelerometerDelta = new Vector2(0.15f, 0.0f);      // 8.6 degrees
    private static Vector2 BaseJumpAccelerometerDelta = new Vector2(0.175f, 0.1f);    // 10 degrees
    private static Vector2 RiverAccelerometerDelta = new Vector2(0.3182f, 0.0f);

    /// <summary>
    /// Seconds since the current jump, slide or special state began. UpdateJump uses it as the jump
    /// clock, and OnUpDesired rewrites it for a double jump.
    /// </summary>
    private float timer;
    private float magnetFadeTimer;
    private float boostFadeTimer;
    /// <summary>
    /// True from entering a turn trigger, meaning any tag without its own case in OnTriggerEnter,
    /// until the turn fires in OnTriggerStay or the trigger is left. While it is true, trips are
    /// ignored and swipes are stored in lastSwipeDirection.
    /// </summary>
    private bool isInsideTurnTrigger = false;
    /// <summary>
    /// Set between entering and leaving a base-jump start trigger. While set, BeginJump always
    /// plays the flip clip.
    /// </summary>
    private bool isInForcedFlipTrigger;
    /// <summary>
    /// Movement buffered while airborne and started by UpdateJump on landing; None means land
    /// normally. It is only set while Jumping and goes back to None on every landing.
    /// </summary>
    private MovementState scheduledMovementState;

    /// <summary>
    /// Jumps and slides of this run. Game over adds them to the lifetime totals, and a rescue keeps
    /// them across its Reset.
    /// </summary>
    private int jumpCount = 0;
    private int slideCount = 0;

    /// <summary>
    /// True for 15 seconds after a trip. A second trip inside that window crashes and fires
    /// beginEaten instead of tripping again.
    /// </summary>
    private bool isCloseToAnimal = false;
    /// <summary>
    /// Set by the incline Start trigger and cleared at End or Exit. It makes trips and rescues
    /// resume with an incline slide, blocks trips, and stops a toboggan from jumping.
    /// </summary>
    private bool isInIncline = false;
    /// <summary>
    /// While true, the player ignores deadly, gap, trip and slide triggers and turns at turn
    /// triggers without a swipe. Boosts, mining carts, toboggans and the spirit of adventure switch
    /// it on. Leaving a vehicle sets it back to isBoostEnabled unless the spirit is active.
    /// </summary>
    private bool isAutorunEnabled;

    /// <summary>
    /// Fade flags, set by TurnOffMagnet and TurnOffBoost and cleared by Update when the fade
    /// completes.
    /// </summary>
    private bool isMagnetFading;
    private bool isBoostFading;

    /// <summary>
    /// False until four seconds after a full Reset (OnIntroCinematicComplete) and restored after a
    /// rescue. It gates steering in FixedUpdate and every swipe.
    /// </summary>
    private bool isControllable;
    /// <summary>
    /// Becomes true once any swipe comes from a controller. Steering then reads the stick flags or
    /// arrow keys instead of the device accelerometer. A full Reset clears it; a rescue keeps it.
    /// </summary>
    private bool isUsingController;

    /// <summary>
    /// Vehicle flags that outlive movementState changes such as jumping. UpdateJump and the exit
    /// triggers use them to know which vehicle to return to or leave.
    /// </summary>
    private bool isInMiningCart;
    private bool isInToboggan;
    private bool isInKayak;
    private bool isInRib;

    private Transform currentMeshTransform;

    /// <summary>
    /// Platform where the last fatal contact or turn happened. The rescue reorients the world from
    /// it, and ResetVehiclesAfterRescue checks its children and tag.
    /// </summary>
    private PlatformPiece deathPlatformPiece;

    /// <summary>
    /// Initial start size of each magnet particle system, captured in Start. The fade shrinks from
    /// these sizes, and the next magnet restores them.
    /// </summary>
    private float[] magnetStartSizes;

    /// <summary>
    /// Filtered tilt that actually places the player. It is zeroed in carts and while parachuting.
    /// </summary>
    private Vector3 lowPassAcceleration = Vector3.zero;
    /// <summary>
    /// Holds the last step's clamped input. In controller mode it is also the ramp that held keys
    /// or stick flags push by 0.05 per step.
    /// </summary>
    private Vector3 controllerAcceleration;
    /// <summary>
    /// Smoothed per-step change of the filtered x, used to yaw the player and to roll boats.
    /// </summary>
    private float lowPassAccelerationDelta;
    /// <summary>
    /// Set on entering a base-jump start. It maps the device pose at that moment to a neutral
    /// reading, so base-jump steering is measured from how the device was held then.
    /// </summary>
    private Matrix4x4 calibrationMatrix = Matrix4x4.identity;

    /// <summary>
    /// Held-direction flags for controller steering. Swipes set them and OnControllerButtonUp
    /// clears them.
    /// </summary>
    private bool isLeftStickPressed;
    private bool isRightStickPressed;
    /// <summary>
    /// Allows at most one rocket-shoe double jump per airborne phase. It is cleared at every jump
    /// start and every landing.
    /// </summary>
    private bool isDoubleJumping;

    /// <summary>
    /// True from a spirit-of-adventure revival until the next Reset. While true it keeps autorun on
    /// and makes the next OnDeath a game over.
    /// </summary>
    private bool isSpiritOfAdventureActive;
    /// <summary>
    /// True from TurnOnBoost until the boost fade finishes in Update. Vehicle exits copy it into
    /// isAutorunEnabled.
    /// </summary>
    private bool isBoostEnabled;
    /// <summary>
    /// Set only by ResetWorldAndCharacterBeforeRescue, so that the Reset it calls keeps the
    /// existing mesh and skips the four-second input lock. Reset clears it again.
    /// </summary>
    private bool isResettingAfterRecovery;
    /// <summary>
    /// Limits the reward-video offer to one per run; Reset clears it.
    /// </summary>
    private bool usedVungleReward;
    /// <summary>
    /// Base-jump and river flags that a rescue carries across Reset, so ResetVehiclesAfterRescue
    /// can put the player back into the same section.
    /// </summary>
    private bool isInBasejump;
    private bool isInRiver;

    /// <summary>
    /// Active steering limits. Dividers, rivers, base jumps and parachute ends swap them, and Reset
    /// restores the normal set.
    /// </summary>
    private Vector2 accelerometerCenter;
    private Vector2 accelerometerMaxDelta;
    private Vector3 maxOffset;
    private float maxHorizontalOffset;

    /// <summary>
    /// While either flag is set, the left and right trigger buttons do not request the chopper.
    /// </summary>
    public bool hasParagliderAvailable;
    public bool hasSuperParagliderAvailable;

    /// <summary>
    /// Particle systems found under the magnet and boost effects in Start. The fades in Update
    /// change their size and colour.
    /// </summary>
    private ParticleSystem[] magnetParticleSystems;
    private ParticleSystem[] boostParticleSystems;

    /// <summary>
    /// The river-entry tween is rebuilt in every Reset because its drop depends on gear and
    /// character. The other two tweens never change and are built once in Awake.
    /// </summary>
    private TweenConfig enterRiverTweenConfig;
    private TweenConfig exitRiverTweenConfig;
    private TweenConfig spiritOfAdventureTweenConfig;

    //Music
    private MusicManager MusicMgr;

    //SFX Audio Sources
    private AudioSource adventurerAudioSource;
    /// <summary>
    /// Extra sources added in Awake, so that each looping sound can play and stop on its own,
    /// separately from one-shots.
    /// </summary>
    private AudioSource jetpackAudioSource;
    private AudioSource magnetAudioSource;
    private AudioSource slideAudioSource;
    private AudioSource gliderAudioSource;
    private AudioSource menuMusicAudioSource;
    private AudioSource parachuteAudioSource;
    private AudioSource riverAudioSource;
    private AudioSource minecartAudioSource;
    private AudioSource ribAudioSource;
    
    //Death Audio Source
    private AudioSource deathSource;
    
    //SFX Clips
    public AudioClip SndSfxBoostStart;
    public AudioClip SndSfxBoostEnd;
    public AudioClip SndSfxChopperStart;
    public AudioClip SndSfxChopperEnd;
    public AudioClip SndSfxChuteOpen;
    public AudioClip SndSfxChuteClose;
    public AudioClip[] SndSfxCrash;
    public AudioClip SndSfxDoubleJump;
    public AudioClip SndSfxEagle;
    public AudioClip SndSfxFlip;
    public AudioClip SndSfxGliderLoop;
    public AudioClip SndSfxGliderStart;
    public AudioClip SndSfxGliderStop;
    public AudioClip SndSfxJetpackJump;
    public AudioClip SndSfxJetpackLoop;
    public AudioClip SndSfxJetpackSlide;
    public AudioClip SndSfxLand;
    public AudioClip SndSfxMagnetStart;
    public AudioClip SndSfxMagnetLoop;
    public AudioClip SndSfxMagnetEnd;
    public AudioClip SndSfxMineCartLoop;
    public AudioClip SndSfxMineCartBreak;
    public AudioClip[] SndSfxPaddle;
    public AudioClip SndSfxSlideLoop;
    public AudioClip[] SndSfxSlide;
    public AudioClip[] SndSfxSwim;
    public AudioClip SndSfxRibLoop;
    public AudioClip SndSfxRiverEnter;
    public AudioClip SndSfxRiverExit;
    public AudioClip SndSfxRiverLoop;
    public AudioClip[] SndSfxTrip;
    public AudioClip[] SndSfxTripBear;
    public AudioClip SndSfxWind;
    //SFX Voice
    public AudioClip SndVoAwesome;
    public AudioClip SndVoBoost;
    public AudioClip[] SndVoCrash;
    public AudioClip[] SndVoCollect;
    public AudioClip[] SndVoGood;
    public AudioClip[] SndVoFall;
    public AudioClip[] SndVoHurt;
    public AudioClip[] SndVoJump;
    public AudioClip SndVoLand;
    public AudioClip SndVoSprint;
    public AudioClip[] SndVoTrip;
    public AudioClip[] SndVoTrip2;
    
    //Dictionaries
    private static Dictionary<string, int> fm;
    private static Dictionary<string, int> fn;

    /// <summary>
    /// Static events, so listeners subscribe without holding the instance. Each is raised only
    /// through its FireEvent method below.
    /// </summary>
    public static event TurnEventHandler beginTurn;
    public delegate void TurnEventHandler(InputManager.SwipeDirection direction, bool isGully);
    public static event AdventurerEventHandler beginJump;
    public static event AdventurerEventHandler beginFall;
    public static event AdventurerEventHandler beginCrash;
    public static event PlatformEventHandler enterTurnTrigger;
    public delegate void PlatformEventHandler(PlatformPiece platform);
    public static event AdventurerEventHandler enterSlideBox;
    public static event AdventurerEventHandler enterInclineStart;
    public static event InclineEventHandler exitInclineStart;
    public static event InclineEventHandler enterInclineEnd;
    public static event AdventurerEventHandler enterBaseJumpStart;
    public static event InclineEventHandler exitBaseJumpStart;
    public static event InclineEventHandler enterBaseJumpEnd;
    public static event InclineEventHandler exitBaseJumpEnd;
    public static event AdventurerEventHandler enterRiverStart;
    public static event AdventurerEventHandler exitRiverStart;
    public static event AdventurerEventHandler enterRiverEnd;
    public static event AdventurerEventHandler enterLoadingGap;
    public static event AdventurerEventHandler enterGully;
    public static event AdventurerEventHandler exitGully;
    public static event AdventurerEventHandler enterDivider;
    public static event AdventurerEventHandler exitDivider;
    public static event AdventurerEventHandler beginTrip;
    public static event AdventurerEventHandler beginEaten;
    public static event AdventurerEventHandler magnetEnabled;
    public static event AdventurerEventHandler magnetDisabled;
    public static event ParagliderEventHandler boostEnabled;
    public delegate void ParagliderEventHandler(bool isParaglider);
    public static event AdventurerEventHandler boostFading;
    public static event AdventurerEventHandler boostDisabled;
    public static event AdventurerEventHandler death;
    public static event AdventurerEventHandler spiritOfAdventureEnabled;
    public static event AdventurerEventHandler flareEnabled;
    public static event UtilityEventHandler utilityUpdated;
    public delegate void UtilityEventHandler(StoreItem.Utility utility);
    public static event MovementStateEventHandler movementStateChanged;
    public delegate void MovementStateEventHandler(MovementState newState);
    public static event PlatformEventHandler platformBroken;
    
    /// <summary>
    /// Magnet duration in seconds, indexed by the coin-magnet level. Entry 0 is 0, so a level-0
    /// magnet switches off at once; level 3 lasts 15 seconds.
    /// </summary>
    private static float[] MagnetDurations = new float[] { 0.0f, 10.0f, 12.5f, 15.0f, 20.0f, 20.0f, 22.5f, 25.0f, 27.5f, 30.0f, 30.0f };

    /// <summary>
    /// Each FireEvent method checks for null first because raising an event that has no subscribers
    /// would throw.
    /// </summary>
    public static void FireEventBeginTurn(InputManager.SwipeDirection direction, bool isGully)
    {
        if (beginTurn != null)
        {
            beginTurn(direction, isGully);
        }
    }

    public static void FireEventBeginJump()
    {
        if (beginJump != null)
        {
            beginJump();
        }
    }

    public static void FireEventBeginFall()
    {
        if (beginFall != null)
        {
            beginFall();
        }
    }

    public static void FireEventBeginCrash()
    {
        if (beginCrash != null)
        {
            beginCrash();
        }
    }

    public static void FireEventEnterTurnTrigger(PlatformPiece platform)
    {
        if (enterTurnTrigger != null)
        {
            enterTurnTrigger(platform);
        }
    }

    public static void FireEventEnterSlideBox()
    {
        if (enterSlideBox != null)
        {
            enterSlideBox();
        }
    }

    public static void FireEventEnterInclineStart()
    {
        if (enterInclineStart != null)
        {
            enterInclineStart();
        }
    }

    public static void FireEventExitInclineStart(Transform pivotTransform)
    {
        if (exitInclineStart != null)
        {
            exitInclineStart(pivotTransform);
        }
    }

    public static void FireEventEnterInclineEnd(Transform pivotTransform)
    {
        if (enterInclineEnd != null)
        {
            enterInclineEnd(pivotTransform);
        }
    }

    public static void FireEventEnterBaseJumpStart()
    {
        if (enterBaseJumpStart != null)
        {
            enterBaseJumpStart();
        }
    }

    public static void FireEventExitBaseJumpStart(Transform pivotTransform)
    {
        if (exitBaseJumpStart != null)
        {
            exitBaseJumpStart(pivotTransform);
        }
    }

    public static void FireEventEnterBaseJumpEnd(Transform pivotTransform)
    {
        if (enterBaseJumpEnd != null)
        {
            enterBaseJumpEnd(pivotTransform);
        }
    }

    public static void FireEventExitBaseJumpEnd(Transform pivotTransform)
    {
        if (exitBaseJumpEnd != null)
        {
            exitBaseJumpEnd(pivotTransform);
        }
    }

    public static void FireEventEnterRiverStart()
    {
        if (enterRiverStart != null)
        {
            enterRiverStart();
        }
    }

    public static void FireEventExitRiverStart()
    {
        if (exitRiverStart != null)
        {
            exitRiverStart();
        }
    }

    public static void FireEventEnterRiverEnd()
    {
        if (enterRiverEnd != null)
        {
            enterRiverEnd();
        }
    }

    public static void FireEventEnterLoadingGap()
    {
        if (enterLoadingGap != null)
        {
            enterLoadingGap();
        }
    }

    public static void FireEventEnterGully()
    {
        if (enterGully != null)
        {
            enterGully();
        }
    }

    public static void FireEventExitGully()
    {
        if (exitGully != null)
        {
            exitGully();
        }
    }

    public static void FireEventEnterDivider()
    {
        if (enterDivider != null)
        {
            enterDivider();
        }
    }

    public static void FireEventExitDivider()
    {
        if (exitDivider != null)
        {
            exitDivider();
        }
    }

    public static void FireEventBeginTrip()
    {
        if (beginTrip != null)
        {
            beginTrip();
        }
    }

    public static void FireEventBeginEaten()
    {
        if (beginEaten != null)
        {
            beginEaten();
        }
    }

    public static void FireEventMagnetEnabled()
    {
        if (magnetEnabled != null)
        {
            magnetEnabled();
        }
    }

    public static void FireEventMagnetDisabled()
    {
        if (magnetDisabled != null)
        {
            magnetDisabled();
        }
    }

    public static void FireEventBoostEnabled(bool isParaglider)
    {
        if (boostEnabled != null)
        {
            boostEnabled(isParaglider);
        }
    }

    public static void FireEventBoostFading()
    {
        if (boostFading != null)
        {
            boostFading();
        }
    }

    public static void FireEventBoostDisabled()
    {
        if (boostDisabled != null)
        {
            boostDisabled();
        }
    }

    public static void FireEventDeath()
    {
        if (death != null)
        {
            death();
        }
    }

    public static void FireEventSpiritOfAdventureEnabled()
    {
        if (spiritOfAdventureEnabled != null)
        {
            spiritOfAdventureEnabled();
        }
    }

    public static void FireEventFlareEnabled()
    {
        if (flareEnabled != null)
        {
            flareEnabled();
        }
    }

    public static void FireEventUtilityUpdated(StoreItem.Utility utility)
    {
        if (utilityUpdated != null)
        {
            utilityUpdated(utility);
        }
    }

    public static void FireEventMovementStateChanged(MovementState newState)
    {
        if (movementStateChanged != null)
        {
            movementStateChanged(newState);
        }
    }

    public static void FireEventPlatformBroken(PlatformPiece brokenPlatform)
    {
        if (platformBroken != null)
        {
            platformBroken(brokenPlatform);
        }
    }

    public static Adventurer Instance
    {
        get
        {
            return instance;
        }
    }

    public static Transform AdventurerTransform
    {
        get
        {
            return adventurerTransform;
        }
    }

    /// <summary>
    /// Public so other components can tell whether obstacle triggers are currently being ignored.
    /// </summary>
    public bool IsAutorunEnabled
    {
        get
        {
            return isAutorunEnabled;
        }
    }

    public bool IsSpiritOfAdventureActive
    {
        get
        {
            return isSpiritOfAdventureActive;
        }
    }

    /// <summary>
    /// Start loads this prefab from Resources by character id. Changing it affects LoadMesh only
    /// while no mesh instance exists yet.
    /// </summary>
    public GameObject AdventurerMeshPrefab
    {
        get
        {
            return adventurerMeshPrefab;
        }
        set
        {
            adventurerMeshPrefab = value;
        }
    }

    /// <summary>
    /// LoadMesh instantiates only when this is null, so clearing it makes the next full Reset build
    /// a fresh mesh.
    /// </summary>
    public AdventurerMesh CurrentAdventurerMesh
    {
        get
        {
            return adventurerMesh;
        }
        set
        {
            adventurerMesh = value;
        }
    }

    public bool IsBoostEnabled
    {
        get
        {
            return isBoostEnabled;
        }
    }

    public bool IsInBaseJump
    {
        get
        {
            return isInBasejump;
        }
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable. Keep both lists in step, so a
    /// disabled player stops reacting and re-enabling never adds a handler twice.
    /// </summary>
    void OnEnable()
    {
        InputManager.swipeDetected += OnSwipe;
        InputManager.leftTriggerPressed += OnLeftTriggerPressed;
        InputManager.rightTriggerPressed += OnRightTriggerPressed;
        PowerUp.Collected += OnPowerUpCollected;
        Chopper.StateChange += OnChopperStateChange;
        F84iCadeManager.buttonUp += OnControllerButtonUp;
        BackgroundLoader.loadingComplete += OnBackgroundLoadingComplete;
        VungleManager.keepRunningVideoWatched += OnKeepRunningVideoWatched;
        VungleManager.keepRunningTimeElapsed += OnKeepRunningTimeElapsed;
    }

    void OnDisable()
    {
        InputManager.swipeDetected -= OnSwipe;
        InputManager.leftTriggerPressed -= OnLeftTriggerPressed;
        InputManager.rightTriggerPressed -= OnRightTriggerPressed;
        PowerUp.Collected -= OnPowerUpCollected;
        Chopper.StateChange -= OnChopperStateChange;
        F84iCadeManager.buttonUp -= OnControllerButtonUp;
        BackgroundLoader.loadingComplete -= OnBackgroundLoadingComplete;
        VungleManager.keepRunningVideoWatched -= OnKeepRunningVideoWatched;
        VungleManager.keepRunningTimeElapsed -= OnKeepRunningTimeElapsed;
    }

    /// <summary>
    /// Caches components, adds one AudioSource per looping sound, then configures them.
    /// SfxLoopsSetup must come after the AddComponent calls because it writes to those sources.
    /// Both audio lookups need a scene object tagged AudioListener that carries an AudioSource and
    /// a MusicManager.
    /// </summary>
    private void Awake()
    {
        adventurerTransform = transform;
        instance = this;

        adventurerRigidbody = GetComponent<Rigidbody>();
        adventurerCollider = GetComponent<BoxCollider>();
        
        adventurerAudioSource = GetComponent<AudioSource>();
        jetpackAudioSource = gameObject.AddComponent<AudioSource>();
        magnetAudioSource = gameObject.AddComponent<AudioSource>();
        slideAudioSource = gameObject.AddComponent<AudioSource>();
        gliderAudioSource = gameObject.AddComponent<AudioSource>();
        parachuteAudioSource = gameObject.AddComponent<AudioSource>();
        riverAudioSource = gameObject.AddComponent<AudioSource>();
        minecartAudioSource = gameObject.AddComponent<AudioSource>();
        ribAudioSource = gameObject.AddComponent<AudioSource>();
        menuMusicAudioSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
        SfxLoopsSetup();
        MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();

        // The exit tween returns the mesh to local zero with a cubic ease-out. The spirit tween
        // moves the material colour to the ghost tint with alpha 0, which fades it out.
        exitRiverTweenConfig = new TweenConfig().localPosition(Vector3.zero, false, true, false).setEaseType(EaseType.CubicOut);
        spiritOfAdventureTweenConfig = new TweenConfig().materialColor(new Color(0.5529412f, 0.8862745f, 1.0f, 0.0f), MaterialColorType._Color, false).setEaseType(EaseType.Linear);
    }

    /// <summary>
    /// Caches the particle systems under the magnet and boost effects and records the magnet start
    /// sizes for the fade. It then loads the mesh prefab named after the character id; character 3,
    /// for example, loads AdventurerMesh-3. Resources.Load returns null when no such asset exists.
    /// </summary>
    void Start()
    {
        Debug.Log("Adventurer.Start()");
        magnetParticleSystems = MagnetParticleGameObject.GetComponentsInChildren<ParticleSystem>();
        boostParticleSystems = BoostParticleGameObject.GetComponentsInChildren<ParticleSystem>();

        magnetStartSizes = new float[magnetParticleSystems.Length];
        for (int i = 0; i < magnetParticleSystems.Length; ++i)
        {
            magnetStartSizes[i] = magnetParticleSystems[i].startSize;
        }
        
        int characterID = GameState.Instance.CurrentCharacter;
        string meshPrefabName = "AdventurerMesh-" + characterID;
        this.adventurerMeshPrefab = Resources.Load(meshPrefabName) as GameObject;
    }

    /// <summary>
    /// Restores the player either for a new run or, when isResettingAfterRecovery is set, for a
    /// rescue. CancelInvoke comes first, so no earlier slide, trip, crash, death or intro timer
    /// fires into the new state. Then every flag and steering limit is cleared, the mesh, props and
    /// animation states are set up, and the method ends in BeginRunning.
    /// </summary>
    public void Reset()
    {
        CancelInvoke();
        // Reactivates the whole hierarchy, including the first child that BeginCrash hides.
        gameObject.SetActiveRecursively(true);

        // Only BeginFall enables gravity. Turning it off and zeroing the velocity stops a fall
        // from carrying into the new run.
        adventurerRigidbody.useGravity = false;
        adventurerRigidbody.velocity = Vector3.zero;
        adventurerTransform.parent = null;
        adventurerTransform.position = Vector3.zero;
        adventurerTransform.rotation = Quaternion.identity;
        adventurerCollider.enabled = true;

        jumpCount = 0;
        slideCount = 0;
        isInIncline = false;
        isControllable = false;
        isUsingController = false;
        isInMiningCart = false;
        isInToboggan = false;
        isInKayak = false;
        isInRib = false;

        isInsideTurnTrigger = false;
        isInForcedFlipTrigger = false;
        isCloseToAnimal = false;
        isAutorunEnabled = false;
        magnetFadeTimer = 0;
        boostFadeTimer = 0;
        isBoostFading = false;
        isMagnetFading = false;
        controllerAcceleration = Vector3.zero;
        isLeftStickPressed = false;
        isRightStickPressed = false;
        isDoubleJumping = false;
        isSpiritOfAdventureActive = false;
        isBoostEnabled = false;
        usedVungleReward = false;

        accelerometerCenter = NormalAccelerometerCenter;
        accelerometerMaxDelta = NormalAccelerometerDelta;
        maxHorizontalOffset = MaxNormalHorizontalOffset;

        hasParagliderAvailable = false;
        hasSuperParagliderAvailable = false;

        isInBasejump = false;
        isInRiver = false;

        lowPassAcceleration = Vector3.zero;
        lowPassAccelerationDelta = 0.0f;

        int characterID = GameState.Instance.CurrentCharacter;

        // A full reset creates the mesh if needed and locks input for four seconds. A rescue reset
        // skips both, and the flag is cleared so the next call is a full reset again.
        if (!isResettingAfterRecovery)
        {
            LoadMesh();
            Invoke("OnIntroCinematicComplete", 4.0f);
        }
        isResettingAfterRecovery = false;

        // Restores the normal material and stops the material animation that the
        // spirit-of-adventure ghost look starts.
        adventurerMesh.ZennoroRenderer.material = adventurerMesh.ZennoroInitialMaterial;
        adventurerMesh.ZennoroRenderer.animation.Stop();

        if (adventurerMesh.JetpackRenderer != null)
        {
            adventurerMesh.JetpackRenderer.material = adventurerMesh.JetpackInitialMaterial;
            if (adventurerMesh.JetpackRenderer.animation != null)
            {
                adventurerMesh.JetpackRenderer.animation.Stop();
            }
        }

        if (adventurerMesh.ExtraItem != null)
        {
            adventurerMesh.ExtraItem.SetActiveRecursively(true);
        }

        currentMeshTransform = adventurerMesh.transform;

        Debug.Log("################\nGEAR0: " + GameState.Instance.GetGearAtIndex(0).ToString() + ", GEAR1:" + GameState.Instance.GetGearAtIndex(1).ToString() + "\n##################");

        // Gear visibility is reapplied on every reset because the spirit-of-adventure path hides
        // the boots and the marathon number.
        bool gearShoes = GameState.Instance.IsGearEquipped(StoreItem.Gear.RocketShoes);
        adventurerMesh.RocketBoots.SetActiveRecursively(gearShoes);
        adventurerMesh.RocketBootLeftFlames.SetActiveRecursively(false);
        adventurerMesh.RocketBootRightFlames.SetActiveRecursively(false);

        bool gearMarathon = GameState.Instance.IsGearEquipped(StoreItem.Gear.MarathonNumber);
        adventurerMesh.MarathonNumber.SetActiveRecursively(gearMarathon);

        adventurerMesh.KayakPaddle.SetActiveRecursively(false);
        SpeedLines.SetActiveRecursively(false);

        // Puts the mesh back under the player at its origin, in case a paraglider boost moved it
        // onto the glider.
        currentMeshTransform.parent = adventurerTransform;
        currentMeshTransform.localPosition = Vector3.zero;
        currentMeshTransform.localRotation = Quaternion.identity;

        MiningCart.SetActiveRecursively(false);

        // RIVER OFFSETS
        float offsetY = -0.95f;
        // Picks the river drop by priority: a rib gives -1.0, otherwise a kayak gives -0.8,
        // otherwise character 8 gives -0.75, and the default is -0.95. OnExitRiverStart tweens the
        // mesh down by this amount.
        if (GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib))
        {
            offsetY = -1.0f;
        }
        else if (GameState.Instance.IsGearEquipped(StoreItem.Gear.Kayak))
        {
            offsetY = -0.8f;
        }
        else if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
        {
            offsetY = -0.75f;
        }

        // Shows the prop of characters 3, 4 and 8. Vehicles, rivers and base jumps hide these
        // props again, and the exit paths show them.
        if (characterID == 3) // CHAD THE EXPLORER
        {
            adventurerMesh.Torch.SetActiveRecursively(true);
        }
        else if (characterID == 4) // MORGAN THE MOUNTAINEER
        {
            adventurerMesh.IceAxes[0].SetActiveRecursively(true);
            adventurerMesh.IceAxes[1].SetActiveRecursively(true);
        }
        else if (characterID == 8) // SHELDON THE SURFER
        {
            adventurerMesh.Surfboard.SetActiveRecursively(true);
        }

        enterRiverTweenConfig = new TweenConfig().localPosition(new Vector3(0.0f, offsetY, 0.0f), false, true, false).setEaseType(EaseType.CubicOut);

        SwimSplashes.SetActiveRecursively(false);
        RibSplashes.SetActiveRecursively(false);

        // Plays the parachute close clip at double normalised speed.
        ParachuteMesh.GetComponent<Animation>()["close"].normalizedSpeed = 2.0f;
        ParachuteMesh.SetActiveRecursively(false);

        // If background loading has already finished, the textures are applied here. Otherwise
        // OnBackgroundLoadingComplete applies them when loading ends, so either order works.
        if (BackgroundLoader.IsLoadingComplete)
        {
            SetParachuteTextures();
        }

        // Attach magnet to chest.
        Transform chest = currentMeshTransform.GetChild(0).Find("MAIN_CTRL/The_Rig:Rig_Tron_01:transform1/The_Rig:Rig_Tron_01:M_Spine_01/The_Rig:Rig_Tron_01:M_Spine_02");
        // The chest bone is found by a fixed path under the mesh's first child. If it is missing,
        // only a log line is written, and the effects below are then parented to the scene root.
        if (chest == null)
        {
            Debug.Log("ERROR: PLAYER RIG HAS CHANGED!");
        }
        // Both effects ride on the chest so they follow the animated body. They start hidden, and
        // magnetDisabled fires so that listeners start from the off state.
        MagnetParticleGameObject.transform.parent = chest;
        MagnetParticleGameObject.transform.localPosition = Vector3.zero;
        MagnetParticleGameObject.SetActiveRecursively(false);
        MagnetTriggerGameObject.SetActiveRecursively(false);
        magnetAudioSource.Stop();
        FireEventMagnetDisabled();

        BoostParticleGameObject.transform.parent = chest;
        BoostParticleGameObject.transform.localPosition = Vector3.zero;
        BoostParticleGameObject.SetActiveRecursively(false);

        // Run sits on layer 2, while the slide clips and the base-jump centre clip sit on layer 1.
        // Higher layers take weight first, which is why BeginSlide fades run to 0 before the
        // layer-1 slide clips show. The base-jump tilt clips share layer 2, and
        // UpdateAccelerometer sets their weights.
        adventurerAnimation = adventurerMesh.ZennoroMesh.GetComponent<Animation>();
        runAnimationState = adventurerAnimation[runString];
        runAnimationState.layer = 2;
        runAnimationState.speed = MinRunAnimationSpeed;
        adventurerAnimation[flipString].speed = 0.8f;
        tripAnimationLength = adventurerAnimation["trip"].length;

        // Character 6 never gets directional slide states. UpdateAccelerometer and the slide
        // methods make the same character check before touching them.
        if (characterID == 6) // BRED THE GLIDER
        {
            StartJetpack();
        }
        else
        {
            slideLeftAnimationState = adventurerAnimation[slideLeftString];
            slideRightAnimationState = adventurerAnimation[slideRightString];
            slideLeftAnimationState.layer = 1;
            slideRightAnimationState.layer = 1;
        }

        baseJumpLeftAnimationState = adventurerAnimation[baseJumpLeftString];
        baseJumpRightAnimationState = adventurerAnimation[baseJumpRightString];
        baseJumpForwardAnimationState = adventurerAnimation[baseJumpForwardString];
        baseJumpBackwardAnimationState = adventurerAnimation[baseJumpBackwardString];
        baseJumpCenterAnimationState = adventurerAnimation[baseJumpCenterString];
        baseJumpCenterAnimationState.layer = 1;
        baseJumpLeftAnimationState.layer = 2;
        baseJumpRightAnimationState.layer = 2;
        baseJumpForwardAnimationState.layer = 2;
        baseJumpBackwardAnimationState.layer = 2;

        //Stop the menu music
        menuMusicAudioSource.Stop();

        //Play Normal Music
        MusicMgr.Play(MusicMgr.TagSets[3]);

        //Play Sprint Sound
        var sprintRoll = UnityEngine.Random.Range(0f, 1f);
        // One roll decides the voice line. Characters other than 6 play the sprint line when the
        // roll is at most 0.10 (10%). Character 6 plays the awesome line when it is at most 0.20
        // (20%).
        if(sprintRoll <= .10f && GameState.Instance.CurrentCharacter != 6) 
        {
            AudioMgr.Instance.PlayVO(SndVoSprint);
        }
       
        else if (sprintRoll <= .20f && GameState.Instance.CurrentCharacter == 6) 
        {
            AudioMgr.Instance.PlayVO(SndVoAwesome);
        }
        
        //Turn off Gadegts
        ParagliderGameObject.SetActiveRecursively(false);
        Kayak.SetActiveRecursively(false);
        Rib.SetActiveRecursively(false);
        Toboggan.SetActiveRecursively(false);
        
        //Set AudioSource on deathPlatform to default
        if (deathSource != null)
        {
            // Re-enables the sound that SetDeathPlatformPiece muted on the platform of the
            // previous death.
            deathSource.enabled = true;
        }

        ribAudioSource.Stop();
        Debug.Log("~Rib");
       
        // Every reset ends in Running. After a rescue, ResetVehiclesAfterRescue may switch state
        // straight away.
        BeginRunning();
    }

    /// <summary>
    /// Instantiates the prefab only when no mesh exists, so repeated resets reuse the same
    /// instance. The prefab must already be loaded by Start before the first call.
    /// </summary>
    void LoadMesh()
    {
        if (adventurerMesh == null)
        {
            GameObject adventurerMeshObject = Instantiate(adventurerMeshPrefab) as GameObject;
            adventurerMeshObject.transform.parent = adventurerTransform;
            adventurerMesh = adventurerMeshObject.GetComponent<AdventurerMesh>();
        }
    }

    /// <summary>
    /// Unparents the magnet and boost effects from the chest bone so they no longer move with the
    /// mesh. Reset parents them again.
    /// </summary>
    public void DetatchObjects()
    {
        MagnetParticleGameObject.transform.parent = null;
        BoostParticleGameObject.transform.parent = null;
    }

    void OnBackgroundLoadingComplete()
    {
        SetParachuteTextures();
    }

    /// <summary>
    /// Writes the flag texture into the parachute's first shared material, which changes it for
    /// every renderer that shares the material. In a skill match the manager's flag texture is
    /// used. Otherwise CurrentFlag minus 84 indexes ParachuteTextures, so a flag value of 84
    /// selects element 0.
    /// </summary>
    void SetParachuteTextures()
    {
        Debug.Log("SetParachuteTextures");
        int flagIndex = (int)GameState.Instance.CurrentFlag - 84;
        if (F84SkillzManager.instance.inGame)
        {
            ParachuteRenderer.sharedMaterials[0].SetTexture("_MainTex", F84SkillzManager.instance.flagTexture);
        }
        else
        {
            ParachuteRenderer.sharedMaterials[0].SetTexture("_MainTex", ParachuteTextures[flagIndex]);
        }
    }

    /// <summary>
    /// Used for character 6 only. It speeds the slide-enter clip to 1.5, starts the two jetpack
    /// particle systems, and loops the jetpack sound at half volume; StopJetpack stops the
    /// particles and the sound.
    /// </summary>
    private void StartJetpack()
    {
        adventurerAnimation[slideEnterString].speed = 1.5f;

        adventurerMesh.JetpackParticleSystems[0].Play();
        adventurerMesh.JetpackParticleSystems[1].Play();

        jetpackAudioSource.clip = SndSfxJetpackLoop;
        jetpackAudioSource.loop = true;
        jetpackAudioSource.volume = 0.5f;
        jetpackAudioSource.Play();
    }

    private void StopJetpack()
    {
        adventurerMesh.JetpackParticleSystems[0].Stop();
        adventurerMesh.JetpackParticleSystems[1].Stop();

        jetpackAudioSource.Stop();
    }

    /// <summary>
    /// Invoked four seconds after a full Reset, and the only thing that ends the start-of-run input
    /// lock.
    /// </summary>
    void OnIntroCinematicComplete()
    {
        isControllable = true;
    }

    /// <summary>
    /// Each physics step first keeps the rigidbody awake, because a sleeping body can stop
    /// reporting trigger contacts. Then, unless the player is falling, crashing or dead, or
    /// timeScale is 0.5 or lower (it is 0 on the game-over and reward screens), it steers, scales
    /// the run clip to world speed and advances any jump.
    /// </summary>
    void FixedUpdate()
    {
        if (gameObject.rigidbody.IsSleeping())
        {
            gameObject.rigidbody.WakeUp();
        }

        if (movementState != MovementState.Falling &&
            movementState != MovementState.Crashing &&
            movementState != MovementState.Dead &&
            Time.timeScale > 0.5f)
        {
            if (isControllable)
            {
                UpdateAccelerometer();
            }

            // update running animation speed
            if (runAnimationState != null)
            {
                runAnimationState.speed = Mathf.Lerp(MinRunAnimationSpeed, MaxRunAnimationSpeed, GameWorld.SpeedRatio);
            }

            // UpdateJump must run after UpdateAccelerometer. Steering writes y from the vertical
            // ratio, which is zero outside base jumps, and the jump then overwrites y with its arc
            // height.
            if (movementState == MovementState.Jumping)
            {
                UpdateJump();
            }
        }
    }

    /// <summary>
    /// Advances the magnet and boost fades on frame time after TurnOffMagnet or TurnOffBoost has
    /// started them.
    /// </summary>
    void Update()
    {
        if (isMagnetFading)
        {
            // Magnet fade: t rises from 0 to past 1 over two seconds, and each start size shrinks
            // in proportion. At 1.5 s, for example, t = 0.75 and a size of 0.4 becomes 0.1. Once t
            // passes 1 the magnet objects are switched off and magnetDisabled fires.
            magnetFadeTimer += Time.deltaTime;
            float t = magnetFadeTimer / PowerUpFadeTime;
            if (t > 1.0f)
            {
                isMagnetFading = false;
                MagnetParticleGameObject.SetActiveRecursively(false);
                MagnetTriggerGameObject.SetActiveRecursively(false);
                FireEventMagnetDisabled();
            }

            for (int i = 0; i < magnetParticleSystems.Length; ++i)
            {
                float size = magnetStartSizes[i] - (t * magnetStartSizes[i]);
                magnetParticleSystems[i].startSize = size;
            }
        }

        if (isBoostFading)
        {
            boostFadeTimer += Time.deltaTime;
            float t = boostFadeTimer / PowerUpFadeTime;
            if (t > 1.0f)
            {
                // Autorun stays on while a mining cart or the spirit of adventure still needs it.
                // Otherwise the end of the boost also ends obstacle immunity.
                if (!isInMiningCart && !isSpiritOfAdventureActive)
                {
                    isAutorunEnabled = false;
                }
                isBoostEnabled = false;
                isBoostFading = false;
                BoostParticleGameObject.SetActiveRecursively(false);
                FireEventBoostDisabled();
            }

            for (int i = 0; i < boostParticleSystems.Length; ++i)
            {
                // The boost particles go from opaque red to transparent as t rises.
                boostParticleSystems[i].startColor = new Color(1.0f, 0.0f, 0.0f, 1.0f - t);
            }
        }
    }

    //
    // HANDLE ACCELEROMETER
    //

    private void UpdateAccelerometer()
    {
        // Turns the input into a lateral position (and a vertical one in base jumps) plus a small
        // yaw or roll, then sets the slide and base-jump blend weights. The order is: read tilt,
        // stick or keys; clamp each axis to centre ± delta; low-pass filter; divide by the range
        // to get ratios; scale those to world offsets.
        Vector3 acceleration = Vector3.zero;

        // The device accelerometer is used only on phones and tablets, and only until a controller
        // swipe sets isUsingController. Every other case uses the key and stick ramp below.
        if (!isUsingController &&
            (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
        {
            // iOS and Android
            acceleration = Input.acceleration;

            // If the Moga controller is connected, ignore the accelerometer and just use left nub
            if (InputManager.isMogaControllerConnected)
            {
                acceleration.x = InputManager.MogaLeftNubAxisX;
                acceleration.y = InputManager.MogaLeftNubAxisY;
            }
            else
            {
                // Sensitivity scales the raw tilt by (sensitivity + 0.5). A sensitivity of 0.5
                // gives a factor of 1.0, leaving the tilt unchanged.
                acceleration *= GameState.Instance.Sensitivity + 0.5f;
            }

            // Holding the device upside down flips both axes, so a tilt keeps the same meaning.
            if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
            {
                acceleration *= -1.0f;
            }

            // In base jumps the reading is rotated by the calibration taken at the base-jump
            // start, so the pose held at that moment reads as neutral. A connected stick replaces
            // x and y after that, with y inverted compared with the stick reading above.
            if (movementState == MovementState.BaseJumping)
            {
                Vector3 calibratedAcceleration = calibrationMatrix.MultiplyVector(acceleration);
                acceleration = calibratedAcceleration;

                // If the Moga controller is connected, ignore the accelerometer and just use left nub
                if (InputManager.isMogaControllerConnected)
                {
                    acceleration.x = InputManager.MogaLeftNubAxisX;
                    acceleration.y = -InputManager.MogaLeftNubAxisY;
                }
            }
        }
        else
        {
            // Controller ramp: each step that left or right is held moves x by 0.05, and the clamp
            // below stops it at the edge. With the normal ±0.175 range, x goes 0.05, 0.10, 0.15,
            // 0.175 over four steps. Releasing multiplies x by 0.05, so 0.175 drops to about 0.009
            // in one step. Up and down act on y the same way, but only while base jumping.
            if (isLeftStickPressed || InputManager.IsLeftKeyPressed)
            {
                controllerAcceleration.x -= 0.05f;
            }
            else if (isRightStickPressed || InputManager.IsRightKeyPressed)
            {
                controllerAcceleration.x += 0.05f;
            }
            else
            {
                controllerAcceleration.x *= 0.05f;
            }

            if (InputManager.IsUpKeyPressed && movementState == MovementState.BaseJumping)
            {
                controllerAcceleration.y += 0.05f;
            }
            else if (InputManager.IsDownKeyPressed && movementState == MovementState.BaseJumping)
            {
                controllerAcceleration.y += -0.05f;
            }
            else
            {
                controllerAcceleration.y *= 0.05f;
            }

            acceleration.x = controllerAcceleration.x;
            acceleration.y = controllerAcceleration.y;
        }

        // In a mining cart or under the parachute, steering is frozen and the filter is cleared.
        // The player sits at x = 0 and starts from zero when steering resumes.
        if (isInMiningCart || movementState == MovementState.Parachuting)
        {
            acceleration = Vector3.zero;
            lowPassAcceleration = Vector3.zero;
        }

        float accelerometerCenterX = accelerometerCenter.x;
        float accelerometerCenterY = accelerometerCenter.y;
        float accelerometerMaxDeltaX = accelerometerMaxDelta.x;

		float accelerometerMaxDeltaY = accelerometerMaxDelta.y;

        // Clamps each axis to centre ± delta. With a right divider the centre is 0.2591 and the
        // delta 0.15, so x stays between 0.1091 and 0.4091. The ratio below then runs from 0.34 to
        // 1.29 and the position from 0.69 to 2.57 units, keeping the player on the right side; the
        // left divider mirrors this.
        if (acceleration.x > (accelerometerCenterX + accelerometerMaxDeltaX))
        {
            acceleration.x = (accelerometerCenterX + accelerometerMaxDeltaX);
        }
        else if (acceleration.x < (accelerometerCenterX - accelerometerMaxDeltaX))
        {
            acceleration.x = (accelerometerCenterX - accelerometerMaxDeltaX);
        }

        if (acceleration.y > (accelerometerCenterY + accelerometerMaxDeltaY))
        {
            acceleration.y = (accelerometerCenterY + accelerometerMaxDeltaY);
        }
        else if (acceleration.y < (accelerometerCenterY - accelerometerMaxDeltaY))
        {
            acceleration.y = (accelerometerCenterY - accelerometerMaxDeltaY);
        }

        // Storing the clamped value is what stops the controller ramp from growing past the limit.
        controllerAcceleration = acceleration;

        // Perform low pass filter
        float previousHorizontalAcceleration = lowPassAcceleration.x;
        // The old filtered x was saved first because the yaw step below compares against it.
        lowPassAcceleration = Vector3.Lerp(lowPassAcceleration, acceleration, LowPassFilterFactor);

        // Convert acceleration to horizontal and vertical offset
        float horizontalRatio = 0.0f;
        // Base jumps measure from the centre and divide by the base-jump delta, so the clamp edge
        // gives ±1 and ±3 units of travel. Other states divide the raw filtered x by 0.3182, so a
        // recentred divider moves the position range rather than the ratio's zero.
        if (movementState == MovementState.BaseJumping)
        {
            float baseJumpAccelerationX = lowPassAcceleration.x - accelerometerCenter.x;
            horizontalRatio = baseJumpAccelerationX / accelerometerMaxDelta.x;
        }
        else
        {
            horizontalRatio = lowPassAcceleration.x / MaxHorizontalAccelerometerDelta;
        }

        float verticalRatio = 0.0f;
        // The vertical ratio needs a nonzero y delta, and only the base-jump setting (0.1) has
        // one. A filtered y of 0.05 then gives ratio 0.5 and a height offset of 0.75.
        if (accelerometerMaxDelta.y != 0.0f)
        {
            verticalRatio = lowPassAcceleration.y / accelerometerMaxDelta.y;
        }

        float horizontalOffset = horizontalRatio * maxHorizontalOffset;
        float verticalOffset = verticalRatio * MaxVerticalOffset;

        // Only x and y are written; z keeps its current value.
        Vector3 position = adventurerTransform.position;
        position.x = horizontalOffset;
        position.y = verticalOffset;
        adventurerTransform.position = position;

        // Set local rotation when in a boat or kayak
        float horizontalAcceleration = lowPassAcceleration.x - previousHorizontalAcceleration;
        // Yaw comes from the smoothed change of the filtered x. A change of 0.025 or more per step
        // saturates to ±1, which gives 10 degrees of yaw. In a kayak or rib it also gives an
        // opposite roll of up to 15 degrees.
        lowPassAccelerationDelta = Mathf.Lerp(lowPassAccelerationDelta, horizontalAcceleration, 0.21f);
        float normalizedHorizontalAcceleration = Mathf.Clamp(lowPassAccelerationDelta / 0.025f, -1.0f, 1.0f);
        float adventurerRotationY = normalizedHorizontalAcceleration * 10.0f;
        float adventurerRotationZ = 0.0f;
        if (isInKayak || isInRib)
        {
            adventurerRotationZ = -normalizedHorizontalAcceleration * TripFrameTime;
        }
        adventurerTransform.localRotation = Quaternion.Euler(0.0f, adventurerRotationY, adventurerRotationZ);

        // Set blend weights
        if (GameState.Instance.CurrentCharacter != 6) // BRED THE GLIDER
        {
            // Maps the ratio onto two complementary weights. Ratio 0 gives 0.5 each; ratio 0.55
            // gives right 0.775 and left 0.225.
            slideRightAnimationState.weight = 0.5f * (horizontalRatio + 1.0f);
            slideLeftAnimationState.weight = 0.5f * (-horizontalRatio + 1.0f);
        }

        // The base-jump tilt clips use twice the ratio, clamped to ±1, so they reach full weight
        // halfway to the steering limit. Ratio 0.3, for example, gives the right clip 0.6 and the
        // left clip 0. Each pair only weights the side the player leans toward.
        horizontalRatio = horizontalRatio * 2.0f;
        verticalRatio = verticalRatio * 2.0f;

        if (horizontalRatio > 1.0f)
        {
           horizontalRatio = 1.0f;
        }
        else if (horizontalRatio < -1.0f)
        {
            horizontalRatio = -1.0f;
        }

        if (verticalRatio > 1.0f)
        {
            verticalRatio = 1.0f;
        }
        else if (verticalRatio < -1.0f)
        {
            verticalRatio = -1.0f;
        }

        if (horizontalRatio > 0.0f)
        {
            baseJumpRightAnimationState.weight = horizontalRatio;
        }
        else
        {
            baseJumpRightAnimationState.weight = 0.0f;
        }

        if (horizontalRatio < 0.0f)
        {
            baseJumpLeftAnimationState.weight = -horizontalRatio;
        }
        else
        {
            baseJumpLeftAnimationState.weight = 0.0f;
        }

        if (verticalRatio > 0.0f)
        {
            baseJumpForwardAnimationState.weight = verticalRatio;
        }
        else
        {
            baseJumpForwardAnimationState.weight = 0.0f;
        }

        if (verticalRatio < 0.0f)
        {
            baseJumpBackwardAnimationState.weight = -verticalRatio;
        }
        else
        {
            baseJumpBackwardAnimationState.weight = 0.0f;
        }
    }


    //
    // HANDLE JUMP
    //

    private void UpdateJump()
    {
        // Jump arc: t = timer / 0.85 and height = 4t(1 − t), which is 0 at t = 0 and at t = 1 and
        // peaks at 1 when t = 0.5; JumpHeight scales it. At timer 0.2125, for example, t = 0.25,
        // height = 0.75 and y = 1.5.
        timer += Time.deltaTime;
        float t = timer / JumpTime;

        const float a = 4.0f;   // 4 passes through 1.0 at 0.5;
        const float b = 4.0f;   // 4 satisfies that the y coordinate equals 0 at the beginning and end of the jump

        float height = (-a * (t * t)) + (b * t);

        // Landing happens on the first step where t ≥ 1, and the buffered state decides what
        // follows. None returns to the cart or toboggan if those flags are set, otherwise to
        // running, and plays the landing sounds.
        if (height <= 0.0f)
        {
            height = 0.0f;
            switch (scheduledMovementState)
            {
                case MovementState.None:
                    if (isInMiningCart)
                    {
                        // Reattaches the player to the cart, which BeginJump detached it from.
                        adventurerTransform.parent = MiningCart.transform;
                        adventurerTransform.localRotation = Quaternion.identity;
                        adventurerTransform.localPosition = Vector3.zero;
                        movementState = MovementState.MiningCart;
                        FireEventMovementStateChanged(movementState);

                        adventurerAnimation.Stop();
                        adventurerAnimation.Play("miningcart");
                    }
                    else if (isInToboggan)
                    {
                        movementState = MovementState.Toboggan;
                        FireEventMovementStateChanged(movementState);

                        adventurerAnimation.Stop();
                        adventurerAnimation.Play("tobstand");
                    }
                    else
                    {
                        BeginRunning();
                    }

                    AudioMgr.Instance.PlayAtVolume(SndVoLand, 1.0f);
                    AudioMgr.Instance.PlayAtVolume(SndSfxLand, 1.0f);
                    break;
                case MovementState.Jumping:
                    BeginJump();
                    break;
                case MovementState.Sliding:
                    BeginSlide();
                    break;
                case MovementState.InclineSliding:
                    BeginInclineSlide();
                    break;
                case MovementState.BaseJumping:
                    BeginBaseJump();
                    break;
                case MovementState.Swimming:
                    BeginSwimming();
                    break;
                case MovementState.Kayak:
                    BeginKayak();
                    break;
                case MovementState.Rib:
                    BeginRib();
                    break;
                case MovementState.Toboggan:
                    BeginToboggan();
                    break;
            }
            // Cleared after every landing, so the next airborne phase can double jump and buffer a
            // move again.
            isDoubleJumping = false;
            scheduledMovementState = MovementState.None;
        }

        // Applied on every jump step, so y is exactly 0 on the landing step.
        Vector3 offset = adventurerTransform.position;
        offset.y = height * JumpHeight;
        adventurerTransform.position = offset;
    }

    //
    // COLLECTING
    //

    void OnTriggerEnter(Collider otherCollider)
    {
        // Dispatches on the tag of the trigger touched. Most one-shot triggers disable their own
        // collider so they cannot fire twice. Any tag without a case is treated as a turn trigger,
        // which is why Coin and Power have empty cases.
        switch (otherCollider.tag)
        {
            case "Coin":
                break;
            case "Power":
                break;
            case "Deadly":
                // Autorun and mining carts make the player immune to deadly obstacles.
                if (!isAutorunEnabled && !isInMiningCart)
                {
                    PlatformPiece platformPiece = GetPlatformPiece(otherCollider);

                    // Disable box colliders on deadly platform so to avoid extra trigger invocations
                    foreach (BoxCollider boxCollider in platformPiece.BoxColliders)
                    {
                        Debug.Log("Disabling: " + boxCollider.name);
                        boxCollider.enabled = false;
                    }

                    // A tree obstacle can be broken with a hatchet and a rock arch with a hercules
                    // charge. Either needs a charge, no zen mode, no tutorial and consumables
                    // allowed. Breaking spends one charge, plays the break sound and fires
                    // platformBroken and utilityUpdated. Without a usable charge the player
                    // crashes.
                    if (platformPiece.IsTreeObstacle && GameState.Instance.HatchetCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive && F84SkillzManager.instance.consumablesAllowed)
                    {
                        GameState.Instance.HatchetCount--;
                        AudioMgr.Instance.PlayAtVolume(SndSfxMineCartBreak, 1.0f);
                        FireEventPlatformBroken(platformPiece);
                        FireEventUtilityUpdated(StoreItem.Utility.Hatchet);
                    }
                    else if (platformPiece.IsRockArchObstacle && GameState.Instance.HerculesCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive && F84SkillzManager.instance.consumablesAllowed)
                    {
                        GameState.Instance.HerculesCount--;
                        AudioMgr.Instance.PlayAtVolume(SndSfxMineCartBreak, 1.0f);
                        FireEventPlatformBroken(platformPiece);
                        FireEventUtilityUpdated(StoreItem.Utility.Hercules);
                        GameState.Instance.TotalHerculesUsed++;

                        // Progress is uses divided by 5, capped at 1, so the third use reports
                        // 0.6. The objective is earned when the total reaches exactly 5.
                        float percent = GameState.Instance.TotalHerculesUsed / 5.0f;
                        if (percent > 1.0f)
                        {
                            percent = 1.0f;
                        }
                        F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.strengthofhercules", percent);
                        F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQIA", percent);

                        if (GameState.Instance.TotalHerculesUsed == 5)
                        {
                            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Consumables2, true);
                        }
                    }
                    else
                    {
                        // The death piece is recorded before crashing so the rescue can reorient
                        // the world from it.
                        SetDeathPlatformPiece(otherCollider);
                        BeginCrash();
                    }
                }
                break;
            case "Gap":
                // A gap disables its collider and starts a fall, which turns into a crash 0.35 s
                // later.
                if (!isAutorunEnabled && !isInMiningCart)
                {
                    SetDeathPlatformPiece(otherCollider);
                    otherCollider.enabled = false;
                    BeginFall();
                }
                break;
            case "Trip":
                // Hiking boots, autorun and mining carts all prevent trips.
                if (!isAutorunEnabled && !isInMiningCart && !GameState.Instance.IsGearEquipped(StoreItem.Gear.HikingBoots))
                {
                    otherCollider.enabled = false;
                    HandleTrip(true);
                }
                break;
            case "Slide":
                // The slide-box event fires unless a charge will break this obstacle. If the
                // player is already sliding it fires anyway.
                PlatformPiece platform = GetPlatformPiece(otherCollider);
                bool hasConsumable = (platform != null) && F84SkillzManager.instance.consumablesAllowed && ((platform.IsTreeObstacle && GameState.Instance.HatchetCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive) || (platform.IsRockArchObstacle && GameState.Instance.HerculesCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive));
                if (!isAutorunEnabled && !isInMiningCart)
                {
                    if (!hasConsumable || movementState == MovementState.Sliding)
                    {
                        FireEventEnterSlideBox();
                    }
                }
                break;
            case "Loading":
                otherCollider.enabled = false;
                FireEventEnterLoadingGap();
                break;
            case "Enter":
                // Gully entry, ignored once the player is falling, crashing or dead. In the
                // forest, with the mining-cart gear and not paragliding, the player boards a cart
                // first.
                otherCollider.enabled = false;
                if (movementState != MovementState.Falling &&
                    movementState != MovementState.Crashing &&
                    movementState != MovementState.Dead)
                {
                    if (GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Forest &&
                        movementState != MovementState.Paragliding &&
                        GameState.Instance.IsGearEquipped(StoreItem.Gear.MiningCart))
                    {
                        BeginMiningCart();
                    }
                    FireEventEnterGully();
                }
                break;
            case "Exit":
                // Gully exit. It leaves the toboggan, gives autorun back to the boost state unless
                // the spirit holds it, returns to running if the player was tobogganing, and
                // restores the props that vehicles hid.
                otherCollider.enabled = false;
                isInToboggan = false;
                if (!isSpiritOfAdventureActive)
                {
                    isAutorunEnabled = isBoostEnabled;
                }
                Toboggan.SetActiveRecursively(false);
                if (movementState == MovementState.Toboggan)
                {
                    BeginRunning();
                }

                if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
                {
                    if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
                    {
                        adventurerMesh.Torch.SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
                    {
                        StartJetpack();
                    }
                }

                isInIncline = false;
                FireEventExitGully();
                break;
            case "Start":
                // Entering an incline only marks it. The slide itself starts when the player
                // leaves this trigger, in OnTriggerExit.
                isInIncline = true;
                FireEventEnterInclineStart();
                break;
            case "End":
                // Incline end. The Connection0 child is passed to listeners as the pivot, and is
                // null if that child is missing.
                isInIncline = false;
                otherCollider.enabled = false;
                if (movementState != MovementState.Paragliding && !isInToboggan)
                {
                    BeginRunning();
                }
                Transform connection = otherCollider.transform.FindChild("Connection0");
                FireEventEnterInclineEnd(connection);
                break;
            case "DivL":
                // The left divider uses the right divider's centre negated, -0.2591.
                accelerometerCenter = DividerAccelerometerCenter;
                accelerometerCenter.x *= -1.0f;
                accelerometerMaxDelta = DividerAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                otherCollider.enabled = false;
                FireEventEnterDivider();
                break;
            case "DivR":
                accelerometerCenter = DividerAccelerometerCenter;
                accelerometerMaxDelta = DividerAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                otherCollider.enabled = false;
                FireEventEnterDivider();
                break;
            case "DivEnd":
                accelerometerCenter = NormalAccelerometerCenter;
                accelerometerMaxDelta = NormalAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                otherCollider.enabled = false;
                FireEventExitDivider();
                break;
            case "BaseStart":
                // Base-jump start forces flips and captures the calibration. It takes the rotation
                // that carries (0, 0, -1) onto the current reading and stores its inverse, so this
                // same reading later maps to (0, 0, -1) with zero x and y. A connected stick
                // replaces the reading's x and y first.
                isInForcedFlipTrigger = true;
                Vector3 acceleration = Input.acceleration;
                if (InputManager.isMogaControllerConnected)
                {
                    acceleration.x = InputManager.MogaLeftNubAxisX;
                    acceleration.y = InputManager.MogaLeftNubAxisY;
                }
                Quaternion orientation = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), acceleration);
                Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, orientation, new Vector3(1.0f, 1.0f, 1.0f));
                calibrationMatrix = matrix.inverse;

                if (GameState.Instance.IsGearEquipped(StoreItem.Gear.SquirrelSuit))
                {
					AudioMgr.Instance.PlayAtVolume(SndSfxEagle, 1.0f);
                }
                FireEventEnterBaseJumpStart();
                break;
            case "BaseEnd":
                // Base-jump end. The camera shakes at double speed, the parachute opens, and the
                // state becomes Parachuting, which freezes steering. The music changes 1.5 s later
                // and the wind loop from BeginBaseJump stops.
                cameraAnimation["CameraCrash"].speed = 2.0f;
                cameraAnimation.Play("CameraCrash");
                ParachuteMesh.SetActiveRecursively(true);
                ParachuteMesh.GetComponent<Animation>().Play("open");
                SpeedLines.SetActiveRecursively(false);
                movementState = MovementState.Parachuting;
                FireEventMovementStateChanged(movementState);
                accelerometerCenter = NormalAccelerometerCenter;
                AudioMgr.Instance.PlayAtVolume(SndSfxChuteOpen, 1.0f);
                Invoke("MusicChange", MaxVerticalOffset);
                parachuteAudioSource.Stop();
                Transform connection1 = otherCollider.transform.FindChild("Connection1");
                FireEventEnterBaseJumpEnd(connection1);
                otherCollider.enabled = false;
                isInBasejump = false;
                break;
            case "RiverStart":
                // This only plays sounds and raises the event. Swimming or the boat starts when
                // the player leaves this trigger.
                FireEventEnterRiverStart();
                AudioMgr.Instance.PlayAtVolume(SndSfxRiverEnter, 1.0f);
                riverAudioSource.Play();
                break;
            case "RiverEnd":
                // Clears all river flags, hides boats and splashes, and tweens the mesh back up
                // unless paragliding. It then restores the props and normal steering and jumps the
                // player out of the water.
                isInRiver = false;
                isInKayak = false;
                isInRib = false;
                if (movementState != MovementState.Paragliding)
                {
                    Go.to(currentMeshTransform, 0.25f, exitRiverTweenConfig);
                }
                otherCollider.enabled = false;
                Kayak.SetActiveRecursively(false);
                Rib.SetActiveRecursively(false);
                adventurerMesh.KayakPaddle.SetActiveRecursively(false);
                AudioMgr.Instance.PlayAtVolume(SndSfxRiverExit, 1.0f);
                ribAudioSource.Stop();
                riverAudioSource.Stop();
                SwimSplashes.SetActiveRecursively(false);
                RibSplashes.SetActiveRecursively(false);
                if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
                {
                    if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
                    {
                        adventurerMesh.Torch.SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
                    {
                        StartJetpack();
                    }
                    else if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
                    {
                        adventurerMesh.Surfboard.SetActiveRecursively(true);
                    }
                }
                accelerometerCenter = NormalAccelerometerCenter;
                accelerometerMaxDelta = NormalAccelerometerDelta;
                maxHorizontalOffset = MaxNormalHorizontalOffset;
                if (movementState != MovementState.Paragliding)
                {
                    BeginJump();
                }
                FireEventEnterRiverEnd();
                break;
            case "Gator":
                otherCollider.enabled = false;
                // Counts the alligators jumped; game over turns this total into achievement
                // progress.
                GameState.Instance.TotalGatorsJumped++;
                break;
            default:
                // Any other tag opens a turn window: the stored swipe is cleared and the platform
                // is announced to listeners.
                isInsideTurnTrigger = true;
                lastSwipeDirection = InputManager.SwipeDirection.None;

                PlatformPiece p = GetPlatformPiece(otherCollider);
                FireEventEnterTurnTrigger(p);
                break;
        }
    }

    void OnTriggerStay(Collider otherCollider)
    {
        // While inside a turn trigger, the turn fires once a Gully or untagged trigger's origin is
        // at negative world z and the player has swiped left or right or is on autorun. Firing
        // clears isInsideTurnTrigger, so a later exit from this trigger is not treated as a missed
        // turn.
        if (movementState != MovementState.Crashing)
        {
            string tag = otherCollider.tag;
            bool isGully = tag == "Gully";

            if (isInsideTurnTrigger)
            {
                if (isGully || tag == "Untagged")
                {
                    if (otherCollider.transform.position.z < 0.0f)
                    {
                        if (isAutorunEnabled || lastSwipeDirection == InputManager.SwipeDirection.Left || lastSwipeDirection == InputManager.SwipeDirection.Right)
                        {
                            isInsideTurnTrigger = false;
                            SetDeathPlatformPiece(otherCollider);
                            otherCollider.enabled = false;
                            FireEventBeginTurn(lastSwipeDirection, isGully);
                        }
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider otherCollider)
    {
        // Reacts on leaving incline starts, base-jump starts, river starts and turn triggers.
        // Leaving a BaseEnd or any other tag does nothing.
        string tag = otherCollider.tag;

        if (tag == "Start")
        {
            // Leaving a cart at an incline: the player is detached and reset to the origin, the
            // cart is hidden, props are restored, and autorun goes back to the boost state.
            if (isInMiningCart)
            {
                isInMiningCart = false;
                adventurerTransform.parent = null;
                adventurerTransform.rotation = Quaternion.identity;
                adventurerTransform.position = Vector3.zero;
                currentMeshTransform.localPosition = Vector3.zero;
                MiningCart.SetActiveRecursively(false);
                if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
                {
                    if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
                    {
                        adventurerMesh.Torch.SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
                    {
                        StartJetpack();
                    }

                    if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
                    {
                        adventurerMesh.Surfboard.SetActiveRecursively(true);
                    }
                }

                if (!isSpiritOfAdventureActive)
                {
                    isAutorunEnabled = isBoostEnabled;
                }
            }

            otherCollider.enabled = false;

            bool hasToboggan = GameState.Instance.IsGearEquipped(StoreItem.Gear.Toboggan);
			
            // An airborne player gets the incline slide, or the toboggan in Patagonia with
            // toboggan gear, buffered for landing; on the ground it starts now. Paragliding and an
            // active toboggan skip both.
            if (movementState == MovementState.Jumping && !isInToboggan)
            {
                if(hasToboggan && GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Patagonia)
                {
                    scheduledMovementState = MovementState.Toboggan;
                }
                else
                {
                    scheduledMovementState = MovementState.InclineSliding;
                }
            }
            else if (movementState != MovementState.Paragliding && !isInToboggan)
            {
                if (hasToboggan && GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Patagonia)
                {
                    BeginToboggan();
                }
                else
                {
                    BeginInclineSlide();
                }
            }
            Transform connection1 = otherCollider.transform.FindChild("Connection1");
            FireEventExitInclineStart(connection1);
        }
        else if (tag == "BaseStart")
        {
            // Base-jump start exit. It starts or buffers the base jump, leaves any toboggan, hides
            // the torch or ice axes and keeps the jetpack running for character 6. A full garbage
            // collection is forced at the end.
            OnExitBaseJumpStart(otherCollider);
            isInToboggan = false;
            if (!isSpiritOfAdventureActive)
            {
                isAutorunEnabled = isBoostEnabled;
            }
            Toboggan.SetActiveRecursively(false);
            if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
            {
                adventurerMesh.Torch.SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
            {
                adventurerMesh.IceAxes[0].SetActiveRecursively(false);
                adventurerMesh.IceAxes[1].SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
            {
                StartJetpack();
            }
            Transform connection1 = otherCollider.transform.FindChild("Connection1");
            FireEventExitBaseJumpStart(connection1);
            System.GC.Collect();
        }
        else if (tag != "BaseEnd")
        {
            if (tag == "RiverStart")
            {
                // Jumps into the water unless already jumping or paragliding, so OnExitRiverStart
                // buffers the vehicle for landing. Props and the jetpack are then put away.
                otherCollider.enabled = false;
                if (movementState != MovementState.Paragliding && movementState != MovementState.Jumping)
                {
                    BeginJump();
                }
                OnExitRiverStart();
                FireEventExitRiverStart();

                if (movementState != MovementState.Paragliding)
                {
                    if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
                    {
                        adventurerMesh.Torch.SetActiveRecursively(false);
                    }
                    else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
                    {
                        adventurerMesh.IceAxes[0].SetActiveRecursively(false);
                        adventurerMesh.IceAxes[1].SetActiveRecursively(false);
                    }
                    else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
                    {
                        StopJetpack();
                    }
                }
            }
            else if (tag == "Untagged" || tag == "Gully")
            {
                // Leaving a turn trigger: a stored left or right swipe, or autorun, still turns.
                // Otherwise, missing a gully turn crashes and missing any other turn falls. The
                // trigger and the turn state are cleared either way.
                if (isInsideTurnTrigger)
                {
                    if (lastSwipeDirection == InputManager.SwipeDirection.Left || lastSwipeDirection == InputManager.SwipeDirection.Right || isAutorunEnabled)
                    {
                        bool isGully = (tag == "Gully");
                        FireEventBeginTurn(lastSwipeDirection, isGully);
                    }
                    else if (tag == "Gully")
                    {
                        SetDeathPlatformPiece(otherCollider);
                        BeginCrash();
                    }
                    else
                    {
                        SetDeathPlatformPiece(otherCollider);
                        BeginFall();
                    }
                }
                otherCollider.enabled = false;
                isInsideTurnTrigger = false;
                lastSwipeDirection = InputManager.SwipeDirection.None;
            }
        }
    }

    /// <summary>
    /// Enters river mode. It lowers the mesh by the river drop and drops any mining cart, which
    /// plays its falling clip and is hidden with a break sound one second later. It switches to
    /// river steering, where the full ±0.3182 range gives ±2 units, and starts a rib, kayak or
    /// swimming by gear priority, buffered if airborne. ResetVehiclesAfterRescue also calls it to
    /// put a rescued player back in the water.
    /// </summary>
    private void OnExitRiverStart()
    {
        isInRiver = true;
        if (movementState != MovementState.Paragliding)
        {
            Go.to(currentMeshTransform, 0.25f, enterRiverTweenConfig);
        }
        if (isInMiningCart)
        {
            isInMiningCart = false;
            adventurerTransform.parent = null;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.position = Vector3.zero;
            currentMeshTransform.position = Vector3.zero;
            Invoke("HideMiningCart", 1.0f);
            MiningCart.GetComponent<Animation>().Play("MiningCart-Falling");
            if (movementState != MovementState.Paragliding && !isSpiritOfAdventureActive)
            {
                if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
                {
                    adventurerMesh.Torch.SetActiveRecursively(true);
                }
                else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
                {
                    adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                    adventurerMesh.IceAxes[1].SetActiveRecursively(true);
                }
                else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
                {
                    StartJetpack();
                }
                else if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
                {
                    adventurerMesh.Surfboard.SetActiveRecursively(true);
                }
            }

            if (!isSpiritOfAdventureActive)
            {
                isAutorunEnabled = isBoostEnabled;
            }
        }

        accelerometerCenter = RiverAccelerometerCenter;
        accelerometerMaxDelta = RiverAccelerometerDelta;
        maxHorizontalOffset = MaxNormalHorizontalOffset;

        bool isRib = GameState.Instance.IsGearEquipped(StoreItem.Gear.Rib);
        bool isKayak = GameState.Instance.IsGearEquipped(StoreItem.Gear.Kayak);
        
        if (movementState == MovementState.Jumping)
        {
            if (isRib)
            {
                scheduledMovementState = MovementState.Rib;
            }
            else if (isKayak)
            {
                scheduledMovementState = MovementState.Kayak;
            }
            else
            {
                scheduledMovementState = MovementState.Swimming;
            }
        }
        else if (movementState != MovementState.Paragliding)
        {
            if (isRib)
            {
                BeginRib();
            }
            else if (isKayak)
            {
                BeginKayak();
            }
            else
            {
                BeginSwimming();
            }
        }
    }

    //
    // SPECIAL MOVEMENT STATES
    //

    public void EndParachuting()
    {
        // Restores normal steering and the torch or ice axes (unless the spirit is active) and
        // runs unless paragliding. The parachute closes now and is hidden 0.5 s later.
        Debug.Log("EndParachuting");
        currentMeshTransform.localRotation = Quaternion.identity;
        accelerometerCenter = NormalAccelerometerCenter;
        accelerometerMaxDelta = NormalAccelerometerDelta;
        maxHorizontalOffset = MaxNormalHorizontalOffset;

        if (!isSpiritOfAdventureActive)
        {
            if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
            {
                adventurerMesh.Torch.SetActiveRecursively(true);
            }
            else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
            {
                adventurerMesh.IceAxes[0].SetActiveRecursively(true);
                adventurerMesh.IceAxes[1].SetActiveRecursively(true);
            }
        }

        if (movementState != MovementState.Paragliding)
        {
            adventurerAnimation.Stop();
            BeginRunning();
        }

        Invoke("HideParachute", 0.5f);
        ParachuteMesh.GetComponent<Animation>().Play("close");
    }

    /// <summary>
    /// Invoked one second after a cart drops into a river, so the falling clip can play before the
    /// cart disappears.
    /// </summary>
    void HideMiningCart()
    {
        MiningCart.SetActiveRecursively(false);
        minecartAudioSource.Stop();
        AudioMgr.Instance.PlayAtVolume(SndSfxMineCartBreak, 1.0f);
    }

    void HideParachute()
    {
        ParachuteMesh.SetActiveRecursively(false);
        AudioMgr.Instance.PlayAtVolume(SndSfxChuteClose, 1.0f);
    }

    /// <summary>
    /// Marks the base jump and ends forced flips. An airborne player has the base jump buffered for
    /// landing; others start it now unless paragliding.
    /// </summary>
    public void OnExitBaseJumpStart(Collider otherCollider)
    {
        isInBasejump = true;
        isInForcedFlipTrigger = false;
        otherCollider.enabled = false;

        if (movementState == MovementState.Jumping)
        {
            scheduledMovementState = MovementState.BaseJumping;
        }
        else if (movementState != MovementState.Paragliding)
        {
            BeginBaseJump();
        }
    }

    //
    // HANDLE INPUT
    //
    private void OnSwipe(InputManager.SwipeDirection direction, bool isController)
    {
        // Swipes drive the state machine only when the player is controllable and in Running,
        // Jumping, Sliding, MiningCart or Toboggan. Inside a turn trigger the stored direction is
        // overwritten until it becomes left or right. During incline slides, paragliding, base
        // jumps and swimming, controller left and right swipes set the held-stick flags instead.
        if (isController)
        {
            isUsingController = true;
        }

        if (isControllable && (movementState == MovementState.Running || movementState == MovementState.Jumping || movementState == MovementState.Sliding || movementState == MovementState.MiningCart || movementState == MovementState.Toboggan))
        {
            switch (direction)
            {
                case InputManager.SwipeDirection.Up:
                    OnUpDesired();
                    break;
                case InputManager.SwipeDirection.Down:
                    OnDownDesired();
                    break;
                case InputManager.SwipeDirection.Left:
                    OnLeftDesired();
                    break;
                case InputManager.SwipeDirection.Right:
                    OnRightDesired();
                    break;
            }

            if (isInsideTurnTrigger)
            {
                if (lastSwipeDirection != InputManager.SwipeDirection.Left && lastSwipeDirection != InputManager.SwipeDirection.Right)
                {
                    lastSwipeDirection = direction;
                }
            }
        }

        if (isUsingController && isControllable)
        {
            if (movementState == MovementState.InclineSliding || movementState == MovementState.Paragliding || movementState == MovementState.BaseJumping || movementState == MovementState.Swimming)
            {
                switch (direction)
                {
                    case InputManager.SwipeDirection.Left:
                        isLeftStickPressed = true;
                        isRightStickPressed = false;
                        break;
                    case InputManager.SwipeDirection.Right:
                        isLeftStickPressed = false;
                        isRightStickPressed = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Spends the best head start available: a mega boost paraglides for 33.33 s, a super boost for
    /// 13.33 s, and otherwise the chopper is requested. The boost buttons are hidden in every case.
    /// </summary>
    private void OnSpaceKeyPressed()
    {
        if (FacebookGameplayPanel.Instance.IsMegaBoostAvailableNow)
        {
            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperHeadStart, true);
            float duration = 33.333332f;
            Instance.TurnOnBoost(duration, true, true);
        }
        else if (FacebookGameplayPanel.Instance.IsSuperBoostAvailableNow)
        {
            GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.HeadStart, true);
            float duration = 13.333333f;
            Instance.TurnOnBoost(duration, true, false);
        }
        else
        {
            chopper.RequestChopper();
        }
        FacebookGameplayPanel.Instance.HideBoostButtons();
    }

    /// <summary>
    /// The trigger buttons request the chopper unless a paraglider head start is on offer.
    /// </summary>
    private void OnLeftTriggerPressed()
    {
        if (hasParagliderAvailable || hasSuperParagliderAvailable)
        {
            return;
        }
        chopper.RequestChopper();
    }

    private void OnRightTriggerPressed()
    {
        if (hasParagliderAvailable || hasSuperParagliderAvailable)
        {
            return;
        }
        chopper.RequestChopper();
    }

    /// <summary>
    /// Jumps from the ground states; a toboggan can only jump off an incline. In the air past the
    /// apex (timer &gt; 0.425) with nothing buffered, rocket shoes give a double jump, otherwise a
    /// jump is buffered for landing.
    /// </summary>
    private void OnUpDesired()
    {
        if (movementState == MovementState.Running || movementState == MovementState.Sliding || movementState == MovementState.MiningCart || (movementState == MovementState.Toboggan && !isInIncline))
        {
            BeginJump();
        }
        else if (movementState == MovementState.Jumping && scheduledMovementState == MovementState.None && timer > 0.425f && !isDoubleJumping)
        {
            if (GameState.Instance.IsGearEquipped(StoreItem.Gear.RocketShoes))
            {
                isDoubleJumping = true;
                // Mirrors the timer about the apex, so the arc restarts upward from the same
                // height. Timer 0.6 becomes 0.25: t goes from 0.706 to 0.294, and both give height
                // 0.83. The jump clip jumps to the matching normalised time, and the boot flames
                // show for 0.25 s.
                timer = JumpTime - timer;
                AudioMgr.Instance.PlayAtVolume(SndSfxDoubleJump, 1.0f);
                adventurerAnimation.Stop();
                adventurerAnimation[jumpString].normalizedTime = timer / JumpTime;
                adventurerAnimation.Play(jumpString);

                GameState.Instance.DoubleJumpCount++;
                adventurerMesh.RocketBootLeftFlames.SetActiveRecursively(true);
                adventurerMesh.RocketBootRightFlames.SetActiveRecursively(true);
                Invoke("TurnOffRocketBootFlames", 0.25f);
            }
            else
            {
                scheduledMovementState = MovementState.Jumping;
            }
        }
    }

    /// <summary>
    /// Slides from Running or Sliding. In the air past the apex, and not in a cart or toboggan, a
    /// slide is buffered for landing.
    /// </summary>
    private void OnDownDesired()
    {
        if (movementState == MovementState.Running || movementState == MovementState.Sliding)
        {
            BeginSlide();
        }
        else if (movementState == MovementState.Jumping && scheduledMovementState == MovementState.None && timer > 0.425f && !isInMiningCart && !isInToboggan)
        {
            scheduledMovementState = MovementState.Sliding;
        }
    }

    private void OnLeftDesired()
    {
        // Only controller swipes set the steering flags here; touch swipes left and right leave
        // them alone.
        if (isUsingController)
        {
            isLeftStickPressed = true;
            isRightStickPressed = false;
        }
    }

    private void OnRightDesired()
    {
        if (isUsingController)
        {
            isLeftStickPressed = false;
            isRightStickPressed = true;
        }
    }

    
    //
    // HANDLE TRIP
    //

    private void HandleTrip(bool isCollision)
    {
        // A trip only counts outside turn triggers, inclines and autorun. The first trip opens a
        // 15 s window that OnAnimalGone closes; a second trip inside it becomes a crash with
        // beginEaten. The Trip trigger calls this with isCollision true; with false, the player
        // must also be running.
        if (!isInsideTurnTrigger)
        {
            if (isCollision || movementState == MovementState.Running)
            {
                if (!isInIncline && !isAutorunEnabled)
                {
                    if (isCloseToAnimal)
                    {
                        BeginTripCrash();
                        FireEventBeginEaten();
                    }
                    else
                    {
                        isCloseToAnimal = true;
                        Invoke("OnAnimalGone", TripFrameTime);

                        BeginTrip();
                        FireEventBeginTrip();
                    }
                }
            }
        }
    }

    private void OnAnimalGone()
    {
        isCloseToAnimal = false;
    }

    //
    // SWITCH MOVEMENT STATES
    //

    private void BeginRunning()
    {
        // Back to the standing collider and the run clip, crossfaded over 0.25 s with every other
        // clip stopped, and the slide loop stops.
        movementState = MovementState.Running;
        FireEventMovementStateChanged(movementState);
        adventurerAnimation.CrossFade(runString, 0.25f, PlayMode.StopAll);
        adventurerCollider.center = NormalColliderCenter;
        adventurerCollider.size = NormalColliderSize;
        slideAudioSource.Stop();
    }

    /// <summary>
    /// Counts the jump, restores the standing collider, cancels any slide timer and restarts the
    /// arc at timer 0.
    /// </summary>
    private void BeginJump()
    {
        jumpCount++;
        adventurerCollider.center = NormalColliderCenter;
        adventurerCollider.size = NormalColliderSize;
        CancelInvoke("OnSlidingComplete");

        movementState = MovementState.Jumping;
        FireEventMovementStateChanged(movementState);
        timer = 0.0f;
        isDoubleJumping = false;

        adventurerAnimation.Stop();

        // Random.Range(0, 100) returns 0 to 99, so values 71 to 99 (29%), or a forced-flip
        // trigger, play the flip clip.
        int roll = UnityEngine.Random.Range(0, 100);
        if (roll > 70 || isInForcedFlipTrigger)
        {
            adventurerAnimation.Play(flipString);
            AudioMgr.Instance.PlayAtVolume(SndSfxFlip, 1.0f);
        }
        else
        {
            adventurerAnimation.Play(jumpString);
        }

        AudioMgr.Instance.PlayAtVolume(SndVoJump, 1.0f);
        if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
        {
            AudioMgr.Instance.PlayAtVolume(SndSfxJetpackJump, 1.0f);
        }
        // A player in a cart is detached at the origin; UpdateJump reattaches it on landing if the
        // cart flag is still set.
        if (isInMiningCart)
        {
            adventurerTransform.parent = null;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.position = Vector3.zero;
        }
        FireEventBeginJump();
    }

    void TurnOffRocketBootFlames()
    {
        adventurerMesh.RocketBootLeftFlames.SetActiveRecursively(false);
        adventurerMesh.RocketBootRightFlames.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shrinks the collider. Only a new slide, not a repeat while sliding, is counted, fades run to
    /// 0 over 0.25 s and blends in the slide clips. A repeat restarts the 1 s timer, which extends
    /// the slide.
    /// </summary>
    private void BeginSlide()
    {
        adventurerCollider.center = SlidingColliderCenter;
        adventurerCollider.size = SlidingColliderSize;

        if (movementState != MovementState.Sliding)
        {
            slideCount++;
            adventurerAnimation.Blend(runString, 0.0f, 0.25f);
            if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
            {
                adventurerAnimation.Blend(slideEnterString);
                adventurerAnimation.Blend(slideString);
                AudioMgr.Instance.PlayAtVolume(SndSfxJetpackSlide, 1.0f);
            }
            else
            {
                adventurerAnimation.Blend(slideRightString);
                adventurerAnimation.Blend(slideLeftString);
                AudioMgr.Instance.PlayAtVolume(SndSfxSlide, 1.0f);
            }
        }

        movementState = MovementState.Sliding;
        FireEventMovementStateChanged(movementState);
        timer = 0.0f;
        CancelInvoke("OnSlidingComplete");
        Invoke("OnSlidingComplete", SlideTime);
    }

    /// <summary>
    /// Like BeginSlide but with no end timer: it lasts until the incline End or Exit trigger
    /// changes the state. Coming from Sliding keeps the clips already playing.
    /// </summary>
    public void BeginInclineSlide()
    {
        CancelInvoke("OnSlidingComplete");

        adventurerCollider.center = SlidingColliderCenter;
        adventurerCollider.size = SlidingColliderSize;

        if (movementState != MovementState.InclineSliding && movementState != MovementState.Sliding)
        {
            adventurerAnimation.Blend(runString, 0.0f, 0.25f);
            if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
            {
                adventurerAnimation.Blend(slideString);
            }
            else
            {
                adventurerAnimation.Blend(slideRightString);
                adventurerAnimation.Blend(slideLeftString);
                AudioMgr.Instance.PlayAtVolume(SndSfxSlide, 1.0f);
                slideAudioSource.Play();
            }
        }

        movementState = MovementState.InclineSliding;
        FireEventMovementStateChanged(movementState);
        timer = 0.0f;
    }

    /// <summary>
    /// Clears the filtered y so vertical steering starts level, and switches to base-jump steering
    /// (±3 units sideways). It plays the centre clip and adds the four tilt clips at weight 0 for
    /// UpdateAccelerometer to drive. Speed lines appear 0.25 s later.
    /// </summary>
    public void BeginBaseJump()
    {
        CancelInvoke("OnSlidingComplete");

        isInBasejump = true;
        lowPassAcceleration.y = 0.0f;
        accelerometerCenter = BaseJumpAccelerometerCenter;
        accelerometerMaxDelta = BaseJumpAccelerometerDelta;
        maxHorizontalOffset = MaxBaseJumpHorizontalOffset;

        adventurerAnimation.Play(baseJumpCenterString, PlayMode.StopAll);
        adventurerAnimation.Blend(baseJumpLeftString, 0.0f);
        adventurerAnimation.Blend(baseJumpRightString, 0.0f);
        adventurerAnimation.Blend(baseJumpForwardString, 0.0f);
        adventurerAnimation.Blend(baseJumpBackwardString, 0.0f);
        movementState = MovementState.BaseJumping;
        FireEventMovementStateChanged(movementState);
        parachuteAudioSource.Play();
        timer = 0.0f;
        Invoke("ShowSpeedLines", 0.25f);
    }

    public void ShowSpeedLines()
    {
        SpeedLines.SetActiveRecursively(true);
    }

    /// <summary>
    /// Boards the cart: autorun on, props hidden, the player parented to the cart at its origin,
    /// and the mesh raised 0.28. While isInMiningCart is set, steering is frozen and deadly, gap,
    /// trip and slide triggers are ignored.
    /// </summary>
    public void BeginMiningCart()
    {
        isInMiningCart = true;
        MiningCart.SetActiveRecursively(true);
        MiningCart.GetComponent<Animation>().Play("MiningCart-Idle");
        if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
        {
            adventurerMesh.Surfboard.SetActiveRecursively(false);
        }

        movementState = MovementState.MiningCart;
        FireEventMovementStateChanged(movementState);
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        adventurerAnimation.Stop();
        adventurerAnimation.Play("miningcart");
        isAutorunEnabled = true;
        minecartAudioSource.Play();
        HideItems();
        adventurerTransform.parent = MiningCart.transform;
        adventurerTransform.localRotation = Quaternion.identity;
        adventurerTransform.localPosition = Vector3.zero;
        currentMeshTransform.localPosition = new Vector3(0.0f, 0.28f, 0.0f);
    }

    /// <summary>
    /// Starts tobogganing with autorun on; the gully Exit or a base-jump start ends it.
    /// </summary>
    public void BeginToboggan()
    {
        isInToboggan = true;
        isAutorunEnabled = true;
        Toboggan.SetActiveRecursively(true);
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        adventurerAnimation.Stop();
        adventurerAnimation.Play("tobstand");

        movementState = MovementState.Toboggan;
        FireEventMovementStateChanged(movementState);
        HideItems();
    }

    /// <summary>
    /// Hides the prop of characters 3 and 4 and stops the jetpack of character 6; exit paths show
    /// them again.
    /// </summary>
    private void HideItems()
    {
        if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
        {
            adventurerMesh.Torch.SetActiveRecursively(false);
        }
        else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
        {
            adventurerMesh.IceAxes[0].SetActiveRecursively(false);
            adventurerMesh.IceAxes[1].SetActiveRecursively(false);
        }
        else if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
        {
            StopJetpack();
        }
    }

    /// <summary>
    /// Kayak state. The kayak and paddle show and the surfboard of character 8 hides; the paddle
    /// splash methods only act while isInKayak is set.
    /// </summary>
    public void BeginKayak()
    {
        isInKayak = true;
        movementState = MovementState.Kayak;
        FireEventMovementStateChanged(movementState);
        adventurerAnimation.Stop();
        adventurerAnimation.Play("kayak");
        Kayak.SetActiveRecursively(true);
        if (movementState != MovementState.Paragliding)
        {
            adventurerMesh.KayakPaddle.SetActiveRecursively(true);
        }
        if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
        {
            adventurerMesh.Surfboard.SetActiveRecursively(false);
        }
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        HideItems();
    }

    /// <summary>
    /// Rib state with the engine loop and splashes, which RiverEnd stops.
    /// </summary>
    public void BeginRib()
    {
        isInRib = true;
        movementState = MovementState.Rib;
        FireEventMovementStateChanged(movementState);
        adventurerAnimation.Stop();
        adventurerAnimation.Play("boatstraight");
        Rib.SetActiveRecursively(true);
        ribAudioSource.Play();
        RibSplashes.SetActiveRecursively(true);

        if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
        {
            adventurerMesh.Surfboard.SetActiveRecursively(false);
        }

        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        HideItems();
    }

    /// <summary>
    /// Swimming has no vehicle flag, so only the state and the splashes mark it.
    /// </summary>
    public void BeginSwimming()
    {
        CancelInvoke("OnSlidingComplete");

        adventurerAnimation.Stop();
        adventurerAnimation.Blend("swim");
        AudioMgr.Instance.PlayAtVolume(SndSfxSlide, 1.0f);
        SwimSplashes.SetActiveRecursively(true);
        movementState = MovementState.Swimming;
        FireEventMovementStateChanged(movementState);
        timer = 0;
    }

    /// <summary>
    /// Cancels the slide and trip timers and turns on gravity so the body drops. The cart is
    /// hidden, and a crash follows 0.35 s later.
    /// </summary>
    public void BeginFall()
    {
        CancelInvoke("OnSlidingComplete");
        CancelInvoke("OnTrippingComplete");

        movementState = MovementState.Falling;
        FireEventMovementStateChanged(movementState);
        adventurerRigidbody.useGravity = true;
        adventurerAnimation.CrossFade("fall", 0.25f, PlayMode.StopAll);
        MiningCart.SetActiveRecursively(false);
        Invoke("BeginCrash", 0.35f);
        AudioMgr.Instance.PlayAtVolume(SndVoFall, 1.0f);
        FireEventBeginFall();
    }

    /// <summary>
    /// Freezes the run clip, hides the player's first child and shakes the camera, then calls
    /// OnDeath one second later. BeginFall and the spirit-of-adventure timer also invoke it by
    /// name.
    /// </summary>
    public void BeginCrash()
    {
        CancelInvoke("OnSlidingComplete");
        CancelInvoke("OnTrippingComplete");

        movementState = MovementState.Crashing;
        FireEventMovementStateChanged(movementState);
        runAnimationState.speed = 0.0f;
        adventurerTransform.GetChild(0).gameObject.SetActiveRecursively(false);
        cameraAnimation["CameraCrash"].speed = 1.0f;
        cameraAnimation.Play("CameraCrash");
        Invoke("OnDeath", 1.0f);
        AudioMgr.Instance.PlayAtVolume(SndSfxCrash, 1.0f);
        AudioMgr.Instance.PlayAtVolume(SndVoHurt, 1.0f);
        FireEventBeginCrash();
    }

    /// <summary>
    /// Stops only the run clip, so other layers keep playing. OnTrippingComplete runs after the
    /// trip clip's length.
    /// </summary>
    private void BeginTrip()
    {
        CancelInvoke("OnSlidingComplete");

        adventurerAnimation.Stop(runString);
        adventurerAnimation.Play("trip");
        movementState = MovementState.Tripping;
        FireEventMovementStateChanged(movementState);
        cameraAnimation["CameraCrash"].speed = 2.0f;
        cameraAnimation.Play("CameraCrash");
        Invoke("OnTrippingComplete", tripAnimationLength);
        AudioMgr.Instance.PlayAtVolume(SndSfxTripBear, 1.0f);
        AudioMgr.Instance.PlayVO(SndVoTrip2);
    }

    /// <summary>
    /// Crash after a second trip. Unlike BeginCrash it keeps the mesh visible, and it takes the
    /// nearest platform as the death piece because no trigger supplied one.
    /// </summary>
    private void BeginTripCrash()
    {
        CancelInvoke("OnSlidingComplete");
        CancelInvoke("OnTrippingComplete");

        movementState = MovementState.Crashing;
        FireEventMovementStateChanged(movementState);
        runAnimationState.speed = 0.0f;
        cameraAnimation["CameraCrash"].speed = 1.0f;
        cameraAnimation.Play("CameraCrash");

        deathPlatformPiece = GameWorld.Instance.GetNearestPlatformToPlayer();
        FireEventBeginEaten();
        Invoke("OnDeath", 1.0f);
        AudioMgr.Instance.PlayAtVolume(SndSfxCrash, 1.0f);
        AudioMgr.Instance.PlayAtVolume(SndVoHurt, 1.0f);
    }

    /// <summary>
    /// Ends a swipe slide after SlideTime and returns to running.
    /// </summary>
    private void OnSlidingComplete()
    {
        adventurerCollider.center = NormalColliderCenter;
        adventurerCollider.size = NormalColliderSize;
        BeginRunning();
        slideAudioSource.Stop();
    }

    /// <summary>
    /// Resumes an incline slide if the trip happened on an incline, otherwise running.
    /// </summary>
    private void OnTrippingComplete()
    {
        if (isInIncline)
        {
            BeginInclineSlide();
        }
        else
        {
            BeginRunning();
        }
    }

    //
    // Handle death trigger
    //

    private void SetDeathPlatformPiece(Collider otherCollider)
    {
        // Records the piece and mutes the first AudioSource found on it or its children; Reset
        // re-enables that source.
        deathPlatformPiece = GetPlatformPiece(otherCollider);
        
        //Check if AudioSource is a Component of score trigger (aka player jumped over a chasm)
        deathSource = deathPlatformPiece.GetComponentInChildren<AudioSource>();
        
        if (deathSource != null)
        {
            deathSource.enabled = false;
        }
    }
   
    /// <summary>
    /// Decides what follows a crash, in this order: a chopper rescue when the chopper is flying
    /// over, in zen mode, or on a flare save; then a spirit-of-adventure revival if one is owned;
    /// then a one-time reward-video offer; then game over. None of the first three apply while the
    /// spirit is active, so a crash during it ends the run.
    /// </summary>
    private void OnDeath()
    {
        // The flare saves on 25 of the 100 values Random.Range(0, 100) can return, and only with
        // flare gear.
        bool isFlareSave = GameState.Instance.IsGearEquipped(StoreItem.Gear.Flare) && UnityEngine.Random.Range(0, 100) < 25;

        if (!isSpiritOfAdventureActive && (chopper.CurrentChopperState == Chopper.ChopperState.FlyingOver || GameState.Instance.ZenModeActive || isFlareSave))
        {
            // Reorients the world, hangs the player from the chopper's hang point with collisions
            // off, and sets Dead. OnChopperStateChange restores control when the chopper refuels.
            ResetWorldAndCharacterBeforeRescue();
            runAnimationState.speed = 0.0f;
            adventurerTransform.parent = chopper.transform;
            adventurerTransform.localPosition = chopper.HangTransform.localPosition;
            adventurerTransform.localRotation = Quaternion.identity;
            adventurerCollider.enabled = false;
            adventurerAnimation.Stop();
            adventurerAnimation.Play("ropehang");
            chopper.BeginRescue();
            AudioMgr.Instance.PlayAtVolume(SndSfxChopperEnd, 1.0f);
            
            FireEventDeath();
            movementState = MovementState.Dead;
            FireEventMovementStateChanged(movementState);

            if (isFlareSave)
            {
                FireEventFlareEnabled();
            }
        }
        else if (!isSpiritOfAdventureActive && GameState.Instance.SpiritOfAdventureCount > 0 && !GameState.Instance.ZenModeActive && !GameState.Instance.IsTutorialActive && F84SkillzManager.instance.consumablesAllowed)
        {
            // Spends one charge and resets in place with collisions, control and autorun on. The
            // ghost material, tinted light blue, replaces the normal one and gear is hidden. The
            // tint fades from 10 s over 5 s, and BeginCrash runs at 15 s, which then ends the run
            // because the spirit is still marked active.
            Debug.Log("Starting Spirit of Adventure");
            GameState.Instance.SpiritOfAdventureCount--;
            FireEventUtilityUpdated(StoreItem.Utility.SpiritOfAdventure);
            ResetWorldAndCharacterBeforeRescue();
            adventurerTransform.parent = null;
            adventurerTransform.position = Vector3.zero;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            adventurerCollider.enabled = true;
            isControllable = true;
            isAutorunEnabled = true;
            isSpiritOfAdventureActive = true;

            adventurerMesh.ZennoroRenderer.material = GhostMaterial;
            adventurerMesh.ZennoroRenderer.animation.Play();
            if (adventurerMesh.JetpackRenderer != null)
            {
                adventurerMesh.JetpackRenderer.material = GhostMaterial;
                if (adventurerMesh.JetpackRenderer.animation != null)
                {
                    adventurerMesh.JetpackRenderer.animation.Play();
                }
            }

            ResetVehiclesAfterRescue();
            FireEventSpiritOfAdventureEnabled();

            if (GameState.Instance.CurrentCharacter == 3) // CHAD THE EXPLORER
            {
                adventurerMesh.Torch.SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 4) // MORGAN THE MOUNTAINEER
            {
                adventurerMesh.IceAxes[0].SetActiveRecursively(false);
                adventurerMesh.IceAxes[1].SetActiveRecursively(false);
            }
            else if (GameState.Instance.CurrentCharacter == 8) // SHELDON THE SURFER
            {
                adventurerMesh.Surfboard.SetActiveRecursively(false);
            }
            adventurerMesh.RocketBoots.SetActiveRecursively(false);
            adventurerMesh.MarathonNumber.SetActiveRecursively(false);
            adventurerMesh.ZennoroRenderer.material.color = new Color(0.5529412f, 0.8862745f, 1.0f, 1.0f);
            if (adventurerMesh.JetpackRenderer != null)
            {
                adventurerMesh.JetpackRenderer.material.color = new Color(0.5529412f, 0.8862745f, 1.0f, 1.0f);
            }
            if (adventurerMesh.ExtraItem != null)
            {
                adventurerMesh.ExtraItem.SetActiveRecursively(false);
            }

            Invoke("BeginSpiritFade", 10.0f);
            Invoke("BeginCrash", TripFrameTime);
        }
        else if (!GameState.Instance.IsTutorialActive && !F84SkillzManager.instance.inGame && !GameState.Instance.ZenModeActive && !usedVungleReward && VungleManager.instance.hasAvailableRewards() && F84Vungle.isAdAvailable() && !isSpiritOfAdventureActive)
        {
            // Pauses the game with timeScale 0 and shows the offer. OnKeepRunningVideoWatched or
            // OnKeepRunningTimeElapsed resumes it.
            Time.timeScale = 0.0f;
            VungleManager.instance.DisplayKeepRunningNotification();
            usedVungleReward = true;
        }
        else
        {
            // Game over. It stops the loops, adds this run's jumps and slides to the totals, and
            // reports each progress fraction capped at 1; 250 total jumps, for example, report
            // 0.5. Objectives are earned once the totals reach their thresholds. Then death and
            // game over fire and the state becomes Dead.
            Debug.Log("GAME OVER");
            Time.timeScale = 0.0f;

            GameState gameState = GameState.Instance;

            //Stop SFX Loops
            SfxLoopsStop();
            Debug.Log("SFX Loops Stop");
            
            gameState.TotalJumps += jumpCount;
            gameState.TotalSlides += slideCount;

            float percent = gameState.TotalJumps / 500.0f;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.Jump", percent);
            F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQGQ", percent);
            if (gameState.TotalJumps >= Adventurer.JumpCountObjective)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.Jump, true);
            }

            percent = gameState.TotalSlides / 500.0f;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.Slide", percent);
            F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQGg", percent);
            if (gameState.TotalSlides >= Adventurer.SlideCountObjective)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.Slide, true);
            }

            percent = gameState.DoubleJumpCount / 100.0f;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.superairgrylls", percent);
            F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQIg", percent);
            if (gameState.DoubleJumpCount >= Adventurer.DoubleJumpCountObjective1)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.DoubleJump1, true);
            }

            percent = gameState.DoubleJumpCount / 500.0f;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.extremeairgrylls", percent);
            F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQIw", percent);
            if (gameState.DoubleJumpCount >= Adventurer.DoubleJumpCountObjective2)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.DoubleJump2, true);
            }

            percent = gameState.TotalGatorsJumped / 100.0f;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.aligatorjump", percent);
            F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQJA", percent);
            if (gameState.TotalGatorsJumped >= AlligatorJumpCountObjective1)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.AlligatorJump1, true);
            }

            percent = gameState.TotalGatorsJumped / 500.0f;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.superaligatorjump", percent);
            F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQJQ", percent);
            if (gameState.TotalGatorsJumped >= AlligatorJumpCountObjective2)
            {
                gameState.SetIsObjectiveEarned(GameState.SaveKey.AlligatorJump2, true);
            }

            FireEventDeath();
            GameState.FireEventGameOver();
            movementState = MovementState.Dead;
            FireEventMovementStateChanged(movementState);
        }
    }

    /// <summary>
    /// Offer declined or timed out: time resumes and OnDeath runs again. The one-offer flag is now
    /// set, so unless a rescue or revival applies, the run ends.
    /// </summary>
    private void OnKeepRunningTimeElapsed()
    {
        Debug.Log("Adventurer::OnKeepRunningTimeElapsed");
        Time.timeScale = 1.0f;
        OnDeath();
    }

    /// <summary>
    /// Video watched: the same hang-from-chopper rescue as the first OnDeath branch, and the offer
    /// is used up.
    /// </summary>
    private void OnKeepRunningVideoWatched()
    {
        Time.timeScale = 1.0f;
        ResetWorldAndCharacterBeforeRescue();
        runAnimationState.speed = 0.0f;
        adventurerTransform.parent = chopper.transform;
        adventurerTransform.localPosition = chopper.HangTransform.localPosition;
        adventurerTransform.localRotation = Quaternion.identity;
        adventurerCollider.enabled = false;
        adventurerAnimation.Stop();
        adventurerAnimation.Play("ropehang");
        chopper.BeginRescue();
        AudioMgr.Instance.PlayAtVolume(SndSfxChopperEnd, 1.0f);

        FireEventDeath();
        movementState = MovementState.Dead;
        FireEventMovementStateChanged(movementState);

        usedVungleReward = true;
    }

    /// <summary>
    /// Tweens the ghost materials to the same tint with alpha 0 over 5 s.
    /// </summary>
    private void BeginSpiritFade()
    {
        Debug.Log("BeginSpiritFade");
        Go.to(adventurerMesh.ZennoroRenderer.material, 5.0f, spiritOfAdventureTweenConfig);
        if (adventurerMesh.JetpackRenderer != null)
        {
            Go.to(adventurerMesh.JetpackRenderer.material, 5.0f, spiritOfAdventureTweenConfig);
        }
    }

    //
    // CHOPPER RESCUE
    //

    private void OnChopperStateChange(Chopper.ChopperState newState)
    {
        // Runs when the chopper starts refuelling after a rescue. It reports the rescue
        // achievement for the chopper type, clears the magnet and drops the player at the origin
        // with collisions and control back. A one-second boost follows, and its fade adds two more
        // seconds of autorun before obstacles count again. ResetVehiclesAfterRescue then picks the
        // state.
        if (newState == Chopper.ChopperState.RefuelingAfterRescue)
        {
            if (chopper.IsSuperChopper) // SUPER CHOPPER
            {
                F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.rescuedagain", 1.0f);
                F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQIQ", 1.0f);
                GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.SuperResurrect, true);
            }
            else
            {
                F84GameCenterBinding.ReportAchievement("com.f84games.survivalrun.Resurrect", 1.0f);
                F84GooglePlayGameServices.ReportAchievement("CgkIv7L8yf8bEAIQHA", 1.0f);
                GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Resurrect, true);
            }

            MagnetParticleGameObject.SetActiveRecursively(false);
            MagnetTriggerGameObject.SetActiveRecursively(false);
            adventurerTransform.parent = null;
            adventurerTransform.position = Vector3.zero;
            adventurerTransform.rotation = Quaternion.identity;
            adventurerTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            adventurerCollider.enabled = true;
            isControllable = true;
            TurnOnBoost(1.0f, false, false);
            adventurerAnimation.Stop();
            runAnimationState.speed = 1.0f;
            AudioMgr.Instance.PlayAtVolume(SndSfxChopperStart, 1.0f);
            ResetVehiclesAfterRescue();
        }
    }

    /// <summary>
    /// Reorients the world to the next safe piece after the death piece, then runs a rescue Reset.
    /// The counters and the incline, base-jump, river and controller flags are kept across it, so
    /// the run's stats survive and ResetVehiclesAfterRescue knows where the player was. The cart
    /// flag is not kept.
    /// </summary>
    private void ResetWorldAndCharacterBeforeRescue()
    {
        GameWorld.Instance.OrientWorldToNextSafePiece(deathPlatformPiece);
        int jumpCountStore = jumpCount;
        int slideCountStore = slideCount;
        bool isInInclineStore = isInIncline;
        bool isUsingControllerStore = isUsingController;
        bool isInBasejumpStore = isInBasejump;
        bool isInRiverStore = isInRiver;

        Adventurer.MovementState movementStateStore = movementState;

        isResettingAfterRecovery = true;
        Reset();

        jumpCount = jumpCountStore;
        slideCount = slideCountStore;
        isInIncline = isInInclineStore;
        isInBasejump = isInBasejumpStore;
        isInRiver = isInRiverStore;
        isUsingController = isUsingControllerStore;
    }

    /// <summary>
    /// Picks the state to resume; the first match wins. On an incline, a toboggan (Patagonia with
    /// the gear) or an incline slide. In a river, river entry with props hidden. In the forest with
    /// cart gear, a cart when still carting or when the death piece has an EnterCollider child. In
    /// a base jump or on a BaseStart piece, a base jump. Otherwise running.
    /// </summary>
    private void ResetVehiclesAfterRescue()
    {
        if (isInIncline)
        {
            if (GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Patagonia && GameState.Instance.IsGearEquipped(StoreItem.Gear.Toboggan))
            {
                BeginToboggan();
            }
            else
            {
                BeginInclineSlide();
            }
        }
        else if (isInRiver)
        {
            OnExitRiverStart();
            HideItems();
        }
        else if (GameWorld.Instance.EnvironmentBeingDisplayed == GameWorld.Environment.Forest &&
                    GameState.Instance.IsGearEquipped(StoreItem.Gear.MiningCart) &&
                    ((isInMiningCart && movementState != MovementState.Paragliding) || deathPlatformPiece.transform.FindChild("EnterCollider") != null)
        )
        {
            BeginMiningCart();
        }
        else if (isInBasejump || deathPlatformPiece.tag == "BaseStart")
        {
            adventurerAnimation.Stop();
            BeginBaseJump();
        }
        else
        {
            BeginRunning();
        }
    }

    /// <summary>
    /// Plays a praise line on about half of calls (roll ≥ 0.5).
    /// </summary>
    public void OnGoodVo()
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll >= .5f)
        {
            AudioMgr.Instance.PlayVO(SndVoGood);
        }
    }

    //
    // POWER-UPS
    //

    private void OnPowerUpCollected(PowerUp.Type type)
    {
        // Magnet: shows the effect, cancels any pending switch-off and fade and restores full
        // particle sizes, so a second magnet restarts the whole duration from MagnetDurations.
        // Boost: lasts (180 + 60 × level) / 60 = 3 + level seconds, which is 5 s at level 2. A
        // golden grub adds one grub, or two under the premium flag outside a match. Any other type
        // only plays the collect voice.
        if (type == PowerUp.Type.CoinMagnet)
        {
            MagnetParticleGameObject.SetActiveRecursively(true);
            MagnetTriggerGameObject.SetActiveRecursively(true);
            // reset particle system
            CancelInvoke("TurnOffMagnet");
            isMagnetFading = false;
            for (int i = 0; i < magnetParticleSystems.Length; ++i)
            {
                magnetParticleSystems[i].startSize = magnetStartSizes[i];
            }
            float duration = MagnetDurations[F84SkillzManager.instance.CoinMagnetLevel];
            Invoke("TurnOffMagnet", duration);
            AudioMgr.Instance.PlayAtVolume(SndSfxMagnetStart, 1.0f);
            magnetAudioSource.Play();
            FireEventMagnetEnabled();
        }
        else if (type == PowerUp.Type.Boost)
        {
            int boosterLevel = F84SkillzManager.instance.BoostLevel;
            float duration = (180f + (60f * boosterLevel)) / 60.0f;
            TurnOnBoost(duration, false, false);
            var roll = UnityEngine.Random.Range(0f, 1f);
            if(roll >= .5f) 
            {
                AudioMgr.Instance.PlayVO(SndVoBoost);
            }
        }
        else if (type == PowerUp.Type.GoldenGrub)
        {
            GameState.Instance.GrubCount += GameState.Instance.PremiumCounterfeit && !F84SkillzManager.instance.inGame ? 2 : 1;
            AudioMgr.Instance.PlayVO(SndVoCollect);
        }
        else if (type != PowerUp.Type.Boost)
        {
            AudioMgr.Instance.PlayVO(SndVoCollect);
        }
    }

    //
    // SPECIAL ITEMS
    //

    public void TurnOnBoost(float duration, bool isParaglider, bool isMegaBoost)
    {
        // Enables boost and autorun and restarts the switch-off timer, so a new boost replaces the
        // time left rather than adding to it. Paraglider boosts spend a head start, mega or
        // normal, enlarge the collider, and move and reparent the mesh onto the glider seat.
        // Normal boosts show white boost particles.
        isBoostEnabled = true;
        isAutorunEnabled = true;
        isBoostFading = false;
        CancelInvoke("TurnOffBoost");
        CancelInvoke("OnSlidingComplete");
        Invoke("TurnOffBoost", duration);
        cameraAnimation["CameraCrash"].speed = 1.5f;
        cameraAnimation.Play("CameraCrash");
        if (isParaglider)
        {
            if (isMegaBoost)
            {
                GameState.Instance.SuperHeadStartCount--;
            }
            else
            {
                GameState.Instance.HeadStartCount--;
            }

            movementState = MovementState.Paragliding;
            FireEventMovementStateChanged(movementState);
            adventurerAnimation.Stop();
            adventurerAnimation.Play("sit");
            adventurerTransform.position = Vector3.zero;
            adventurerCollider.center = ParagliderColliderCenter;
            adventurerCollider.size = ParagliderColliderSize;
            ParagliderGameObject.SetActiveRecursively(true);
            ParagliderGameObject.transform.position = Vector3.zero;
            ParagliderGameObject.transform.rotation = Quaternion.identity;
            currentMeshTransform.position = ParagliderSitTransform.position;
            currentMeshTransform.parent = ParagliderGameObject.transform;
            AudioMgr.Instance.PlayAtVolume(SndSfxGliderStart, 1.0f);
            gliderAudioSource.Play();

            if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
            {
                StopJetpack();
            }
        }
        else
        {
            BoostParticleGameObject.SetActiveRecursively(true);
            for (int i = 0; i < boostParticleSystems.Length; ++i)
            {
                boostParticleSystems[i].startColor = Color.white;
            }
            AudioMgr.Instance.PlayAtVolume(SndSfxBoostStart, 1.0f);
        }
        FireEventBoostEnabled(isParaglider);
    }

    /// <summary>
    /// Starts the two-second magnet fade in Update and stops the magnet loop.
    /// </summary>
    private void TurnOffMagnet()
    {
        isMagnetFading = true;
        magnetFadeTimer = 0.0f;
        AudioMgr.Instance.PlayAtVolume(SndSfxMagnetEnd, 1.0f);
        magnetAudioSource.Stop();
    }

    /// <summary>
    /// Starts the two-second fade; autorun ends only when Update finishes it. A paraglider is taken
    /// apart here: the mesh goes back under the player, the state is set to None, and
    /// ResetVehiclesAfterRescue picks the state to land in.
    /// </summary>
    private void TurnOffBoost()
    {
        isBoostFading = true;
        boostFadeTimer = 0.0f;

        if (movementState == MovementState.Paragliding)
        {
            currentMeshTransform.parent = adventurerTransform;
            ParagliderGameObject.SetActiveRecursively(false);
            currentMeshTransform.localPosition = Vector3.zero;
            currentMeshTransform.localRotation = Quaternion.identity;
            currentMeshTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            if (GameState.Instance.CurrentCharacter == 6) // BRED THE GLIDER
            {
                StartJetpack();
            }
            AudioMgr.Instance.PlayAtVolume(SndSfxGliderStop, 1.0f);
            gliderAudioSource.Stop();
            BoostParticleGameObject.SetActiveRecursively(true);
            for (int i = 0; i < boostParticleSystems.Length; ++i)
            {
                boostParticleSystems[i].startColor = Color.white;
            }
            adventurerAnimation.Stop("sit");
            movementState = MovementState.None;
            FireEventMovementStateChanged(movementState);
            ResetVehiclesAfterRescue();
        }
        AudioMgr.Instance.PlayAtVolume(SndSfxBoostEnd, 1.0f);
        FireEventBoostFading();
    }

    /// <summary>
    /// Assigns each looping clip to its own source, with play-on-awake off and looping on. Slide,
    /// river and rib play at half volume, and the river loop is pitched down to 0.6.
    /// </summary>
    private void SfxLoopsSetup()
    {   
        magnetAudioSource.clip      = SndSfxMagnetLoop;
        slideAudioSource.clip       = SndSfxSlideLoop;
        gliderAudioSource.clip      = SndSfxGliderLoop;
        parachuteAudioSource.clip   = SndSfxWind;
        riverAudioSource.clip       = SndSfxRiverLoop;
        minecartAudioSource.clip    = SndSfxMineCartLoop;
        ribAudioSource.clip         = SndSfxRibLoop;
        
        magnetAudioSource.playOnAwake   = false;
        slideAudioSource.playOnAwake    = false;
        gliderAudioSource.playOnAwake   = false;
        parachuteAudioSource.playOnAwake= false;
        riverAudioSource.playOnAwake    = false;
        minecartAudioSource.playOnAwake = false;
        ribAudioSource.playOnAwake      = false;
        
        magnetAudioSource.loop      = true;
        slideAudioSource.loop       = true;
        gliderAudioSource.loop      = true;
        parachuteAudioSource.loop   = true;
        riverAudioSource.loop       = true;
        minecartAudioSource.loop    = true;
        ribAudioSource.loop         = true;
        
        slideAudioSource.volume = .5f;
        riverAudioSource.volume = .5f;
        riverAudioSource.pitch = .6f;
        ribAudioSource.volume = .5f;
    }
    
    /// <summary>
    /// Stops every looping source at game over.
    /// </summary>
    private void SfxLoopsStop()
    {
        magnetAudioSource.Stop();
        slideAudioSource.Stop();
        gliderAudioSource.Stop();
        jetpackAudioSource.Stop();
        parachuteAudioSource.Stop();
        riverAudioSource.Stop();
        minecartAudioSource.Stop();
        ribAudioSource.Stop();
    }
    
    /// <summary>
    /// Chooses the music tag set from the displayed environment's name; Forest and Patagonia share
    /// index 3, the set Reset plays. Names without a case leave the music as it is. It is invoked
    /// by name 1.5 s after a base-jump end.
    /// </summary>
    private void MusicChange()
    {
        Debug.Log(GameWorld.Instance.EnvironmentBeingDisplayed.ToString());
        
        switch (GameWorld.Instance.EnvironmentBeingDisplayed.ToString())
        {
            case "Forest":
            {
                MusicMgr.Play(MusicMgr.TagSets[3]);
                break;
            }
            
            case "Sahara":
            {
                MusicMgr.Play(MusicMgr.TagSets[1]);
                break;
            }
            
            case "Jungle":
            {
                MusicMgr.Play(MusicMgr.TagSets[0]);
                break;
            }
            
            case "Patagonia":
            {
                MusicMgr.Play(MusicMgr.TagSets[3]);
                break;
            }
            
            case "Swamp":
            {
                MusicMgr.Play(MusicMgr.TagSets[2]);
                break;
            }
        }
    }

    /// <summary>
    /// Releasing one of the three W states clears the left flag, and one of the three D states
    /// clears the right flag, which lets the ramp in UpdateAccelerometer decay.
    /// </summary>
    private void OnControllerButtonUp(F84iCadeManager.iCadeState buttonValue)
    {
        if (buttonValue == F84iCadeManager.iCadeState.W ||
            buttonValue == F84iCadeManager.iCadeState.WX ||
            buttonValue == F84iCadeManager.iCadeState.WY)
        {
            isLeftStickPressed = false;
        }
        else if (buttonValue == F84iCadeManager.iCadeState.D ||
            buttonValue == F84iCadeManager.iCadeState.DX ||
            buttonValue == F84iCadeManager.iCadeState.DY)
        {
            isRightStickPressed = false;
        }
    }
    
    /// <summary>
    /// Looks for the piece script on the collider, then on its parent. When neither has one, it
    /// logs the collider's name and returns null.
    /// </summary>
    private PlatformPiece GetPlatformPiece(Collider otherCollider)
    {        
        PlatformPiece piece = otherCollider.GetComponent<PlatformPiece>();
        if (piece == null)
        {
            piece = otherCollider.transform.parent.GetComponent<PlatformPiece>(); // retrieve platform piece from parent if no platform script found
        }
        
        if (piece == null)
        {
            Debug.Log(otherCollider.name);
        }

        return piece;
    }

    //kayak particles
    public void OnLeftPaddleSplash()
    {
        // Paddle splashes play only while in a kayak; public so other components can trigger them.
        if (isInKayak)
        {
            PaddleSplashLeft.Play();
        }
    }

    public void OnRightPaddleSplash()
    {
        if (isInKayak)
        {
            PaddleSplashRight.Play();
        }
    }
}
