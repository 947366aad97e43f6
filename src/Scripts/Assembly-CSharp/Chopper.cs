/*
 * Runs a rescue chopper as a timed state machine, with Invoke timers moving it between states and
 * every change broadcast through the static StateChange event. A new game resets it to
 * Unavailable. OnRefuelComplete makes it ReadyForCall when a super charge, a resurrect charge or
 * zen mode allows it. A double tap calls RequestChopper, which spends a charge and starts
 * FlyingOver until OnOutOfFuel fires. BeginRescue cancels that timer and flies the mesh along a
 * path, and each path then ends in a refuel period before OnRefuelComplete runs again.
 */
using UnityEngine;

public class Chopper : MonoBehaviour 
{
	public delegate void ChopperEventHandler(ChopperState newState);

	public enum ChopperState { Unavailable, ReadyForCall, FlyingOver, Rescuing, RefuelingAfterNoUse, RefuelingAfterRescue }

	private const float FlyOverTime = 30f;
	private const float UnusedRefuelTime = 15f;
	private const float UsedRefuelTime = 45f;

	private const float SuperFlyOverTime = 60f;
	private const float SuperUnusedRefuelTime = 7.5f;
	private const float SuperUsedRefuelTime = 22.5f;

	public static event ChopperEventHandler StateChange;
	
	public iTweenPath ChopperPath;
	public GameObject ChopperMeshObject;
	public Transform HangTransform;
	
	public AudioClip VoChopper;
	public AudioClip SfxReady;
	
	private ChopperState currentChopperState;
	
	/// <summary>
	/// Static and filled in Start, so it is shared by all instances; BeginRescue reads its first
	/// point, so Start must have run first.
	/// </summary>
	private static Vector3[] chopperVectorPath;

	private bool isSuperChopper;
	
	public static void FireEventStateChange(ChopperState newState)
	{
		if(StateChange != null)
		{
			StateChange(newState);			
		}
	}
	
	public ChopperState CurrentChopperState { get { return currentChopperState; } }

	public bool IsSuperChopper { get { return isSuperChopper; } }
	
	private void OnEnable()
	{
		InputManager.doubleTapDetected += OnDoubleTap;
		GameState.StartNewGame += OnStartNewGame;
	}
	
	private void OnDisable()
	{
		InputManager.doubleTapDetected -= OnDoubleTap;
		GameState.StartNewGame -= OnStartNewGame;
	}
	
	private void Start()
	{
		chopperVectorPath = iTweenPath.GetPath(ChopperPath.pathName);
	}

	public void OnStartNewGame()
	{
		// Cancels every pending timer so a refuel or out-of-fuel call scheduled in the previous
		// game cannot change state in the new one.
		CancelInvoke();
		currentChopperState = ChopperState.Unavailable;
		isSuperChopper = false;
		ChopperMeshObject.SetActiveRecursively(false);
		FireEventStateChange(currentChopperState);
	}
	
	public void BeginRescue()
	{
		currentChopperState = ChopperState.Rescuing;
		FireEventStateChange(currentChopperState);
		// Stops the fly-over timer; otherwise OnOutOfFuel could hide the mesh and start a refuel
		// mid-rescue.
		CancelInvoke("OnOutOfFuel");
		
		ChopperMeshObject.SetActiveRecursively(true);
		transform.position = chopperVectorPath[0];
		transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		// The 2-second linear path ends by calling OnRescueComplete, which starts the longer
		// refuel after a rescue.
		iTween.MoveTo(gameObject, iTween.Hash("path", chopperVectorPath, 
												"orienttopath", true, 
												"easetype", iTween.EaseType.linear, 
												"time", 2f, 
												"oncomplete", "OnRescueComplete"));
	}
	
	private void OnDoubleTap()
	{
		RequestChopper();
	}
	
	public void RequestChopper()
	{
		// Only a ready chopper can be called, and only while the adventurer is neither crashing
		// nor dead, time runs above half speed, zen mode and spirit of adventure are off, and
		// consumables are allowed.
		if( currentChopperState == ChopperState.ReadyForCall && 
			Adventurer.Instance.movementState != Adventurer.MovementState.Crashing && 
			Adventurer.Instance.movementState != Adventurer.MovementState.Dead &&
			Time.timeScale > 0.5f && 
			!GameState.Instance.ZenModeActive &&
			!Adventurer.Instance.IsSpiritOfAdventureActive &&
            F84SkillzManager.instance.consumablesAllowed )
		{
			// Super charges are spent before resurrect charges.
			if(GameState.Instance.SuperChopperCount > 0) 
			{
				GameState.Instance.SuperChopperCount--;
			}
			else 
			{
				GameState.Instance.ResurrectCount--;
			}

			AudioMgr.Instance.PlayVO(VoChopper);

			currentChopperState = ChopperState.FlyingOver;
			FireEventStateChange(currentChopperState);
			
			// The super flag was fixed at the last refuel, so a chopper readied with one super
			// charge flies 60 s. Once that charge is spent, OnOutOfFuel still uses the 7.5 s super
			// refuel.
			float flyOverTime = isSuperChopper ? SuperFlyOverTime : FlyOverTime;
			Invoke("OnOutOfFuel", flyOverTime);
		}
	}
	
	public void OnOutOfFuel()
	{
		ChopperMeshObject.SetActiveRecursively(false);
		currentChopperState = ChopperState.RefuelingAfterNoUse;
		FireEventStateChange(currentChopperState);

		float refuelTime = isSuperChopper ? SuperUnusedRefuelTime : UnusedRefuelTime;
		Invoke("OnRefuelComplete", refuelTime);
	}
	public void OnRescueComplete()
	{
		ChopperMeshObject.SetActiveRecursively(false);
		currentChopperState = ChopperState.RefuelingAfterRescue;
		FireEventStateChange(currentChopperState);

		float refuelTime = isSuperChopper ? SuperUsedRefuelTime : UsedRefuelTime;
		Invoke("OnRefuelComplete", refuelTime);
	}
	
	public void OnRefuelComplete()
	{
		// Example: if SuperChopperCount is 0 and ResurrectCount is 2, the chopper becomes an
		// ordinary one that is ReadyForCall.
		isSuperChopper = GameState.Instance.SuperChopperCount > 0 ? true : false;

		// Zen mode makes the chopper ready even with no charges left.
		if(GameState.Instance.SuperChopperCount > 0 || 
		   GameState.Instance.ResurrectCount > 0 ||
		   GameState.Instance.ZenModeActive)
		{
			currentChopperState = ChopperState.ReadyForCall;

			// The ready sound is skipped while CurrentDistance is 100 or less.
			if(GameState.Instance.CurrentDistance > 100) 
			{
				AudioMgr.Instance.PlayAtVolume(SfxReady, 1f);
			}
		}
		else
		{
			currentChopperState = ChopperState.Unavailable;
		}

		FireEventStateChange(currentChopperState);
	}
}
