/*
 * Marks a pickup that, when an Adventurer enters its trigger, raises the static collected event
 * and plays its sound. When a Magnet enters its trigger instead, it flies toward the adventurer on
 * each physics step. Awake caches the hover state, transform and collider. Start reads
 * Adventurer.AdventurerTransform, which must be set by then. OnEnable clears the magnet flag so a
 * reused object starts still.
 */
using System;
using UnityEngine;

public class Collectible : MonoBehaviour {
  public delegate void CollectibleEventHandler (GameObject collectibleGameObject);

  public enum Type {
    Yellow = 0,
    Red,
    Blue
  }

  public Type CollectibleType;
  public AudioClip SndCollect;
  public Animation HoverAnimation;
  public bool IsMagnetized;
  public Transform CacheTransform;
  public Collider CollectibleCollider;
  public AnimationState HoverAnimationState;

  private Transform adventurerTransform;
  private Transform coinTransform;

  #region Event Functions

  public static event CollectibleEventHandler collected;

  public static void FireEventCollected (GameObject collectibleGameObject)
  {
    // Invoking a delegate with no subscribers would throw, so the event is raised only when
    // someone listens.
    if (null != collected) {
      collected(collectibleGameObject);
    }
  }

  #endregion

  #region Unity Functions

  void Awake ()
  {
    HoverAnimationState = HoverAnimation["CollectibleHover"];
    coinTransform = transform;
    CollectibleCollider = collider;
  }

  void Start()
  {
    adventurerTransform = Adventurer.AdventurerTransform;
  }

  void OnEnable()
  {
    IsMagnetized = false;
  }

  void OnTriggerEnter (Collider otherCollider)
  {
    if (null != otherCollider.GetComponent<Adventurer>()) {
      FireEventCollected(gameObject);
      AudioMgr.Instance.PlayAtVolume(SndCollect, 0.5f);
    } else if (null != otherCollider.GetComponent<Magnet>()) {
      IsMagnetized = true;
      CollectibleCollider.enabled = true;
      transform.parent = CacheTransform;
    }
  }

  void FixedUpdate()
  {
    if (IsMagnetized)
    {
      Vector3 startPosition = coinTransform.position;
      Vector3 targetPosition = adventurerTransform.position;
      Vector3 direction = (targetPosition - startPosition).normalized;
      // Moves 50 units per second toward the adventurer; with a 0.02 s physics step that is 1 unit
      // per step.
      startPosition += 50f * Time.deltaTime * direction;
      if (startPosition.z < 0f) {
        startPosition.z = 0f;
      }
      coinTransform.position = startPosition;
    }
  }

  #endregion
}
