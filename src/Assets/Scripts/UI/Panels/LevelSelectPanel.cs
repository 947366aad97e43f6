/*
 * Drives a swipeable level-select screen: a scroll list whose snapped item decides what the play
 * button says and does. Item 1 is the rib minigame and every other item starts a normal run. Start
 * hooks the list's snap callback once, while OnEnable and OnDisable pair up the controller,
 * trigger and access-check handlers so they only fire while the panel is active. Icons, texts and
 * the help popup are shown or hidden by moving them, not by activating objects.
 */
using UnityEngine;
using System;

public class LevelSelectPanel : MonoBehaviour {
	
	public UIScrollList ScrollList;
	public SpriteText HighScoreText;
	public GameObject[] GearIcons;
	public GameObject[] QuestionIcons;
	public Transform[] IconMarkers;
	public Transform GearTransform;
	public MeshRenderer LeftButtonMeshRenderer;
	public MeshRenderer RightButtonMeshRenderer;
	public UIListItemContainer RibItem;
	public GameObject MoreGames;
	public GameObject ComingSoon;
	public SpriteText RibMinigameFlavorText;
	public SpriteText RibMinigameAvailableText;
	public SpriteText RibMinigameTimeText;
	public SpriteText PlayButtonText;
	public GameObject RibHelpPopup;
	
	/// <summary>
	/// Set in Start. Unity runs the first OnEnable before Start, so this is still false then; that
	/// skips the forced collection and makes OnPlayPressed ignore input until Start has run.
	/// </summary>
	private bool hasStarted = false;
	private MusicManager MusicMgr;
	private AudioSource MenuSource;
	private Vector3 initialGearPosition;
	private bool showRibPanel;
	private bool showingComingSoon = false;
    
	void Start()
	{
		hasStarted = true;
		
		initialGearPosition = GearTransform.localPosition;
		
		MusicMgr = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<MusicManager>();
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		// Added in Start rather than OnEnable, so it is registered once and is not removed when
		// the panel is disabled.
		ScrollList.AddItemSnappedDelegate(OnItemSnapped);
    }
	
	void OnEnable()
	{		
		LeftButtonMeshRenderer.material.color = new Color(30f/255f,30f/255f,30f/255f);
		RightButtonMeshRenderer.material.color = Color.white;
	    
	    ScrollList.ScrollToItem(0, 0f);
		
		HighScoreText.Text = GameState.Instance.HighestScore.ToString("n0");
		
		updateDisplayedGear();
		
		SessionStats.Instance.UpdateGameFlow(name);
		
		// False on the very first enable, so a forced collection only happens when the panel is
		// re-entered later.
		if(hasStarted)
		{
			System.GC.Collect();
		}
		
		if(GameState.NOOK)
		{
			removeExtraScrollScreens(); 
		}		
		
		updateRibMinigameDisplay();
		ScrollList.ScrollToItem(0, 0f);
		
		GameState.FireEventMenuEntered();
		
		// Each subscription here must be matched in OnDisable, or the handlers would stack on
		// every re-enable and fire while the panel is hidden.
		F84iCadeManager.buttonDown += OnControllerButtonDown;
		InputManager.leftTriggerPressed += OnLeftArrowTapped;
		InputManager.rightTriggerPressed += OnRightArrowTapped;
		F84AppKey.onAccessChecked += onAppKeyAccessChecked;
	}
	
	private void OnDisable()
	{
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		InputManager.leftTriggerPressed -= OnLeftArrowTapped;
		InputManager.rightTriggerPressed -= OnRightArrowTapped;		
		F84AppKey.onAccessChecked -= onAppKeyAccessChecked;
	}
	
	private void onAppKeyAccessChecked(bool access)
	{
		updateDisplayedGear();
		updatePlayButtonText();		
		updateRibMinigameDisplay();
	}
	
	private void updateDisplayedGear()
	{
		// Gear ids are shifted down by one to index GearIcons, so an id of 3 maps to GearIcons[2].
		// An id of 0 gives -1, matches no icon, and leaves that slot's question icon in place.
		int primaryGearIndex = (int) GameState.Instance.GetGearAtIndex(0) - 1;
		int secondGearIndex = (int) GameState.Instance.GetGearAtIndex(1) - 1;
		
		showingComingSoon = false;
		
		// Question icons start on their markers and are only moved to x = 1000 when a gear icon
		// takes their slot; gear icons that are not equipped are parked at x = 1000 too.
		QuestionIcons[0].transform.localPosition = IconMarkers[0].localPosition;
		QuestionIcons[1].transform.localPosition = IconMarkers[1].localPosition;
		
		for(int index = 0; index < GearIcons.Length; ++index)
		{
			if(index==primaryGearIndex)
			{
				GearIcons[index].transform.localPosition = IconMarkers[0].localPosition;
				QuestionIcons[0].transform.localPosition = new Vector3(1000,0,0);
			}
			else if(index == secondGearIndex)
			{
				GearIcons[index].transform.localPosition = IconMarkers[1].localPosition;
				QuestionIcons[1].transform.localPosition = new Vector3(1000,0,0);
			}
			else
			{
				GearIcons[index].transform.localPosition = new Vector3(1000,0,0);
			}
		}
	}	
		
	void Update()
	{
		RibMinigameTimeText.Text = GameState.Instance.FormattedLastRibMinigamePlayTime;
	}
	
	void OnItemSnapped(IUIListObject item)
	{
		SetArrowColors(item.Index);
		updatePlayButtonText();
		updateRibMinigameDisplay();
	}
	
	/// <summary>
	/// On item 1, owning the rib starts the minigame only when it is available and otherwise does
	/// nothing, while not owning it opens the coins panel. Time scale is set back to 1 because the
	/// main menu runs with it at 0.
	/// </summary>
	private void OnPlayPressed()
	{
		Debug.Log("OnPlayPressed(): hasStarted: " + hasStarted);
		if(hasStarted)
		{	
			Debug.Log("OnPlayPressed");
			if(ScrollList.SnappedItem.Index==1)
			{
				if(GameState.Instance.HasRib)
				{
					if(GameState.Instance.IsRibMinigameAvailable())
					{
						Time.timeScale = 1.0f;
						MusicMgr.Play("Set1");
						MenuSource.Stop();
						UIPanelManager.instance.DismissImmediate();
						UIPanelManager.instance.BringIn("RibMinigamePanel");
						GameState.FireEventStartRibMinigame();
					}
				}
				else
				{
					UIPanelManager.instance.BringIn("MoreCoinsPanel");
				}
			}
			else
			{
				Time.timeScale = 1.0f;
				MusicMgr.Play("Set1");
				MenuSource.Stop();
				UIPanelManager.instance.BringIn("GameplayPanel");
				GameState.FireEventStartNewGame();
			}
		}
	}
	
	private void updatePlayButtonText()
	{
		if(ScrollList != null && ScrollList.SnappedItem != null)
		{
			if(ScrollList.SnappedItem.Index==1)
			{
				if(GameState.Instance.HasRib)
				{
					PlayButtonText.Text = "RIDE";
				}
				else
				{
					PlayButtonText.Text = "BUY RIB";
				}
			}
			else
			{
				PlayButtonText.Text = "RUN";
			}
		}
	}
	
	void OnBackPressed()
	{	
		UIPanelManager.instance.BringIn("MainMenuPanel");
	}
	
	void OnGearPressed()
	{
		StorePanel.IsScrollingToGear = true;
		UIPanelManager.instance.BringIn("StorePanel");
	}
	
	/// <summary>
	/// The next index must stay below Count. Arrow colors are set for the target at once, because
	/// the scroll itself is animated over one second.
	/// </summary>
	void OnRightArrowTapped()
	{		
		int currentIndex = ScrollList.SnappedItem.Index;
		if(currentIndex + 1 < ScrollList.Count)
		{			
			SetArrowColors(currentIndex + 1);
			ScrollList.ScrollToItem(ScrollList.GetItem(currentIndex+1), 1f);
		}
		updatePlayButtonText();
	}
	
	void OnLeftArrowTapped()
	{
		int currentIndex = ScrollList.SnappedItem.Index;
		if(currentIndex - 1 >= 0)
		{
			SetArrowColors(currentIndex - 1);
			ScrollList.ScrollToItem(ScrollList.GetItem(currentIndex-1), 1f);
		}
		updatePlayButtonText();
	}
	
	void OnMoreGamesPressed()
	{
		F84Xplode.PresentPromotion();
	}
	
	/// <summary>
	/// Only indices 0, 1 and 2 change the colors: 0 dims the left arrow, 2 dims the right, and 1
	/// lights both. Any other index leaves the colors as they were.
	/// </summary>
	void SetArrowColors(int index)
	{
		if(index==0)
		{
			LeftButtonMeshRenderer.material.color = new Color(30f/255f,30f/255f,30f/255f);
			RightButtonMeshRenderer.material.color = Color.white;
		}
		else if (index==2)
		{
			LeftButtonMeshRenderer.material.color = Color.white;
			RightButtonMeshRenderer.material.color = new Color(30f/255f,30f/255f,30f/255f);
		}
		else if (index==1)
		{
			LeftButtonMeshRenderer.material.color = Color.white;
			RightButtonMeshRenderer.material.color = Color.white;
		}
	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState buttonValue)
	{
		if(buttonValue == F84iCadeManager.iCadeState.B1 ||
			buttonValue == F84iCadeManager.iCadeState.B2 ||
			buttonValue == F84iCadeManager.iCadeState.B3 ||
			buttonValue == F84iCadeManager.iCadeState.B4 ||
			buttonValue == F84iCadeManager.iCadeState.B5 ||
			buttonValue == F84iCadeManager.iCadeState.B6 ||
			buttonValue == F84iCadeManager.iCadeState.B7 ||
			buttonValue == F84iCadeManager.iCadeState.B8)
		{
			Debug.Log("LevelSelectPanel.OnControllerButonDown");
			OnPlayPressed();
		}
	}
	
	private void removeExtraScrollScreens()
	{
		// Removes items from the end until one is left; a list with zero or one item is not
		// changed.
		while(ScrollList.Count > 1)
		{
			ScrollList.RemoveItem(ScrollList.Count-1, true);
		}
	}
	
	private void OnRibTapped()
	{
		UIPanelManager.instance.BringIn("MoreCoinsPanel");
	}
	
	public void updateRibMinigameDisplay()
	{	
		bool ribMinigameAvailable = GameState.Instance.IsRibMinigameAvailable();
		
		// The timer and its label are shown only when the rib is owned but not yet available
		// again; in every other case the flavor text is shown instead.
		bool shouldShowTimer = (GameState.Instance.HasRib && 
			!GameState.Instance.IsRibMinigameAvailable());
		
		// Show an element under the rib when the minigame is not available
		Vector3 temp = RibMinigameTimeText.transform.localPosition;
		temp.z = shouldShowTimer ? -5f : 5000f;
		RibMinigameTimeText.transform.localPosition = temp;
				
		temp = RibMinigameAvailableText.transform.localPosition;
		temp.z = shouldShowTimer ? -5f : 5000f;
		RibMinigameAvailableText.transform.localPosition = temp;
		
		
		temp = RibMinigameFlavorText.transform.localPosition;
		temp.z = shouldShowTimer ? 5000f : -5f;
		RibMinigameFlavorText.transform.localPosition = temp;
		
		// When the rib is owned but unavailable, the flavor text keeps its previous value while it
		// sits pushed back at z 5000.
		if(!GameState.Instance.HasRib)
		{
			RibMinigameFlavorText.Text = "GET THE RIB TO PLAY";
		}
		else if(ribMinigameAvailable)
		{	
			RibMinigameFlavorText.Text = "AVAILABLE NOW";
		}
	}
	
	public void OnRibMinigameHelpPressed()
	{
		// The popup is shown by moving it to this fixed world position and hidden by moving it to
		// (1000, 1000, 1000) in OnRibPopupOkay.
		RibHelpPopup.transform.position = new Vector3(0,7,-15);
	}
	
	public void OnRibPopupOkay()
	{
		RibHelpPopup.transform.position = new Vector3(1000,1000,1000);
	}
}
