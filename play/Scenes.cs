using UnityEngine;

// The game's scenes as their scene files held them, built in code; Engine.LoadScene runs a builder, then wires the
// defaults and placeholders and sends Awake. The scenes grow as the game's files join the build.
public static class Scenes
{
	// The phone build's panels, under the names the code brings them in by. A panel's index is its place here
	// (UIPanel.Type: 1 = Game, 7 = Pause); the first is shown at the start.
	static readonly string[] GamePanels =
	{
		"MainMenuPanel", "GameplayPanel", "LevelSelectPanel", "GameOverPanel", "ObjectivesPanel", "OptionsPanel", "StatsPanel",
		"PausePanel", "StorePanel", "MoreCoinsPanel", "ObjectivesEarnedPanel", "RibMinigamePanel", "SkillzGameOverPanel"
	};

	// The Facebook page's own panels, and those of the gameplay scene its data bundle holds.
	static readonly string[] FacebookPanels = { "FacebookInboxPanel", "FacebookSendGiftsPanel", "FacebookInvitePanel", "FacebookStorePanel" };
	static readonly string[] FacebookGamePanels =
	{
		"MainMenuPanel", "GameplayPanel", "LevelSelectPanel", "GameOverPanel", "MissionsPanel", "StatsPanel", "ObjectivesPanel",
		"PausePanel", "OptionsPanel", "StorePanel", "MoreCoinsPanel"
	};

	// The phone build's scene.
	public static void Game()
	{
		Engine.NameLayer(13, "Mask");
		GameObject music = Shared("GUICamera");
		Make("MaskCamera").AddComponent<Camera>().depth = 2f;
		Make("MogaControllerManager").AddComponent<Moga_ControllerManager>();
		Make("InputManager").AddComponent<InputManager>();
		Make("VungleManager").AddComponent<VungleManager>();
		Make("F84SkillzManager").AddComponent<F84SkillzManager>();
		Transform panels = Panels("PanelManager", GamePanels, true).transform;
		MainMenuPanel mainMenu = Script<MainMenuPanel>(panels, "MainMenuPanel");
		mainMenu.MusicSources = MenuSources(music);
		MoreCoinsPanel moreCoins = Script<MoreCoinsPanel>(panels, "MoreCoinsPanel");
		OptionsPanel options = Script<OptionsPanel>(panels, "OptionsPanel");
		options.MusicMgr = music.GetComponent<MusicManager>();
		options.StorePanel = moreCoins;
		options.MusicSources = MenuSources(music);
		GameOverPanel gameOver = Script<GameOverPanel>(panels, "GameOverPanel");
		gameOver.MusicMgr = music.GetComponent<MusicManager>();
		gameOver.MenuMusicLoop = music.GetComponent<AudioMenuMusicLoop>();
		gameOver.mainMenuPanel = mainMenu;
		Script<StatsPanel>(panels, "StatsPanel");
		Script<ObjectivesPanel>(panels, "ObjectivesPanel");
		Script<ObjectivesEarnedPanel>(panels, "ObjectivesEarnedPanel");
		Script<SkillzGameOverPanel>(panels, "SkillzGameOverPanel").MenuMusicLoop = music.GetComponent<AudioMenuMusicLoop>();
	}

	// The Facebook canvas build's scene; its gameplay part comes in the data bundle (scene "FacebookGameplayScene").
	public static void Facebook()
	{
		Engine.NameLayer(17, "Mask");
		Shared("FacebookUiCamera");
		Make("GUICamera").AddComponent<Camera>().orthographic = true;
		Make("MaskCamera").AddComponent<Camera>().depth = 2f;
		Make("FacebookMaskCamera").AddComponent<Camera>().depth = 3f;
		Panels("FacebookPanelManager", FacebookPanels, false);
		Engine.RegisterScene("FacebookGameplayScene", FacebookGameplay);
	}

	// The gameplay scene of the Facebook build's data bundle, loaded into the page's scene (its music is there).
	public static void FacebookGameplay()
	{
		UIPanelManager manager = Panels("PanelManager", FacebookGamePanels, true);
		Transform panels = manager.transform;
		GameObject music = GameObject.FindGameObjectWithTag("AudioListener");
		FacebookMainMenuPanel mainMenu = Script<FacebookMainMenuPanel>(panels, "MainMenuPanel");
		mainMenu.uiPanelManager = manager;
		mainMenu.MusicSources = MenuSources(music);
		FacebookGameOverPanel gameOver = Script<FacebookGameOverPanel>(panels, "GameOverPanel");
		gameOver.uiPanelManager = manager;
		gameOver.MusicMgr = music.GetComponent<MusicManager>();
		gameOver.MenuMusicLoop = music.GetComponent<AudioMenuMusicLoop>();
		Script<FacebookStatsPanel>(panels, "StatsPanel").uiPanelManager = manager;
		Script<FacebookObjectivesPanel>(panels, "ObjectivesPanel").uiPanelManager = manager;
	}

	// Sets (or clears) a build's GameState flag; call before the scene loads. False when there is no such build.
	public static bool SetBuild(string build, bool on)
	{
		switch (build)
		{
			case "nook":
				GameState.NOOK = on;
				return true;
			case "amazon":
				GameState.AMAZON = on;
				return true;
			case "fortumo":
				GameState.ANDROID_FORTUMO_BILLING = on;
				return true;
			case "ouya":
				GameState.OUYA = on;
				return true;
			case "facebook":
				GameState.FACEBOOK = on;
				return true;
		}
		return false;
	}

	// What both builds hold: the main camera, the GUI camera (named uiCamera), the UI manager, the sound player, and the
	// music: the "AudioListener"-tagged object (menu music and jingle sources, MusicManager playing the run's "Set1"
	// tracks through the "Music Player" sources, the menu loop). Returns the music object.
	static GameObject Shared(string uiCamera)
	{
		Make("Main Camera", "MainCamera").AddComponent<Camera>();
		GameObject gui = Make(uiCamera);
		gui.layer = 8;
		Camera camera = gui.AddComponent<Camera>();
		camera.orthographic = true;
		camera.depth = 1f;
		Make("UIManager").AddComponent<UIManager>();
		Make("AudioMgr").AddComponent<AudioMgr>();
		GameObject player = Make("Music Player");
		player.AddComponent<AudioSource>();
		player.AddComponent<AudioSource>();
		GameObject music = Make("AudioListener", "AudioListener");
		music.AddComponent<AudioListener>();
		AudioSource menu = music.AddComponent<AudioSource>();
		menu.clip = Clip("MenuMusic", 60f);
		menu.loop = true;
		music.AddComponent<AudioSource>();
		MusicManager manager = music.AddComponent<MusicManager>();
		manager.TagSets = new[] { "Set1" };
		manager.Clips = new[] { new ManagedAudioClip(Clip("RunMusic1", 90f), "Set1", 2), new ManagedAudioClip(Clip("RunMusic2", 90f), "Set1", 1) };
		music.AddComponent<AudioMenuMusicLoop>();
		return music;
	}

	// A menu panel's MusicSources: the music object's two sources, then room for the Music Player's.
	static AudioSource[] MenuSources(GameObject music)
	{
		AudioSource[] own = music.GetComponents<AudioSource>();
		AudioSource[] sources = new AudioSource[own.Length + GameObject.Find("Music Player").GetComponents<AudioSource>().Length];
		own.CopyTo(sources, 0);
		return sources;
	}

	static AudioClip Clip(string name, float seconds)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = seconds;
		return clip;
	}

	static T Script<T>(Transform manager, string panel) where T : Component
	{
		return manager.Find(panel).gameObject.AddComponent<T>();
	}

	// A UIPanelManager with a child panel of each name (a UIPanel; the panel's game script joins it as it compiles).
	static UIPanelManager Panels(string name, string[] panels, bool showFirst)
	{
		GameObject manager = Make(name);
		for (int i = 0; i < panels.Length; i++)
		{
			GameObject panel = Make(panels[i]);
			panel.transform.parent = manager.transform;
			panel.AddComponent<UIPanel>().index = i;
			panel.SetActive(showFirst && i == 0);
		}
		return manager.AddComponent<UIPanelManager>();
	}

	static GameObject Make(string name, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		return go;
	}
}
