/*
 * Fills the pause screen each time it is shown with the run's score, distance, coins and next
 * objective, all zeroed or blank in Zen mode, and handles its buttons. New Game and Main Menu
 * share one confirmation popup. isMainMenuExitQueued records which button opened it, and
 * OnQuitConfirmed uses it to either return to level select or start a new run. During a Skillz
 * match, confirming first aborts the match.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
	public SpriteText CurrentScoreText;
	public SpriteText CurrentDistanceText;
	public SpriteText CurrentCoinsText;
	public AudioSource[] GameSource;
	public AudioSource MenuSource;
	public GameObject QuitPopup;
	public SpriteText QuitText;
	public SpriteText QuitTextHeader;
	public ObjectiveItem NextObjective;
	public Transform NewGameButtonTransform;
	
	private bool isMainMenuExitQueued;
	private bool isQuitPopupDisplayed;
	
	private void OnEnable()
	{
		if(!GameState.Instance.ZenModeActive)
		{
			CurrentScoreText.Text = GameState.Instance.CurrentScore.ToString("n0");
			CurrentDistanceText.Text = GameState.Instance.CurrentDistance.ToString("n0") + " m";
			CurrentCoinsText.Text = GameState.Instance.CurrentCoins.ToString("n0");
		}
		else
		{
			CurrentScoreText.Text = "0";
			CurrentDistanceText.Text = "0 m";
			CurrentCoinsText.Text = "0";
		}
		// MenuSource is looked up on each enable from the object tagged AudioListener, replacing
		// any value set on the component.
		MenuSource = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		// The quit popup starts each pause parked off screen.
		QuitPopup.transform.localPosition = new Vector3(1000,1000,1000);
		GameState.SaveKey nextObjectiveKey = GameState.Instance.GetNextObjective();
		if(nextObjectiveKey != GameState.SaveKey.ObjectiveNone && !GameState.Instance.ZenModeActive)
		{
			NextObjective.TitleText.Text = GameState.Instance.GetObjectiveTitle(nextObjectiveKey);
            NextObjective.DescriptionText.Text = GameState.Instance.GetObjectiveDescription(nextObjectiveKey);
			
			int iconIndex = GameState.Instance.GetObjectiveIconIndex(nextObjectiveKey);
			// NextObjective is reused between pauses, so every icon's scale is set, leaving only
			// the one at iconIndex shown.
			for(int j = 0; j < NextObjective.Icons.Length; j++)
			{
				if(j != iconIndex)
				{
					NextObjective.Icons[j].transform.localScale = Vector3.zero;	
				}
				else
				{
					NextObjective.Icons[j].transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				}
			}
		}
		else
		{
			NextObjective.TitleText.Text = string.Empty;
			NextObjective.DescriptionText.Text = string.Empty;
			
			for(int j = 0; j < NextObjective.Icons.Length; j++)
			{
				NextObjective.Icons[j].transform.localScale = Vector3.zero;
			}
		}
		if( F84SkillzManager.instance.inGame )
		{
			// In a Skillz match the New Game button is moved to z 20; otherwise it returns to its
			// local origin.
			NewGameButtonTransform.localPosition = new Vector3( 0.0f, 0.0f, 20.0f );
		}
		else
		{
			NewGameButtonTransform.localPosition = Vector3.zero;
		}
		
		SessionStats.Instance.UpdateGameFlow(this.name);
	}

	private void Start(){
	}
	
	private void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("GameplayPanel");
		// OnBackPressed is then forwarded to whichever panel CurrentPanel reports.
		UIPanelManager.instance.CurrentPanel.SendMessage("OnBackPressed");
	}
	
	private void OnResumePressed()
	{
		Time.timeScale = 1.0f;
	}
	
	private void OnNewGamePressed()
	{	
		isMainMenuExitQueued = false;
		isQuitPopupDisplayed = true;
		QuitPopup.transform.localPosition = new Vector3(0,1,-10);
		
		QuitText.Text = Localization.instance.Get("PausePanel.NewGame.Description");
		
		if( F84SkillzManager.instance.inGame )
		{
			// The header is replaced only in a Skillz match; otherwise it keeps whatever text it
			// already has.
			QuitTextHeader.Text = Localization.instance.Get("PausePanel.Skillz.LoseProgress");
		}
	}

	private void OnMainMenuPressed()
	{	
		isMainMenuExitQueued = true;
		isQuitPopupDisplayed = true;
		QuitPopup.transform.localPosition = new Vector3(0,1,-10);
		
		QuitText.Text = Localization.instance.Get("PausePanel.ConfirmQuit.Description");
		if( F84SkillzManager.instance.inGame )
		{
			QuitTextHeader.Text = Localization.instance.Get("PausePanel.Skillz.LoseProgress");
		}
	}

	private void OnQuitCancelled()
	{
		isQuitPopupDisplayed = false;
		QuitPopup.transform.localPosition = new Vector3(1000,1000,1000);
	}
	
	private void OnQuitConfirmed()
	{	
		if( F84SkillzManager.instance.inGame )
		{
			// The match is aborted before either exit path runs.
			F84SkillzManager.instance.abortMatch( false );
		}
		
		isQuitPopupDisplayed = false;
		QuitPopup.transform.localPosition = new Vector3(1000,1000,1000);
		if(isMainMenuExitQueued)
		{	
			UIPanelManager.instance.BringIn("LevelSelectPanel");
			if(GameState.FACEBOOK) 
			{
				FacebookManager.Instance.OnGameEnded();
			}
			// Leaving to the menu deactivates the main camera, plays menu audio and sets the
			// adventurer Dead before the promotion is presented.
			Camera.mainCamera.gameObject.SetActiveRecursively(false);
			MenuSource.Play();
			Adventurer.Instance.movementState = Adventurer.MovementState.Dead;
			
			//Present Xplode promotion
			F84Xplode.PresentPromotion();
		}
		else
		{
			UIPanelManager.instance.BringIn("GameplayPanel");
			// A new run is started through the GameState event after the gameplay panel is brought
			// in.
			GameState.FireEventStartNewGame();
		}
	}
}
