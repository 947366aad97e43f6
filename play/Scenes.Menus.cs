using UnityEngine;

// The phone build's menu panels: their scripts, buttons and texts.
public static partial class Scenes
{
	static partial void Menus(Transform panels, GameObject music)
	{
		MainMenuPanel mainMenu = Script<MainMenuPanel>(panels, "MainMenuPanel");
		mainMenu.MusicSources = MenuSources(music);
		OptionsPanel options = Script<OptionsPanel>(panels, "OptionsPanel");
		options.MusicMgr = music.GetComponent<MusicManager>();
		options.StorePanel = panels.Find("MoreCoinsPanel").GetComponent<MoreCoinsPanel>();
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
}
