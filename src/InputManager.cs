using UnityEngine;
using System;

public class InputManager : MonoBehaviour {
	
	public enum SwipeDirection { None, Up, Down, Left, Right }
	
	public delegate void SwipeEventHandler(SwipeDirection direction, bool isUsingController);
	public static event SwipeEventHandler swipeDetected;
	
	public delegate void InputEventHandler();
	public static event InputEventHandler doubleTapDetected;
	public static event InputEventHandler spaceKeyPressed;
	public static event InputEventHandler leftTriggerPressed;
	public static event InputEventHandler rightTriggerPressed;
	public static event InputEventHandler advanceButtonPressed;
	public static event InputEventHandler startButtonPressed;
	
	public static void FireEventSwipeDetected(SwipeDirection direction, bool isUsingController)
	{
		if (InputManager.swipeDetected != null)
			InputManager.swipeDetected(direction, isUsingController);
	}
	
	public static void FireEventDoubleTapDetected()
	{
		if (InputManager.doubleTapDetected != null)
			InputManager.doubleTapDetected();
	}
	
	public static void FireEventSpaceKeyDown()
	{
		if (InputManager.spaceKeyPressed != null)
			InputManager.spaceKeyPressed();
	}
	
	public static void FireEventLeftTriggerDown()
	{
		if (InputManager.leftTriggerPressed != null)
			InputManager.leftTriggerPressed();
	}
	public static void FireEventRightTriggerPressed()
	{
		if (InputManager.rightTriggerPressed != null)
			InputManager.rightTriggerPressed();
	}
	public static void FireEventAdvanceButtonPressed()
	{
		if (InputManager.advanceButtonPressed != null)
			InputManager.advanceButtonPressed();
	}
	public static void FireEventStartButtonPressed()
	{
		if (InputManager.startButtonPressed != null)
			InputManager.startButtonPressed();
	}
	
	// End of Events
	// Way to access the manager
	
	public static bool isMogaControllerConnected {
		get {return _isMogaControllerConnected;}
	}
	
	public static bool isMogaControllerPro {
		get {return _isMogaControllerPro;}
	}
	
	private const float DoubleClickThreshold = 0.3f;

	public float comfortZoneVerticalSwipe = 50;
	public float comfortZoneHorizontalSwipe = 50;
	
	// Minimum distance for swipe to be registered (so short swipes are ignored)
	public float minSwipeDistance = 30;
	
	// Input keys, use either touch or mouse
	public static bool IsLeftKeyPressed = false;
	public static bool IsRightKeyPressed = false;
	public static bool IsUpKeyPressed = false;
	public static bool IsDownKeyPressed = false;
	public static bool IsSpaceKeyPressed = false;
	
	public Vector2 startPos;
	
	private float lastClickTime;
	private bool isInputValid;
	
	public UIActionBtn DoubleTapButton;
	
	private bool requestedQuit = false;
	
	private AndroidJavaClass cls_ExitActivity;
	
	// MOGA HANDLING CODE
	private static Moga_ControllerManager mogaManagerScript;					// Controller Manager script
	private bool mogaFound = false;											// Boolean to indicate whether coreManager script has been found
	
	private static bool _isMogaControllerConnected = false;						// Boolean to indicate whether controller is connected
	public static float MogaLeftNubAxisX;
	public static float MogaLeftNubAxisY;
	
	private static bool _isMogaControllerPro;
	
	private void OnEnable()
	{
		F84iCadeManager.buttonDown += OnControllerButtonDown;
		Moga_ControllerManager.onMogaControllerConnected += onMogaControllerConnected;
		Moga_ControllerManager.onMogaControllerDisconnected += onMogaControllerDisconnected;
	}
	
	private void OnDisable()
	{
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		Moga_ControllerManager.onMogaControllerConnected -= onMogaControllerConnected;
		Moga_ControllerManager.onMogaControllerDisconnected -= onMogaControllerDisconnected;
	}
	
	// Use this for initialization
	void Start () {
		DoubleTapButton.AddInputDelegate(OnInput);
		
		// Hook up to the static android class
		this.cls_ExitActivity = new AndroidJavaClass("com.f84games.android.ExitActivity");
			
		// MOGA CODE
		GameObject coreManager = GameObject.Find("MogaControllerManager");
		if (coreManager != null) {
			mogaManagerScript = coreManager.GetComponent<Moga_ControllerManager>();
			if (mogaManagerScript != null) {
				Moga_Input.RegisterMogaController();
				mogaFound = true;
			}
		}
	}
	
	private void onMogaControllerConnected()
	{
		_isMogaControllerConnected = true;
		_isMogaControllerPro = mogaManagerScript.isControllerMogaPro();
	}
	
	private void onMogaControllerDisconnected()
	{
		_isMogaControllerConnected = false;
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.MogaControllerDisconnected);
	}
	
	void OnApplicationPause(bool pause)
	{
		// Toggle off the quit request on resume
		if(!pause) this.requestedQuit = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		#if UNITY_ANDROID
		if(Moga_Input.GetKeyDown(KeyCode.Escape))
		{
			if(!GameState.NOOK)
			{	
				if(!PopupQueue.showingPopup)
				{
					// Android back, if uses, is equal to the "x/back" button on the ui
					UIPanelManager.instance.CurrentPanel.SendMessage("OnBackPressed", SendMessageOptions.DontRequireReceiver);
				}
			}
			else if(!requestedQuit)
			{	
				if(cls_ExitActivity == null) return;
				
				// Not all devices have a physical back button on Nook. Just check for null again before trying to call.
				// Get the static reference to the unity context and then call the close ad. We have to do this here
				// because the static close method expects an Activity context.
				using(AndroidJavaClass cls_ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using(AndroidJavaObject cls_ajo = cls_ajc.GetStatic<AndroidJavaObject>("currentActivity")) {
					cls_ExitActivity.CallStatic("close", cls_ajo);
				}
				this.requestedQuit = true;
			}
		}
		#endif
		
		//----------------------------
		// Moga
		//----------------------------   
		if (mogaFound && _isMogaControllerConnected) {  // If the Reference to the Controller manager has been found and a Controller is connected
			Debug.Log("MOGA FOUND");
			
			if(UnityEngine.Time.timeScale < 0.5f) // so we can continue to go "back" during the resultsPanel
			{
				if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonB) && !PopupQueue.showingPopup)
				{
					UIPanelManager.instance.CurrentPanel.SendMessage("OnBackPressed", SendMessageOptions.DontRequireReceiver);
				}
				if (Moga_Input.GetKeyUp(mogaManagerScript.p1ButtonA))
					FireEventAdvanceButtonPressed();
			}
			
			MogaLeftNubAxisX = Moga_Input.GetAxis("Horizontal");
			MogaLeftNubAxisY = Moga_Input.GetAxis("Vertical");
			
			if (Moga_Input.GetKeyUp(mogaManagerScript.p1ButtonStart))
				FireEventStartButtonPressed();
			
			if(Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonY)) InputManager.FireEventSwipeDetected(SwipeDirection.Up, false);
			if(Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonA)) InputManager.FireEventSwipeDetected(SwipeDirection.Down, false);
			if(Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonX)) InputManager.FireEventSwipeDetected(SwipeDirection.Left, false);
			if(Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonB)) InputManager.FireEventSwipeDetected(SwipeDirection.Right, false);
			
			if(Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonL1) || Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonL2)) {
				InputManager.FireEventLeftTriggerDown();
			}
			
			if(Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonR1) || Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonR2)) {
				InputManager.FireEventRightTriggerPressed();
			}
		}
		
		if(UnityEngine.Time.timeScale < 0.5f) {
			this.isInputValid = false;
			return;
		}
		
		// PC version should check the keys, mobile should check input manager
		IsLeftKeyPressed = Moga_Input.GetKey(KeyCode.LeftArrow);
		IsRightKeyPressed = Moga_Input.GetKey(KeyCode.RightArrow);
		IsUpKeyPressed = Moga_Input.GetKey(KeyCode.UpArrow);
		IsDownKeyPressed = Moga_Input.GetKey(KeyCode.DownArrow);
		IsSpaceKeyPressed = Moga_Input.GetKey(KeyCode.Space);

		// Check for mouse input
		if(Moga_Input.GetMouseButtonDown(0)) {
			// Using mouse? Save the first position
			this.startPos = Moga_Input.mousePosition;
			this.isInputValid = true;
		}
		// Using mouse? check if the user is swiping
		else if(this.isInputValid)
		{
			if (Moga_Input.GetMouseButton(0) || Moga_Input.GetMouseButtonUp(0)) {
				if(Moga_Input.GetMouseButtonUp(0)) {
					this.isInputValid = false;
				}
				
				Vector3 swipeVector = Moga_Input.mousePosition - new Vector3(startPos.x, startPos.y);
				
				float dist = swipeVector.magnitude;
				
				if(dist > this.minSwipeDistance)
				{
					float swipAbsX = Mathf.Abs(swipeVector.x);
					float swipAbsY = Mathf.Abs(swipeVector.y);
					
					// Check the direction vector to make sure its a swipe/vertical/horizontal
					if(swipAbsY > swipAbsX)
					{
						// Vertical
						if(swipeVector.y > 0) {
							this.isInputValid = false;
							InputManager.FireEventSwipeDetected(SwipeDirection.Up, false);
						}
						else {
							this.isInputValid = false;
							InputManager.FireEventSwipeDetected(SwipeDirection.Down, false);
						}
					}
					else
					{
						// Horizontal
						if(swipeVector.x > 0) {
							this.isInputValid = false;
							InputManager.FireEventSwipeDetected(SwipeDirection.Right, false);	
						}
						else {
							this.isInputValid = false;
							InputManager.FireEventSwipeDetected(SwipeDirection.Left, false);	
						}
					}
				}
			}
		}
		
	}
	public void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			// check double tap threshold
			if ((ptr.activeTime - this.lastClickTime) <= DoubleClickThreshold) {
				FireEventDoubleTapDetected();
						
			}

			this.lastClickTime = ptr.activeTime;
		}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {
			this.lastClickTime = 0;
		}
	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
	{
		if(buttonValue == F84iCadeManager.iCadeState.Up ||
			buttonValue == F84iCadeManager.iCadeState.UpLeft ||
			buttonValue == F84iCadeManager.iCadeState.UpRight ||
			buttonValue == F84iCadeManager.iCadeState.Y ||
			buttonValue == F84iCadeManager.iCadeState.L1 ||
			buttonValue == F84iCadeManager.iCadeState.R2)
		{
			InputManager.FireEventSwipeDetected(SwipeDirection.Up, true);
		}
		else if(buttonValue == F84iCadeManager.iCadeState.Down ||
				buttonValue == F84iCadeManager.iCadeState.DownLeft ||
				buttonValue == F84iCadeManager.iCadeState.DownRight ||
				buttonValue == F84iCadeManager.iCadeState.A ||
				buttonValue == F84iCadeManager.iCadeState.R1 ||
				buttonValue == F84iCadeManager.iCadeState.L2)
		{
			InputManager.FireEventSwipeDetected(SwipeDirection.Down, true);
		}

		if(buttonValue == F84iCadeManager.iCadeState.Left ||
			buttonValue == F84iCadeManager.iCadeState.UpLeft ||
			buttonValue == F84iCadeManager.iCadeState.DownLeft)
		{
			InputManager.FireEventSwipeDetected(SwipeDirection.Left, true);
		}
		else if(buttonValue == F84iCadeManager.iCadeState.Right ||
				buttonValue == F84iCadeManager.iCadeState.DownRight ||
				buttonValue == F84iCadeManager.iCadeState.UpRight)
		{
			InputManager.FireEventSwipeDetected(SwipeDirection.Right, true);
		}
		
		if(buttonValue == F84iCadeManager.iCadeState.X)
			InputManager.FireEventDoubleTapDetected();
	}
}
