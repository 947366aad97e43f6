using UnityEngine;

// The studio's wrapper around the Skillz SDK (absent here), which carries game rules. Outside a
// match it hands on the player's own upgrades and level and Unity's randomness. A match, launched
// by Skillz through OnMatchWillBegin, is the same for every player: a track seeded by the match,
// fixed upgrades and speed-up, no consumables, the Skillz flag; its score is reported at its end.
public class F84SkillzManager : MonoBehaviour
{
	private const float NormalSecondsToMaxAcceleration = 200.0f;
	private const float MatchSecondsToMaxAcceleration = 120.0f;
	private const int MatchUpgradeLevel = 5;
	private const int MatchPlayerLevel = 1;
	
	public Texture flagTexture;
	
	private static F84SkillzManager _instance;
	private System.Random matchRandom;
	private float scoreFraction;
	
	public static F84SkillzManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new GameObject("F84SkillzManager").AddComponent<F84SkillzManager>();
			}
			return _instance;
		}
	}
	
	public bool inGame
	{
		get { return matchRandom != null; }
	}
	
	public bool consumablesAllowed
	{
		get { return !inGame; }
	}
	
	public float SecondsToMaxAcceleration
	{
		get { return inGame ? MatchSecondsToMaxAcceleration : NormalSecondsToMaxAcceleration; }
	}
	
	public int CoinMagnetLevel
	{
		get { return inGame ? MatchUpgradeLevel : GameState.Instance.CoinMagnetLevel; }
	}
	
	public int BoostLevel
	{
		get { return inGame ? MatchUpgradeLevel : GameState.Instance.BoostLevel; }
	}
	
	public int CoinValueLevel
	{
		get { return inGame ? MatchUpgradeLevel : GameState.Instance.CoinValueLevel; }
	}
	
	public int MegaCoinLevel
	{
		get { return inGame ? MatchUpgradeLevel : GameState.Instance.MegaCoinLevel; }
	}
	
	private void Awake()
	{
		_instance = this;
	}
	
	private void OnEnable()
	{
		GameState.StartNewGame += OnStartNewGame;
		GameState.GameOver += OnGameOver;
	}
	
	private void OnDisable()
	{
		GameState.StartNewGame -= OnStartNewGame;
		GameState.GameOver -= OnGameOver;
	}
	
	// The score multiplier: the player's level (the same for everyone in a match).
	public int getPlayerLevel()
	{
		return inGame ? MatchPlayerLevel : GameState.Instance.CurrentLevel;
	}
	
	// Like Random.Range: ints max-exclusive, floats inclusive; from the match's seed in a match.
	public int RandomRange(int min, int max)
	{
		if(!inGame)
		{
			return Random.Range(min, max);
		}
		return min + (int)(matchRandom.NextDouble() * (max - min));
	}
	
	public float RandomRange(float min, float max)
	{
		if(!inGame)
		{
			return Random.Range(min, max);
		}
		return min + (float)matchRandom.NextDouble() * (max - min);
	}
	
	// Points for the metres run this frame: (level + levelOffset) a metre, fractions carried over.
	public long getScoreIncrease(float displacement, float levelOffset)
	{
		scoreFraction += displacement * (getPlayerLevel() + levelOffset);
		long increase = (long)scoreFraction;
		scoreFraction -= increase;
		return increase;
	}
	
	// Skillz launches the game into a match (matchInfo: the match's seed): a run starts as from "play now".
	public void OnMatchWillBegin(string matchInfo)
	{
		int seed;
		int.TryParse(matchInfo, out seed);
		matchRandom = new System.Random(seed);
		Debug.Log("Skillz match begins, seed " + seed);
		
		Time.timeScale = 1.0f;
		GameObject audioListener = GameObject.FindGameObjectWithTag("AudioListener");
		audioListener.GetComponent<MusicManager>().Play("Set1");
		audioListener.GetComponent<AudioSource>().Stop();
		UIPanelManager.instance.BringIn("GameplayPanel");
		GameState.FireEventStartNewGame();
	}
	
	public void finishMatch()
	{
		Debug.Log("Skillz match finished, score " + GameState.Instance.CurrentScore.ToString("n0") + " reported");
		matchRandom = null;
	}
	
	public void abortMatch(bool returnToSkillz)
	{
		Debug.Log("Skillz match aborted" + (returnToSkillz ? ", back to Skillz" : ""));
		matchRandom = null;
	}
	
	private void OnStartNewGame()
	{
		scoreFraction = 0.0f;
	}
	
	private void OnGameOver()
	{
		if(inGame)
		{
			UIPanelManager.instance.BringIn("SkillzGameOverPanel");
		}
	}
}
