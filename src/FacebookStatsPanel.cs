using UnityEngine;

/// <summary>
/// Stats screen: fills in the saved totals and places the Zennoro marker along the hill path to
/// show progress through the current level.
/// </summary>
public class FacebookStatsPanel : MonoBehaviour
{

	public UIPanelManager	uiPanelManager;				// reference to the UIPanelManager
	
	public SpriteText		CurrentCoinsText;				// reference to the current coins SpriteText
	public SpriteText		CurrentGrubsText;				// reference to the current grubs SpriteText
	
	public SpriteText		MultiplierText;					// reference to the multiplier SpriteText
	
	public SpriteText		HighestScoreText;				// reference to the highest score SpriteText
	public SpriteText		LongestRunText;				// reference to the longest run distance SpriteText
	public SpriteText		MostCoinsText;					// reference to the most coins SpriteText
	
	public SpriteText		TotalGamesText;				// reference to the total games SpriteText
	public SpriteText		TotalDistanceText;				// reference to the total distance SpriteText
	public SpriteText		TotalCoinsText;				// reference to the Total coins SpriteText
	
	public SpriteText		NextLevelDistanceText;			// reference to the NextLevelDistance SpriteText
	
	public GameObject		ZennoroGameObject;				// reference to the Zennoro object
	public GameObject		LevelMeterMask;				// reference to the LevelMeter mask object
	public GameObject 		GreenHillGameObject;			// reference to the GreenHill object
	public GameObject		TopBGGameObject;				// reference to the Top BG object (gets turned into the meter)
	
	public GameObject		GameCenterButton;				// the GameCenter button
	
	private GameState	gameState;
	
	private Vector3	GameCenterInitialPosition;
	
	// determines whether the button has been initialized yet, so it doesn't just pop the second time
	private bool		isInitialized	= false;
	
	/// <summary>
	/// OnEnable subscribes every time it runs, so OnDisable has to remove the same handler or the
	/// callbacks would stack. The first enable comes before Start, so isInitialized is still false
	/// and button placement, display and collection are skipped until a later enable.
	/// </summary>
	private void OnEnable()
	{		
		// listen for any game center events
		F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;	
		
		
		// get a reference to the game state
		gameState			= GameState.Instance;
		

		// make sure the panel has been initialized
		if(!isInitialized)
			return;		
		
		

		// position the game center button
		if(F84GameCenterBinding.isPlayerAuthenticated)
		{
			// re-position the button
			GameCenterButton.transform.localPosition	= GameCenterInitialPosition;
			
			// re-set the button to the proper size
			GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
		}
		else
		{
			// move the button off screen
			GameCenterButton.transform.localPosition	= new Vector3(10000,10000,10000);
		}			
		
		

		// set the last game flow
		SessionStats.Instance.UpdateGameFlow(name); 
		
		// display
		OnDisplayed();
			
		
		// garbage collect since we aren't doing any more loading
		System.GC.Collect(); 			
	}
	
	private void OnDisable()
	{
		// stop listening from game center events
		F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;	
	}
	
	/// <summary>
	/// The button's scene position becomes its "on screen" spot. Hiding it moves it to 10000, and
	/// authentication restores this stored position.
	/// </summary>
	private void Start()
	{
		// get a reference to the game state
		gameState			= GameState.Instance;
		
		
		// store the initial position of the button
		GameCenterInitialPosition = GameCenterButton.transform.localPosition;	
		
		
		// trigger the panel as loaded
		isInitialized		= true;		
	}

	// callbacks
	private void OnGameCenterAuthenticated()
	{
		// re-position the button
		GameCenterButton.transform.localPosition	= GameCenterInitialPosition;
		
		// re-set the button to the proper size
		GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
	}
	
	/// <summary>
	/// A level's goal is L³ + 500·L metres, so level 10 needs 6000. The marker sits at
	/// DistanceInCurrentLevel / goal along the path, so 3000 of 6000 puts it halfway.
	/// </summary>
	public void OnDisplayed()
	{
		CurrentCoinsText.Text 						= GameState.Instance.Coins.ToString("n0");
		
		CurrentGrubsText.Text 						= GameState.Instance.GrubCount.ToString();
		
		
		string multiplierString						= GameState.Instance.CurrentLevel.ToString();
		
		// Level 75 is treated as the cap here and below. The meter shows full and the next-level
		// distance is blanked.
		if(GameState.Instance.CurrentLevel == 75)
			multiplierString						+=	" MAX";
		
		MultiplierText.Text 						= multiplierString;

		
		HighestScoreText.Text 						= GameState.Instance.HighestScore.ToString("n0");
		LongestRunText.Text 						= GameState.Instance.LongestRun.ToString("n0") + " m";
		MostCoinsText.Text 							= GameState.Instance.MostCoins.ToString("n0");
		
		TotalGamesText.Text 						= GameState.Instance.TotalGames.ToString("n0");
		TotalDistanceText.Text 						= GameState.Instance.TotalDistance.ToString("n0") + " m";
		TotalCoinsText.Text 						= GameState.Instance.TotalCoins.ToString("n0");
			
		
		// update the Zennoro position

		// get the distance for this level
		long currentLevelDistance			= gameState.CurrentLevel * gameState.CurrentLevel * gameState.CurrentLevel + 500 * gameState.CurrentLevel;
		
		// get the percentage
		float zennoroPercentage				= ((float)gameState.DistanceInCurrentLevel) / ((float)currentLevelDistance);
		
		if(gameState.CurrentLevel == 75) zennoroPercentage = 1f;
		
		// position the icon along the spline
		Vector3 pathPos					= iTween.PointOnPath(FacebookGameOverPanel.LocalPathPoints, zennoroPercentage);
		
		// The path points are treated as local to the hill, so the hill's localToWorldMatrix maps
		// them into world space. The fixed x and y nudges then offset the icon from the path.
		Vector3 rescaledPosition		= GreenHillGameObject.transform.localToWorldMatrix.MultiplyPoint3x4(pathPos);
		rescaledPosition.x				-= 30;
		
		// LevelMeterMask copies Zennoro's local position at the end of this method, so Zennoro has
		// to be placed first.
		ZennoroGameObject.transform.position			= rescaledPosition;
		
		Vector3 newPosition				= ZennoroGameObject.transform.position;
		newPosition.y					+= 0.05f;						
		ZennoroGameObject.transform.position	= newPosition;
		
		AspectRatioScaler zennoroScaler = (AspectRatioScaler)ZennoroGameObject.GetComponent(typeof(AspectRatioScaler));
		if(zennoroScaler != null)
			zennoroScaler.ApplyModifications();
			
		
		// update the next level distance
		if(gameState.CurrentLevel == 75)
		{
			NextLevelDistanceText.Text 				= string.Empty;
		}
		else
		{
			// This is the distance left in the level. For example, a 6000 goal with 3000 banked
			// shows "3000 m".
			NextLevelDistanceText.Text 				= (currentLevelDistance - gameState.DistanceInCurrentLevel).ToString() + " m";
		}
		
		// turn the bottom top and top bg items into the correct mask layer
		int maskLayer						= LayerMask.NameToLayer("Mask");
		
		LevelMeterMask.layer				= maskLayer;
		GreenHillGameObject.layer			= maskLayer;
		
		TopBGGameObject.layer				= maskLayer;
		
		// Only direct children of the top background are moved to the mask layer; deeper
		// descendants keep their layer.
		for(int i = 0; i < TopBGGameObject.transform.GetChildCount(); i++)
		{
			TopBGGameObject.transform.GetChild(i).gameObject.layer = maskLayer;
		}
		
		// position the level meter
		LevelMeterMask.transform.localPosition		= ZennoroGameObject.transform.localPosition;
	}	
	
	private void OnGameCenterPressed()
	{
		// show the leaderboard
		F84GameCenterBinding.ShowLeaderboard();	
	}
	
	private void OnBackPressed()
	{
		uiPanelManager.BringIn("LevelSelectPanel");
	}

}
