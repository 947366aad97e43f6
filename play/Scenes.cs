using System;
using System.Reflection;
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

	// Each build's GameState flag.
	static readonly string[,] BuildFlags = { { "nook", "NOOK" }, { "amazon", "AMAZON" }, { "fortumo", "ANDROID_FORTUMO_BILLING" }, { "ouya", "OUYA" }, { "facebook", "FACEBOOK" } };

	// The phone build's scene.
	public static void Game()
	{
		Engine.NameLayer(13, "Mask");
		Shared("GUICamera");
		Make("MaskCamera").AddComponent<Camera>().depth = 2f;
		Make("MogaControllerManager").AddComponent<Moga_ControllerManager>();
		Panels("PanelManager", GamePanels, true);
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

	// The gameplay scene of the Facebook build's data bundle.
	public static void FacebookGameplay()
	{
		Panels("PanelManager", FacebookGamePanels, true);
	}

	// Sets (or clears) a build's GameState flag; call before the scene loads. False when there is no such build or
	// GameState is not in the build yet.
	public static bool SetBuild(string build, bool on)
	{
		Type gameState = typeof(Extensions).Assembly.GetType("GameState");
		for (int i = 0; i < BuildFlags.GetLength(0); i++)
			if (BuildFlags[i, 0] == build && gameState != null)
			{
				gameState.GetField(BuildFlags[i, 1], BindingFlags.Public | BindingFlags.Static).SetValue(null, on);
				return true;
			}
		return false;
	}

	// What both builds hold: the main camera, the GUI camera (named uiCamera), the UI manager, the music.
	static void Shared(string uiCamera)
	{
		Make("Main Camera", "MainCamera").AddComponent<Camera>();
		GameObject gui = Make(uiCamera);
		gui.layer = 8;
		Camera camera = gui.AddComponent<Camera>();
		camera.orthographic = true;
		camera.depth = 1f;
		Make("UIManager").AddComponent<UIManager>();
		GameObject music = Make("AudioListener", "AudioListener");
		music.AddComponent<AudioListener>();
		music.AddComponent<AudioSource>().loop = true;
		GameObject player = Make("Music Player");
		player.AddComponent<AudioSource>().loop = true;
		player.AddComponent<AudioSource>().loop = true;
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
