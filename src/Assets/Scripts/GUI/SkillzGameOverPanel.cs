/*
 * Fills the distance, coin and score texts from GameState when enabled and reports the run's end
 * to SessionStats. It then counts down five seconds before finishing the match, showing the level
 * select panel and restarting menu music. The countdown uses real time, so it keeps running
 * whatever the time scale is.
 */
using UnityEngine;

public class SkillzGameOverPanel : MonoBehaviour {
	
	public SpriteText distanceText;
	public SpriteText coinsText;
	public SpriteText scoreText;
	public SpriteText autoSubmitText;
	
	public AudioMenuMusicLoop MenuMusicLoop;

	private GameState gameState = null;
	private float currSecondsUntilAutoSumbit = 0;
	private static int SECONDS_UNTIL_AUTO_SUBMIT = 5;
	
	private float currentTime = 0;
	private float _deltaTime = 0;
	
	void Awake()
	{
		gameState = GameState.Instance;
	}
	
	void OnEnable()
	{
		if(gameState == null)
		{
			return;
		}
		distanceText.Text = gameState.CurrentDistance.ToString("n0")+"m";
		coinsText.Text = gameState.CurrentCoins.ToString("n0");
		scoreText.Text = gameState.CurrentScore.ToString("n0");
		currentTime = Time.realtimeSinceStartup;
		currSecondsUntilAutoSumbit = SECONDS_UNTIL_AUTO_SUBMIT;

        SessionStats.Instance.OnSkillzRunEnd(gameState.CurrentDistance, gameState.CurrentCoins, gameState.CurrentScore);
	}
			
	void Update()
	{
		// OnEnable resets currentTime, so the first frame's delta leaves out any time the panel
		// spent disabled.
		_deltaTime = Time.realtimeSinceStartup - currentTime;
		currentTime = Time.realtimeSinceStartup;
		
		if(currSecondsUntilAutoSumbit > 0)
		{
			currSecondsUntilAutoSumbit -= _deltaTime;
			autoSubmitText.Text = Localization.instance.Get("SkillzGameOver.AutoSubmit").Replace("%N", Mathf.CeilToInt(currSecondsUntilAutoSumbit).ToString());
			if(currSecondsUntilAutoSumbit <= 0)
			{
				SubmitScoreToSkillz();
			}
		}
	}

	private void SubmitScoreToSkillz() 
	{
		Debug.Log("SkillzGameOverPanel::SubmitScoreToSkillz");
		// A negative value keeps Update out of the countdown branch, so the score is submitted
		// once per enable.
		currSecondsUntilAutoSumbit = -1;
		F84SkillzManager.instance.finishMatch();
		
		UIPanelManager.instance.BringIn("LevelSelectPanel");
		
		MenuMusicLoop.PlayMenuMusic();
	}
}
