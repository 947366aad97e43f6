using UnityEngine;

public static partial class Scenes
{
	// The Facebook page's own panels, and those of the gameplay scene its data bundle holds.
	static readonly string[] FacebookPanels = { "FacebookInboxPanel", "FacebookSendGiftsPanel", "FacebookInvitePanel", "FacebookStorePanel" };
	static readonly string[] FacebookGamePanels =
	{
		"MainMenuPanel", "GameplayPanel", "LevelSelectPanel", "GameOverPanel", "MissionsPanel", "StatsPanel", "ObjectivesPanel",
		"PausePanel", "OptionsPanel", "StorePanel", "MoreCoinsPanel"
	};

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
}
