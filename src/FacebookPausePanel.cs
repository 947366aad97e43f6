using UnityEngine;

/// <summary>
/// Pause panel. OnEnable refreshes every field each time the panel is shown, so the values always
/// reflect the run at the moment of pausing.
/// </summary>
public class FacebookPausePanel : MonoBehaviour
{

	public UIPanelManager	uiPanelManager;				// reference to the UIPanelManager
			
	public SpriteText		CurrentScoreText;				// reference to the current score SpriteText
	public SpriteText		CurrentDistanceText;			// reference to the current distance travelled SpriteText
	public SpriteText		CurrentCoinsText;				// reference to the current coins SpriteText
	
	public AudioSource[]	GameSource;					// reference to the game audio source (to mute)
	public AudioSource		MenuSource;					// reference to the menu music
	
	public GameObject		QuitPopup;					// reference to the quit popup
	public SpriteText		QuitText;					// reference to the quit text

	
	public ObjectiveItem 	NextObjective;				// reference to the next objective
	
	private bool			isMainMenuExitQueued	= false;		// determines whether we are exiting to the main menu
	private bool			isQuitPopupDisplayed	= false; 	// determines whether the popup is displayed
	
	private void OnEnable()
	{
		// In Zen mode the run's score, distance and coins are not shown; zeros are displayed
		// instead.
		if(!GameState.Instance.ZenModeActive)
		{
			CurrentScoreText.Text 				= GameState.Instance.CurrentScore.ToString("n0");
			CurrentDistanceText.Text 			= GameState.Instance.CurrentDistance.ToString("n0") + " m";
			CurrentCoinsText.Text 				= GameState.Instance.CurrentCoins.ToString("n0");
		}
		else
		{
			CurrentScoreText.Text 				= "0";
			CurrentDistanceText.Text 			= "0 m";
			CurrentCoinsText.Text 				= "0";
		}
				
		// Looked up by tag on every enable, so any MenuSource assigned in the inspector is
		// replaced before OnQuitConfirmed plays it.
		MenuSource											= GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		
		// The popup is hidden by moving it far off screen rather than deactivating it; the show
		// handlers move it back to (0,1,-10).
		QuitPopup.transform.localPosition					= new Vector3(1000, 1000, 1000);
				
		
		GameState.SaveKey objectiveKey 						= GameState.Instance.GetNextObjective();
				
		// With no pending objective, or in Zen mode, the objective area is blanked and every icon
		// hidden.
		if(objectiveKey != GameState.SaveKey.ObjectiveNone && !GameState.Instance.ZenModeActive)
		{
			NextObjective.TitleText.Text 					= GameState.Instance.GetObjectiveTitle(objectiveKey);
			NextObjective.DescriptionText.Text 				= GameState.Instance.GetObjectiveDescription(objectiveKey);
			
			int completedIndex								= GameState.Instance.GetObjectiveIconIndex(objectiveKey);
			
			// Only the icon at completedIndex stays visible. An index outside the array hides them
			// all.
			for(int i = 0; i < NextObjective.Icons.Length; i++)
			{
				if(i != completedIndex)
				{
					NextObjective.Icons[i].transform.localScale		= Vector3.zero;
				}
				else
				{
					NextObjective.Icons[i].transform.localScale		= new Vector3(1,1,1);
				}
			}
		}
		else
		{
			NextObjective.TitleText.Text 					= string.Empty;
			NextObjective.DescriptionText.Text 				= string.Empty;
			
			for(int i = 0; i < NextObjective.Icons.Length; i++)
			{
				NextObjective.Icons[i].transform.localScale	= Vector3.zero;
			}
		}
		
		
		// set the last game flow
		SessionStats.Instance.UpdateGameFlow(name); 
	}
	
	
	private void Start()
	{
	}

	/// <summary>
	/// The gameplay panel is brought in first, and OnBackPressed is then forwarded to whatever
	/// CurrentPanel is after that swap.
	/// </summary>
	private void OnBackPressed()
	{
		// swap panels
		uiPanelManager.BringIn("GameplayPanel");
		
		// tell the panel to go back
		uiPanelManager.CurrentPanel.SendMessage("OnBackPressed");
	}
	
	/// <summary>
	/// Only restores the time scale; no panel is swapped here.
	/// </summary>
	private void OnResumePressed()
	{
		// resume the game
		Time.timeScale 						= 1;
	}
	
	private void OnNewGamePressed()
	{
		// Both buttons share one popup. This flag decides what OnQuitConfirmed does: false starts
		// a new game, true exits to the menu.
		isMainMenuExitQueued				= false;
		isQuitPopupDisplayed				= true;
		
		// show popup
		QuitPopup.transform.localPosition	= new Vector3(0,1,-10);
		
		QuitText.Text						= "Are you sure you want to start a new game?";
	}
	
	private void OnMainMenuPressed()
	{
		isMainMenuExitQueued				= true;
		isQuitPopupDisplayed				= true;
		
		// show popup
		QuitPopup.transform.localPosition	= new Vector3(0,1,-10);
		
		QuitText.Text						= "Are you sure you want to exit?";
	}
	
	
	private void OnQuitCancelled()
	{
		isQuitPopupDisplayed				= false;
		
		// hide the popup
		QuitPopup.transform.localPosition	= new Vector3(1000, 1000, 1000);	
	}
	
	private void OnQuitConfirmed()
	{
		isQuitPopupDisplayed				= false;
		
		// hide the popup
		QuitPopup.transform.localPosition	= new Vector3(1000, 1000, 1000);
		
		if(isMainMenuExitQueued)
		{
			// force the panel manager to go to the correct panel
			uiPanelManager.BringIn("LevelSelectPanel");
			
			if(GameState.FACEBOOK)
				FacebookManager.Instance.OnGameEnded();	
			
			// The gameplay camera hierarchy is switched off before the menu music starts.
			Camera.mainCamera.gameObject.SetActiveRecursively(false);
			
			// play the menu music
			MenuSource.Play();
		}
		else
		{
			// force the panel manager to go to the correct panel
			uiPanelManager.BringIn("GameplayPanel");
			
			// start a new game
			GameState.FireEventStartNewGame();
		}
	}
}
