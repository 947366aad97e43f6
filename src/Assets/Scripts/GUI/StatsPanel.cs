/*
 * Fills the stats panel from GameState whenever it is shown, places a marker along a path to show
 * the distance covered in the current level, and shows or hides the leaderboard button by sign-in
 * state. Start records the button's original position and sets isInitialized, which OnEnable needs
 * before it refreshes. While enabled, the panel listens for authentication and restores the button
 * when it arrives. The remaining handlers open leaderboards, begin sign-in or return to the level
 * select panel.
 */
using UnityEngine;

public class StatsPanel : MonoBehaviour
{
    public SpriteText CurrentCoinsText;
    public SpriteText CurrentGrubsText;
    public SpriteText MultiplierText;

    public SpriteText HighestScoreText;
    public SpriteText LongestRunText;
    public SpriteText MostCoinsText;
    public SpriteText TotalGamesText;
    public SpriteText TotalDistanceText;
    public SpriteText TotalCoinsText;
    public SpriteText NextLevelDistanceText;
    public GameObject ZennoroGameObject;
    public GameObject LevelMeterMask;
    public GameObject GreenHillGameObject;
	public GameObject TopBGGameObject;
	
	public GameObject GameCenterButton;
	
	private GameState gameState = null;
	
	private Vector3 GameCenterInitialPosition;
	
	private bool isInitialized = false;
	
	void OnEnable()
	{
		F84GameCenterManager.playerAuthenticated += OnGameCenterAuthenticated;
		
		gameState = GameState.Instance;
		// Unity calls OnEnable before Start on first activation, so the first refresh is skipped
		// until the button position has been recorded.
		if(isInitialized)
		{
			if(F84GameCenterBinding.isPlayerAuthenticated)
			{
				GameCenterButton.transform.localPosition = GameCenterInitialPosition;
				GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
			}
			else
			{
				// A far off-screen position hides the button without deactivating it.
				GameCenterButton.transform.localPosition = new Vector3(10000,10000,10000);
			}
        	SessionStats.Instance.UpdateGameFlow(this.name);
			OnDisplayed();
			System.GC.Collect();
		}
	}
	
	void OnDisable()
	{
		F84GameCenterManager.playerAuthenticated -= OnGameCenterAuthenticated;
	}
	
	// Use this for initialization
	void Start () 
	{
		gameState = GameState.Instance;
		GameCenterInitialPosition = GameCenterButton.transform.localPosition;
		isInitialized = true;
	}
	
	private void OnGameCenterAuthenticated()
	{
		GameCenterButton.transform.localPosition = GameCenterInitialPosition;
		GameCenterButton.gameObject.GetComponent<AspectRatioScaler>().ApplyModifications();
	}
	
	public void OnDisplayed()
	{
		CurrentCoinsText.Text =  GameState.Instance.Coins.ToString("n0");
		CurrentGrubsText.Text = GameState.Instance.GrubCount.ToString();

		string level = GameState.Instance.CurrentLevel.ToString();
		// Level 75 is handled as the top level: the label gets the localized max suffix, the
		// marker is pinned to the path end and the remaining distance is blanked.
		if(GameState.Instance.CurrentLevel == 75)
		{
			level += " " + Localization.instance.Get ("Generic.Max");
		} 
		MultiplierText.Text = level;

		HighestScoreText.Text = GameState.Instance.HighestScore.ToString("n0");
		LongestRunText.Text = GameState.Instance.LongestRun.ToString("n0")+" m";
		MostCoinsText.Text = GameState.Instance.MostCoins.ToString("n0");
		TotalGamesText.Text = GameState.Instance.TotalGames.ToString("n0");
		TotalDistanceText.Text = GameState.Instance.TotalDistance.ToString("n0")+" m";
		TotalCoinsText.Text = GameState.Instance.TotalCoins.ToString("n0");

		// Distance needed for the level is L³ + 500L; level 10 gives 1000 + 5000 = 6000 m.
		long distanceRequiredToLevelUp = gameState.CurrentLevel*gameState.CurrentLevel*gameState.CurrentLevel
				+ 500 * gameState.CurrentLevel;
		
		// Fraction of the level covered, e.g. 3000 of 6000 gives 0.5, which places the marker
		// halfway along the path.
		float lerpAmount = (float)gameState.DistanceInCurrentLevel / (float)distanceRequiredToLevelUp;
		if(gameState.CurrentLevel == 75)
		{
			lerpAmount = 1f;
		}
		Vector3 localZennoroPos = iTween.PointOnPath(GameOverPanel.LocalPathPoints, lerpAmount);
		
		// The path point is local to the green hill, so it is converted to world space before the
		// fixed offsets are applied.
		Vector3 zennoroPos = GreenHillGameObject.transform.localToWorldMatrix.MultiplyPoint3x4(localZennoroPos);
		zennoroPos.x -= 30f;
		ZennoroGameObject.transform.position = zennoroPos;
		Vector3 pos = ZennoroGameObject.transform.position;
		pos.y += 0.05f;
		ZennoroGameObject.transform.position = pos;
		
		AspectRatioScaler scale = (AspectRatioScaler)ZennoroGameObject.GetComponent(typeof(AspectRatioScaler));
		if(scale)
		{
			scale.ApplyModifications();
		}
		
		
		if( gameState.CurrentLevel == 75 )
		{
			NextLevelDistanceText.Text = "";
		}
		else
		{
			// Remaining distance, e.g. 6000 − 3000 = 3000 m.
			NextLevelDistanceText.Text = (distanceRequiredToLevelUp-gameState.DistanceInCurrentLevel).ToString()+" m";
		}
		
		
		int layerMaskId = LayerMask.NameToLayer("Mask");
		LevelMeterMask.layer = layerMaskId;
		GreenHillGameObject.layer = layerMaskId;
		TopBGGameObject.layer = layerMaskId;
		
		// Only direct children of the top background are moved to the Mask layer.
		int count = TopBGGameObject.transform.GetChildCount();
		for (int i=0; i< count; i++)
		{
		    TopBGGameObject.transform.GetChild(i).gameObject.layer = layerMaskId;
		}
		
		
		LevelMeterMask.transform.localPosition = ZennoroGameObject.transform.localPosition;
	}
	
	void OnGameCenterPressed()
	{
		F84GameCenterBinding.ShowLeaderboard();
	}
	void OnGooglePlayServicesPressed()
	{
		// Without a connection the press only starts sign-in; the leaderboards need another press.
		if(F84GooglePlayGameServices.IsConnected())
		{
			F84GooglePlayGameServices.ShowLeaderboards();
		}
		else
		{
			F84GooglePlayGameServices.BeginUserInitiatedSignIn ();
		}
	}
	void OnBackPressed()
	{
		UIPanelManager.instance.BringIn( "LevelSelectPanel" );
	}
}
