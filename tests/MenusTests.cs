/*
 * Plays the phone build's menus through console commands and reads back what the game printed.
 * Start resets the engine, sets the platform and device language, points the console at the shared
 * writer, loads the scene and runs the commands. Save writes prefs before a launch, so a test sets
 * up its save and then launches on it. Count tallies literal lines in the printed text. Build
 * flags and static switches a test turns on are turned off again in finally blocks, so they don't
 * reach other tests.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The phone build's menus, played from the start through the console (each Start is a fresh launch on the same data).
public class MenusTests : EngineTest
{
	// The device's language at the next launch.
	SystemLanguage language = SystemLanguage.English;

	string Start(params string[] commands)
	{
		return Start(RuntimePlatform.Android, commands);
	}

	// A launch on the data saved so far, then the commands; what was printed since the launch.
	string Start(RuntimePlatform platform, params string[] commands)
	{
		Engine.Reset();
		Application.platform = platform;
		Application.systemLanguage = language;
		// The writer holds everything printed since the test's first launch. Its length before
		// this one marks where this launch's output begins.
		int from = output.GetStringBuilder().Length;
		Console.SetOut(output);
		Engine.LoadScene(Scenes.Game);
		// One frame lets the scene's objects start before any command runs.
		Engine.Frame();
		Type(commands);
		return output.ToString().Substring(from);
	}

	static void Save(string key, object value)
	{
		// Only ints are stored as ints. Anything else, longs included, is stored as text, which is
		// how this class saves coins, distances and ticks.
		if (value is int)
			PlayerPrefs.SetInt(key, (int)value);
		else
			PlayerPrefs.SetString(key, value.ToString());
	}

	static int Count(string text, string line)
	{
		// The line is escaped, so "[X]" and "[ ]" match as written and not as character classes.
		return Regex.Matches(text, Regex.Escape(line)).Count;
	}

	[Fact]
	public void TheTitleScreenPlaysItsIntroAndMusicAndEachButtonBringsItsPanel()
	{
		string shown = Start("wait 1");
		Assert.Equal(new Vector3(0f, 3f, 0f), UIPanelManager.instance.transform.Find("MainMenuPanel/TopBG").position);
		shown += Type("tap Objectives", "key Escape", "tap Back", "tap Stats", "tap Back", "tap Back", "tap Options", "tap Back", "tap Back", "tap Store");

		// The menus run with time stopped.
		Assert.Equal(0f, Time.timeScale);
		AudioSource menuMusic = GameObject.FindGameObjectWithTag("AudioListener").GetComponent<AudioSource>();
		Assert.True(menuMusic.isPlaying);
		Assert.Equal(GameState.Instance.MusicVolume, menuMusic.volume);
		Assert.Contains("[Xplode] promotion requested", shown);
		// Every panel change prints a line starting with "Panel: ", and their order shows where
		// each Back and back key led.
		string[] panels = Array.FindAll(shown.Split(Environment.NewLine), line => line.StartsWith("Panel: "));
		// Leaving Objectives, Stats or Options goes through level select before the main menu, so
		// each takes two steps back.
		Assert.Equal(new[] { "Panel: ObjectivesPanel", "Panel: LevelSelectPanel", "Panel: MainMenuPanel", "Panel: StatsPanel", "Panel: LevelSelectPanel",
			"Panel: MainMenuPanel", "Panel: OptionsPanel", "Panel: LevelSelectPanel", "Panel: MainMenuPanel", "Panel: StorePanel" }, panels);
	}

	[Fact]
	public void TheBackKeyOnTheTitleScreenQuits()
	{
		// With no popup showing, the back key on the title screen asks the app to quit.
		Start("key Escape");

		Assert.True(Application.quitRequested);
	}

	[Theory]
	[InlineData("Yes", 0)]
	[InlineData("No", 0)]
	[InlineData("Later", 5)]
	public void TheRatePromptComesOnTheThirdLaunchAndItsAnswerSetsTheNextOne(string answer, int next)
	{
		// The first two launches never show the prompt; the third does, whatever the answer.
		Assert.DoesNotContain("rate Survival Run", Start() + Start());
		string shown = Start("tap " + answer);

		Assert.Contains("[dialog] Would you like to rate Survival Run?", shown);
		// Yes and No set the next target to 0, and Later sets it to 5. The launch count starts
		// over at 0 in every case.
		Assert.Equal(next, GameState.Instance.TargetLaunchCountForRate);
		Assert.Equal(0, GameState.Instance.LaunchCount);
		Assert.Equal(answer == "Yes", shown.Contains("OpenURL: itms-apps://"));
		// After Later, two more launches don't reach 5. After Yes or No, five more launches never
		// ask.
		Assert.DoesNotContain("rate Survival Run", Start() + Start() + (next == 0 ? Start() + Start() + Start() : ""));
	}

	[Fact]
	public void EveryTenthStartChecksTheVersionAndANewerOneBringsTheUpdateNote()
	{
		// The update host answers 1.5, newer than the v1.4 the options screen shows.
		Engine.Hosts["updates.example"] = VersionServer.Start("1.5");
		// With AppStarts at 8, the ninth launch doesn't check and the tenth does.
		Save("AppStarts", 8);
		Assert.DoesNotContain("checking version", Start());
		string shown = Start("wait 1", "screen");

		Assert.Contains("checking version", shown);
		Assert.Contains("Popup: OkayButtonDialog", shown);
		Assert.Contains("  Heading: Update Available", shown);
	}

	[Fact]
	public void LevelSelectShowsTheHighScoreGearRibCountdownAndFollowsTheArrows()
	{
		Save("HighestScore", 123456L);
		Save("CurrentGear0", (int)StoreItem.Gear.HikingBoots);
		Save("CurrentGear1", (int)StoreItem.Gear.Rib);
		Save("GearRib", 1);
		// The rib minigame was last played an hour before launch.
		Save("LastRibMinigamePlayTime", DateTime.Now.AddHours(-1).Ticks);
		string shown = Start("tap Play", "tap RightArrow", "screen");

		Assert.Contains("  HighScoreText: 123,456", shown);
		Assert.Contains("  GearIconHikingBoots: HIKING BOOTS", shown);
		Assert.Contains("  GearIconRib: RIB", shown);
		Assert.DoesNotContain("QuestionIcon", shown);
		Assert.DoesNotContain("GearIconKayak", shown);
		Assert.Contains("  RibMinigameAvailableText: AVAILABLE IN", shown);
		// The countdown must read 22 or 23 hours, a day's wait less the hour already gone.
		Assert.Matches("  RibMinigameTimeText: 2[23]:[0-5][0-9]:[0-5][0-9]", shown);
		Assert.Contains("  PlayText: RIDE", shown);
		LevelSelectPanel level = GameObject.Find("LevelSelectPanel").GetComponent<LevelSelectPanel>();
		Assert.Equal(Color.white, level.LeftButtonMeshRenderer.material.color);
		Type("tap RightArrow");
		// After the second arrow, the right button turns grey at 30/255 and item 2 is snapped in
		// place.
		Assert.Equal(new Color(30f / 255f, 30f / 255f, 30f / 255f), level.RightButtonMeshRenderer.material.color);
		Assert.Equal(2, level.ScrollList.SnappedItem.Index);
	}

	[Fact]
	public void WithoutTheRibTheRibModeOffersToBuyItAndPlayRunsOnTheFirstMode()
	{
		string shown = Start("tap Play", "tap RightArrow", "screen", "tap Play");

		Assert.Contains("  RibMinigameFlavorText: GET THE RIB TO PLAY", shown);
		Assert.DoesNotContain("RibMinigameAvailableText", shown);
		Assert.Contains("  PlayText: BUY RIB", shown);
		// The substring ends right after the first MoreCoinsPanel line (21 is the length of
		// "Panel: MoreCoinsPanel"). This confirms Play, without the rib, opened that panel.
		Assert.EndsWith("Panel: MoreCoinsPanel", shown.Substring(0, shown.IndexOf("Panel: MoreCoinsPanel") + 21));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void TheStatsScreenShowsTheLifetimeFiguresFromItsFirstVisit()
	{
		Save("Coins", 1234L);
		Save("GrubCount", 5);
		Save("TotalGames", 7);
		Save("LongestRun", 4321L);
		Save("CurrentLevel", 2);
		Save("DistanceInCurrentLevel", 100L);
		string shown = Start("tap Stats", "screen");

		Assert.Contains("  CurrentCoinsText: 1,234", shown);
		Assert.Contains("  CurrentGrubsText: 5", shown);
		Assert.Contains("  TotalGamesText: 7", shown);
		Assert.Contains("  LongestRunLabel: Longest Run", shown);
		Assert.Contains("  LongestRunText: 4,321 m", shown);
		Assert.Contains("  MultiplierText: 2", shown);
		// At level 2 with 100 m done, 908 m remain to the next level.
		Assert.Contains("  NextLevelDistanceText: 908 m", shown);
	}

	[Fact]
	public void AtTheTopLevelTheStatsSayMaxAndNoDistanceIsLeft()
	{
		Save("CurrentLevel", 75);
		string shown = Start("tap Stats", "screen");

		// At level 75 the multiplier reads MAX and the next-level row is not printed at all.
		Assert.Contains("  MultiplierText: 75 MAX", shown);
		Assert.DoesNotContain("NextLevelDistanceText", shown);
	}

	[Fact]
	public void TheObjectivesScreenListsAll32WithTheirEarnedMarksOnEachVisit()
	{
		Save("SingleScore0", 1);
		Save("GearBought2", 1);
		string shown = Start("tap Objectives", "key Escape", "tap Back", "tap Objectives", "screen");

		// The second visit rebuilds the same 32 rows instead of adding to them. Two are earned
		// from the saved SingleScore0 and GearBought2, and 30 are not.
		Assert.Equal(32, Count(shown, "  TitleText: "));
		Assert.Equal(2, Count(shown, "  Earned: [X]"));
		Assert.Equal(30, Count(shown, "  NotEarned: [ ]"));
		Assert.Contains("  TitleText: Trail Rookie" + Environment.NewLine + "  DescriptionText: Score 10,000 in one run" + Environment.NewLine + "  Earned: [X]", shown);
		Assert.Contains("  TitleText: Super Hunter Gatherer", shown);
		Assert.Equal(32, GameObject.Find("ObjectivesList").GetComponent<UIScrollList>().Count);
	}

	[Theory]
	[InlineData(6, true)]
	[InlineData(2, false)]
	public void TheObjectivesEarnedInARunAreListedThenTheResultsThenBackToLevelSelect(int earned, bool scrollbar)
	{
		Start();
		for (int i = 0; i < earned; i++)
			GameState.Instance.SetIsObjectiveEarned(GameState.SaveKey.Jump + i, true);
		// The earned panel is brought in directly, with no run played.
		UIPanelManager.instance.BringIn("ObjectivesEarnedPanel");
		string shown = Type("screen", "tap Next", "screen", "tap Back");

		Assert.Equal(earned, Count(shown, "  Earned: [X]"));
		Assert.Contains("  TitleText: Jumper", shown);
		Assert.Equal(scrollbar, UIPanelManager.instance.transform.Find("ObjectivesEarnedPanel").GetComponent<ObjectivesEarnedPanel>().Slidebar.enabled);
		Assert.Contains("Panel: GameOverPanel", shown);
		Assert.Contains("  CurrentScoreText: 0", shown);
		Assert.Contains("Panel: LevelSelectPanel" + Environment.NewLine, shown);
		// The results show a score of 0, Back leads to level select, and the last line printed is
		// the promotion request.
		Assert.EndsWith("[Xplode] promotion requested (none shown)" + Environment.NewLine, shown);
	}

	[Fact]
	public void TheOptionsAreSavedAndReadBackByTheNextLaunch()
	{
		// The first launch sets the options and leaves with the back key. The second only reads
		// them, so every value checked comes from the save.
		Start("tap Options", "tap Music25", "tap Sound75", "tap Sensitivity0", "tap Tutorial", "tap Training", "key Escape");
		string shown = Start("tap Options", "wait 0.1", "screen");

		// Music at 25% gives the music player a volume of 0.25, and sound at 75% gives the
		// listener 0.75.
		Assert.Equal(0.25f, GameState.Instance.MusicVolume, 3);
		Assert.Equal(0.75f, AudioListener.volume, 3);
		Assert.Equal(0.25f, GameObject.Find("Music Player").GetComponent<AudioSource>().volume, 3);
		Assert.Contains("  MusicSlider: 25%", shown);
		Assert.Contains("  SoundSlider: 75%", shown);
		Assert.Contains("  SensitivitySlider: 0%", shown);
		Assert.Contains("  TutorialOff: OFF", shown);
		Assert.Contains("  TrainingOn: ON", shown);
		Assert.DoesNotContain("TutorialOn", shown);
		Assert.Contains("  VersionText: Survival Run: v1.4", shown);
	}

	[Fact]
	public void RestoringPurchasesShowsProcessingAndFindsNothingBought()
	{
		// The static billing switch stays set only for this test; finally clears it even when an
		// assert fails.
		GameState.ANDROID_FORTUMO_BILLING = true;
		try
		{
			string shown = Start("tap Options", "wait 0.1", "tap RestorePurchases", "screen", "wait 0.1", "screen");

			Assert.Contains("restore purchases", shown);
			// PROCESSING shows on the first screen but is gone 0.1 seconds later, so it is printed
			// once.
			Assert.Equal(1, Count(shown, "  Processing: PROCESSING..."));
			Assert.False(GameState.Instance.CoinCounterfeit);
			Assert.False(GameState.Instance.PremiumCounterfeit);
		}
		finally
		{
			GameState.ANDROID_FORTUMO_BILLING = false;
		}
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, "", "ControllerHelpLabel", "FriendMarkersLabel|RestorePurchasesLabel")]
	[InlineData(RuntimePlatform.IPhonePlayer, "", "FriendMarkersLabel: GAME CENTER FRIENDS|MoreGamesLabel", "ControllerHelpLabel|RestorePurchasesLabel")]
	[InlineData(RuntimePlatform.Android, "nook", "ControllerHelpLabel", "FriendMarkersLabel|RestorePurchasesLabel|MoreGamesLabel")]
	[InlineData(RuntimePlatform.Android, "fortumo", "RestorePurchasesLabel|ControllerHelpLabel", "FriendMarkersLabel")]
	public void EachBuildShowsItsOwnRows(RuntimePlatform platform, string build, string shownRows, string hiddenRows)
	{
		Scenes.SetBuild(build, true);
		try
		{
			string shown = Start(platform, "screen", "tap Options", "wait 0.1", "screen", "tap Back", "tap Back", "tap Play", "tap Back", "tap Play", "screen");

			// Each row to be shown must be printed with its two-space indent. Hidden rows must not
			// appear on any of the three screens.
			foreach (string row in shownRows.Split('|'))
				Assert.Contains("  " + row, shown);
			foreach (string row in hiddenRows.Split('|'))
				Assert.DoesNotContain("  " + row, shown);
			// One build lowers the Store button to -2, and the others keep it at -1.5.
			Assert.Equal(build == "nook" ? -2f : -1.5f, UIPanelManager.instance.transform.Find("MainMenuPanel/BottomBG/Store").localPosition.y);
		}
		finally
		{
			Scenes.SetBuild(build, false);
		}
	}

	[Fact]
	public void TheNookBuildsStoreOffersEachLikeOnceFor500CoinsThenDropsTheTitle()
	{
		GameState.NOOK = true;
		try
		{
			string shown = Start("tap Store", "tap LikeSurvivalRun", "tap LikeSurvivalRun", "tap LikeF84Games", "wait 0.1", "screen");

			// Each like pays 500 coins, once only. Two different likes give 1000, and the second
			// tap on the same one finds no active button.
			Assert.Equal(1000L, GameState.Instance.Coins);
			Assert.Contains("OpenURL: http://www.facebook.com/ExampleRunnerGame", shown);
			Assert.Contains("tap: no dialog answer or active button named 'LikeSurvivalRun'", shown);
			Assert.DoesNotContain("FreeCoinsTitle", shown);
			Assert.Contains("  Coins: 1,000", shown);
		}
		finally
		{
			GameState.NOOK = false;
		}
	}

	[Fact]
	public void PopupsComeOneAtATimeAndTheBackKeyWaitsForThem()
	{
		// The disconnect raises a dialog, and the help popup queues behind it. The back key
		// pressed then neither closes them nor leaves Options.
		Start("tap Options", "connect moga", "disconnect moga", "tap ControllerHelp", "key Escape");
		string[] screens = { null, Type("screen"), Type("tap Okay", "wait 0.1", "screen"), Type("tap HideMogaControls", "wait 0.1", "screen") };

		Assert.Contains("Popup: OkayButtonDialog", screens[1]);
		Assert.Contains("  Heading: Controller Disconnected", screens[1]);
		Assert.DoesNotContain("MogaPro", screens[1]);
		Assert.Contains("Panel: OptionsPanel", screens[1]);
		Assert.DoesNotContain("OkayButtonDialog", screens[2]);
		Assert.Contains("  MogaPro: MOGA PRO", screens[2]);
		Assert.DoesNotContain("MogaPro", screens[3]);
		Assert.False(PopupQueue.showingPopup);
		// Once both are closed, the queue is empty and no popup is marked as showing.
		Assert.Empty(PopupQueue.popupQueue);
	}

	[Fact]
	public void TheGameStartsInTheDevicesLanguageWithItsFontAndLogo()
	{
		string shown = Start("screen");
		// The next Start reads this field, so the second launch comes up in French.
		language = SystemLanguage.French;
		string french = Start("screen");
		Transform menu = UIPanelManager.instance.transform.Find("MainMenuPanel");

		Assert.DoesNotContain("MainMenu.", shown);
		Assert.Contains("  OptionsLabel: OPTIONS", shown);
		Assert.Contains("  PlayLabel: JOUER", french);
		Assert.Contains("  StoreLabel: BOUTIQUE", french);
		// French swaps the title font and logo materials as well as the texts.
		Assert.Equal("TitleFontFrench", menu.Find("BottomBG/Play/PlayLabel").renderer.sharedMaterial.name);
		Assert.Equal("LogoFrench", menu.Find("Logo").renderer.sharedMaterial.name);
	}

	[Fact]
	public void TheObjectiveDescriptionsShrinkToFitTheirRow()
	{
		Start("tap Objectives");

		foreach (ObjectiveItem item in GameObject.Find("ObjectivesList").GetComponentsInChildren<ObjectiveItem>())
			Assert.True(item.DescriptionText.GetWidth(item.DescriptionText.Text) <= item.DescriptionText.GetComponent<ShrinkToFitSpriteText>().MaxWidth);
	}

	[Fact]
	public void AnICadeMovesThroughTheMenusAndPressesTheirItems()
	{
		// Four Downs and A pick Options, and four more with A toggle the tutorial row. The back
		// key then goes to level select, where B1 starts a run.
		string shown = Start("connect icade", "button Down", "button Down", "button Down", "button Down", "button A", "wait 0.1",
			"button Down", "button Down", "button Down", "button Down", "button A", "wait 0.1", "key Escape", "button B1");

		Assert.Contains("Gamepad: Options" + Environment.NewLine + "Panel: OptionsPanel", shown);
		Assert.Contains("Gamepad: TutorialRow", shown);
		Assert.False(GameState.Instance.IsTutorialActive);
		Assert.Contains("LevelSelectPanel.OnControllerButonDown", shown);
		Assert.Equal("GameplayPanel", UIPanelManager.instance.CurrentPanel.name);
	}

	[Fact]
	public void TheAppKeyIconStaysLocked()
	{
		string shown = Start("wait 0.1", "screen");
		AppKeyIcon icon = GameObject.Find("AppKey").GetComponent<AppKeyIcon>();

		// The key check is refused, so the locked icon sits at z 0 and the unlocked one is pushed
		// back to z 1000.
		Assert.Contains("[App Key] access refused", shown);
		Assert.Contains("  AppKeyLocked: APP KEY: LOCKED", shown);
		Assert.DoesNotContain("AppKeyUnlocked", shown);
		Assert.Equal(0f, icon.lockedIcon.transform.localPosition.z);
		Assert.Equal(1000f, icon.unlockedIcon.transform.localPosition.z);
	}

	[Fact]
	public void TheLayoutHelpersFitTheTitleScreenToATallPhone()
	{
		Start("wait 1");

		Assert.Equal(6.4f, GameObject.Find("TopBG").GetComponent<Sprite>().width, 3);
		Transform logo = GameObject.Find("Logo").transform;
		Assert.Equal(new Vector3(0.9f, 0.9f, 1f), logo.localScale);
		Assert.Equal(3.2f, logo.localPosition.y, 3);
		// For a 640 by 1136 screen, the scrollbar's x is 2.5 times 640/1136, divided by 1.5, which
		// is about 0.939.
		Assert.Equal(2.5f * 640f / 1136f / 1.5f, UIPanelManager.instance.transform.Find("ObjectivesPanel/Scrollbar").localPosition.x, 3);
		Type("tap Play");
		Assert.Equal(0f, UIPanelManager.instance.transform.Find("LevelSelectPanel/Play").localPosition.x);
		Assert.Equal(-1.1f, UIPanelManager.instance.transform.Find("LevelSelectPanel/HighScoreLabel").localPosition.x, 3);
	}
}
