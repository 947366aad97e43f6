/*
 * Drives a companion bird that trails the Adventurer, easing toward a target point each physics
 * step and banking its mesh toward that point. Static Adventurer and Chopper events switch what
 * the target is: its height above the player, sideways sine wandering and its width, flying off
 * when the player dies, and a brief dive when its collider is triggered during a base-jump glide.
 * Reset is raised by GameState.StartNewGame and restores every flag, then shows the bird only if
 * the squirrel suit is equipped.
 */
using UnityEngine;

public class Eagle : MonoBehaviour
{
  #region Constants

  const float NormalHeight = 1.75f;
  const float SlideHeight = 0.1f;
  const float EagleCoinHeight = 1.0f;
  const float OffscreenHeight = 6f;
  const float NormalWanderingDistance = 0.75f;
  const float GullyWanderingDistance = 0.25f;

  #endregion

  #region Inspector Variables

  public AudioClip SndSfxEagle;

  #endregion

  #region Member Variables

  Animation eagleAnimation;
  Transform eagleTransform;
  Transform meshTransform;
  Vector3 position;
  float rotation;
  float targetHeight;
  float targetHorizontalOffset;
  float targetX = 1f;
  bool isAttachedToPlayer;
  bool isChasingCoin;
  bool isWandering = true;
  float wanderingDistance = NormalWanderingDistance;
  Collider eagleCollider;

  #endregion

  #region Unity Functions

  /// <summary>
  /// Each subscription here is removed in OnDisable, so a disabled bird no longer reacts to player
  /// events.
  /// </summary>
  void OnEnable ()
  {
    Adventurer.enterSlideBox += OnEnterSlideBox;
    Adventurer.beginCrash += OnPlayerDying;
    Adventurer.beginEaten += OnPlayerDying;
    Adventurer.beginFall += OnPlayerDying;
    Adventurer.exitBaseJumpStart += OnExitBaseJumpStart;
    Adventurer.enterBaseJumpEnd += OnEnterBaseJumpEnd;
    Adventurer.enterDivider += OnEnterDivider;
    Adventurer.exitDivider += OnExitDivider;
    Adventurer.enterGully += OnEnterGully;
    Adventurer.enterRiverEnd += OnEnterGully;
    Adventurer.enterRiverStart += OnExitGully;
    Adventurer.exitGully += OnExitGully;
    Adventurer.enterBaseJumpStart += OnExitGully;
    Chopper.StateChange += OnChopperStateChange;
  }

  void OnDisable ()
  {
    Adventurer.enterSlideBox -= OnEnterSlideBox;
    Adventurer.beginCrash -= OnPlayerDying;
    Adventurer.beginEaten -= OnPlayerDying;
    Adventurer.beginFall -= OnPlayerDying;
    Adventurer.exitBaseJumpStart -= OnExitBaseJumpStart;
    Adventurer.enterBaseJumpEnd -= OnEnterBaseJumpEnd;
    Adventurer.enterDivider -= OnEnterDivider;
    Adventurer.exitDivider -= OnExitDivider;
    Adventurer.enterGully -= OnEnterGully;
    Adventurer.enterRiverEnd -= OnEnterGully;
    Adventurer.enterRiverStart -= OnExitGully;
    Adventurer.exitGully -= OnExitGully;
    Adventurer.enterBaseJumpStart -= OnExitGully;
    Chopper.StateChange -= OnChopperStateChange;
  }

  void Awake()
  {
    // Subscribed in Awake rather than OnEnable, and never removed in OnDisable, so Reset still
    // runs while the object is inactive and can re-activate it.
    GameState.StartNewGame += Reset;
  }

  void Start()
  {
    eagleAnimation = GetComponentInChildren<Animation>();
    eagleTransform = transform;
    eagleCollider = GetComponentInChildren<Collider>();
    // The first child is the mesh: it takes the banking roll, while the root transform takes the
    // glide pitch.
    meshTransform = eagleTransform.GetChild(0);
  }

  void Reset ()
  {
    // Stops the repeating FlipTargetX and any pending slide, dive or return timers before
    // restarting them.
    CancelInvoke();

    bool isActive = GameState.Instance.IsGearEquipped(StoreItem.Gear.SquirrelSuit) == true;
    gameObject.SetActiveRecursively(isActive);
    if (isActive) {
      AudioMgr.Instance.PlayAtVolume(SndSfxEagle, 1f);
    }

    eagleAnimation.Play("fly");

    targetHeight = NormalHeight;

    Vector3 position = Adventurer.AdventurerTransform.position;
    targetX = -0.5f;
    position.x = targetX;
    position.y += targetHeight;
    position.z -= 1.25f;
    this.position = position;
    // The bird starts at absolute height 6 and descends to player height plus 1.75 through the
    // easing in FixedUpdate.
    this.position.y = OffscreenHeight;
    transform.position = this.position;
    transform.rotation = Quaternion.identity;
    rotation = 0.0f;

    isAttachedToPlayer = true;
    isChasingCoin = false;
    eagleCollider.enabled = false;
    isWandering = true;
    wanderingDistance = NormalWanderingDistance;

    Invoke("FlipTargetX", 2f);
  }

  void FixedUpdate ()
  {
    Vector3 target = Adventurer.AdventurerTransform.position;

    if (isWandering) {
      // Wandering example: amplitude 0.75 normally, 0.25 in a gully, so x swings that far either
      // side of the player.
      target.x += wanderingDistance * Mathf.Sin(3.0f * Time.timeSinceLevelLoad);
    }
    target.z = -1.25f;
    if (isAttachedToPlayer) {
      target.y += targetHeight;
    }
    else if (isChasingCoin) {
      // While diving, the target's x is replaced outright, so any wander offset is discarded.
      target.x = targetHorizontalOffset;
      target.y = EagleCoinHeight;
      target.z = 5f;
    }
    else {
      // Detached and not diving, targetHeight is an absolute height, so after OnPlayerDying the
      // bird climbs to 6.
      target.y = targetHeight;
    }
    // Closes 10% of the remaining gap each step, giving an eased approach.
    position = Vector3.Lerp(position, target, SlideHeight);
    transform.position = position;

    // Example: a 0.5 gap clamps to 0.5, is negated to -0.5 and gives a -15 degree roll target,
    // capped at ±30 degrees.
    float horSpd = ( target.x - position.x ) / EagleCoinHeight;
    if( horSpd > 1.0f) {
      horSpd = 1.0f;
    }
    else if( horSpd < -1.0f) {
      horSpd = -1.0f;
    }
    horSpd *= -1.0f;
    float targetRot = horSpd * 30f;
    rotation = Mathf.Lerp(rotation, targetRot, 0.2f);
    meshTransform.localRotation = Quaternion.Euler(0f, 0f, rotation);
  }

  void FlipTargetX ()
  {
    if (!isChasingCoin) {
      targetX *= -1f;
    }
    // Reschedules itself, so it repeats every 2 seconds until CancelInvoke in Reset.
    Invoke("FlipTargetX", 2f);
  }

  #endregion

  #region Event Handlers

  void OnEnterSlideBox ()
  {
    targetHeight = SlideHeight;
    // The low height lasts 0.5 seconds unless OnPlayerDying cancels the restore.
    Invoke("OnExitSlideBox", 0.5f);
  }

  void OnExitSlideBox ()
  {
    targetHeight = NormalHeight;
  }

  void OnPlayerDying ()
  {
    isAttachedToPlayer = false;
    targetHeight = OffscreenHeight;
    // Cancelled so a pending restore cannot pull targetHeight back down from the off-screen
    // height.
    CancelInvoke("OnExitSlideBox");
  }

  void OnChopperStateChange (Chopper.ChopperState newState)
  {
    if (newState == Chopper.ChopperState.RefuelingAfterRescue) {
      Reset();
      if (Adventurer.Instance.IsInBaseJump) {
        // Re-applies the glide setup that Reset undid; the handler does not read its argument.
        OnExitBaseJumpStart(null);
      }
    }
  }

  #endregion

  void OnExitBaseJumpStart (Transform pivotTransform)
  {
    // The collider is enabled only between base-jump start and end, so triggers fire only during
    // the glide.
    eagleCollider.enabled = true;
    transform.rotation = Quaternion.Euler(-30.0f, 0.0f, 0.0f);
    eagleAnimation.Play("glide");
  }

  void OnEnterBaseJumpEnd (Transform pivotTransform)
  {
    eagleCollider.enabled = false;
    transform.rotation = Quaternion.identity;
    eagleAnimation.Play("fly");
  }

  void OnTriggerEnter (Collider otherCollider)
  {
    AudioMgr.Instance.PlayAtVolume(SndSfxEagle, 1f);
    isAttachedToPlayer = false;
    isChasingCoin = true;
    // Dives 5 units toward the side the other collider is on, at height 1 and z 5, for 0.5
    // seconds.
    targetHorizontalOffset = otherCollider.transform.position.x > 0f ? 5f : -5f;
    eagleAnimation.CrossFade("dive", SlideHeight);
    Invoke("ReturnHome", 0.5f);
  }

  void ReturnHome ()
  {
    isAttachedToPlayer = true;
    isChasingCoin = false;
    eagleAnimation.CrossFade("glide", 0.3f);
  }

  void OnEnterDivider ()
  {
    isWandering = false;
  }

  void OnExitDivider ()
  {
    isWandering = true;
  }

  void OnEnterGully ()
  {
    wanderingDistance = GullyWanderingDistance;
  }

  void OnExitGully ()
  {
    wanderingDistance = NormalWanderingDistance;
  }
}
