using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// The phone build's menu panels: their scripts, buttons and texts, as EZ GUI's scene held them. Buttons are named child
// objects (UIActionBtn calling their panel's method), labels are SpriteTexts (localized by key where the scene localized
// them); icons that only show by where they sit carry a short text, so that `screen` can show them.
public static partial class Scenes
{
	static partial void Menus(Transform panels, GameObject music)
	{
		MenuParts.Build(panels, music);
	}

	// The menus' builders, apart from the other parts' helpers of the same names.
	static class MenuParts
	{
		// The panels the scene had active when it loaded: they get Awake, OnEnable and Start, then the panel manager hides them.
		static readonly string[] StartedPanels = { "OptionsPanel", "StatsPanel", "ObjectivesPanel", "ObjectivesEarnedPanel", "GameOverPanel" };
		// The texts of the stats and the results panels (both builds'), for Texts: each a field and its caption's key.
		internal static readonly string[] StatsTexts =
		{
			"CurrentCoinsText", "Generic.Coins", "CurrentGrubsText", "Generic.Grubs", "MultiplierText", "Generic.Level",
			"HighestScoreText", "LevelSelect.HighScore", "LongestRunText", "Generic.LongestRun", "MostCoinsText", "Stats.MostCoins",
			"TotalGamesText", "Stats.TotalGames", "TotalDistanceText", "Stats.TotalDistance", "TotalCoinsText", "Stats.TotalCoins",
			"NextLevelDistanceText", "Stats.NextLevel"
		};
		internal static readonly string[] GameOverTexts =
		{
			"CurrentScoreText", "GameOver.Score", "CurrentDistanceText", "GameOver.Distance", "LevelText", "Generic.Level",
			"NextLevelDistanceText", "Stats.NextLevel", "CurrentCoinsText", "Generic.Coins", "TotalCoinsText", "Stats.TotalCoins"
		};

		public static void Build(Transform panels, GameObject music)
		{
			MainMenuPanel mainMenu = MainMenu(panels, music);
			LevelSelect(Script<LevelSelectPanel>(panels, "LevelSelectPanel"));
			Options(Script<OptionsPanel>(panels, "OptionsPanel"), music);
			GameObject item = ObjectiveItemPrefab();
			Stats(Script<StatsPanel>(panels, "StatsPanel"));
			ObjectivesPanel objectives = Script<ObjectivesPanel>(panels, "ObjectivesPanel");
			objectives.ItemPrefab = item;
			objectives.ScrollList = ScrollList(objectives.transform, "ObjectivesList");
			objectives.GameCenterButton = GameCenterButton(objectives.transform, objectives, "OnGameCenterPressed");
			Button(objectives.transform, "GooglePlay", objectives, "OnGooglePlayServicesPressed", "Generic.GooglePlay", 1f, -4f).gameObject.AddComponent<DisableIf>().iOS = true;
			Button(objectives.transform, "Back", objectives, "OnBackPressed", "Generic.Back", -2f, -4f);
			Text(objectives.transform, "Title", "MainMenu.Objectives", 0f, 4f);
			ObjectivesEarnedPanel earned = Script<ObjectivesEarnedPanel>(panels, "ObjectivesEarnedPanel");
			earned.ItemPrefab = item;
			earned.ScrollList = ScrollList(earned.transform, "EarnedList");
			earned.Slidebar = earned.transform.Find("Scrollbar/Thumb").GetComponent<Scrollbar>();
			Button(earned.transform, "Next", earned, "OnNextPressed", "Generic.Next", 0f, -4f);
			Text(earned.transform, "Title", "ObjectivesEarned.Title", 0f, 4f);
			GameOver(Script<GameOverPanel>(panels, "GameOverPanel"), music, mainMenu);
			SkillzGameOverPanel skillz = Script<SkillzGameOverPanel>(panels, "SkillzGameOverPanel");
			skillz.MenuMusicLoop = music.GetComponent<AudioMenuMusicLoop>();
			Texts(skillz, skillz.transform, "distanceText", "GameOver.Distance", "coinsText", "Generic.Coins", "scoreText", "GameOver.Score", "autoSubmitText", null);
			Dialogs();
			NookRows(panels.Find("StorePanel").GetComponent<StorePanel>());
			Gamepad(mainMenu, false, "BottomBG/Play", "BottomBG/PlayNow", "BottomBG/Objectives", "BottomBG/Options", "BottomBG/Stats", "BottomBG/Store", "BottomBG/MoreGames");
			Gamepad(panels.Find("LevelSelectPanel"), false, "Play", "Gear", "Back");
			Gamepad(panels.Find("OptionsPanel"), true);
			Gamepad(panels.Find("StatsPanel"), false, "GooglePlay", "Back");
			Gamepad(objectives.transform, false, "GooglePlay", "Back");
			Gamepad(earned.transform, false, "Next");
			Gamepad(panels.Find("GameOverPanel"), false, "Back", "FreeCoins", "Store", "Tweet");
			PanelsStarted.Add(Make("PanelsStarted"), panels.GetComponent<UIPanelManager>(), true, Array.ConvertAll(StartedPanels, name => panels.Find(name).gameObject));
		}

		// The title screen: backgrounds and characters that slide in, the menu buttons, the App Key icon.
		static MainMenuPanel MainMenu(Transform panels, GameObject music)
		{
			MainMenuPanel menu = Script<MainMenuPanel>(panels, "MainMenuPanel");
			Transform p = menu.transform;
			menu.MusicSources = MenuSources(music);
			menu.TopBG = Child(p, "TopBG", 0f, 3f);
			menu.BottomBG = Child(p, "BottomBG", 0f, -3f);
			foreach (GameObject bg in new[] { menu.TopBG, menu.BottomBG })
			{
				bg.AddComponent<Sprite>().height = 4f;
				bg.AddComponent<ClampSpriteHorizontal>();
			}
			menu.LogoGameObject = Child(p, "Logo", 0f, 3f);
			SpriteText title = Text(menu.LogoGameObject.transform, "Title", "MainMenu.Title");
			menu.ZennoroGameObject = Child(p, "Zennoro", 1f, 0f);
			menu.BearGameObject = Child(p, "Bear", -1f, 0f);
			foreach (GameObject go in new[] { menu.LogoGameObject, menu.ZennoroGameObject, menu.BearGameObject })
				Scaler(go, new Vector3(0.9f, 0.9f, 1f), new Vector3(0f, 0.2f, 0f));
			Child(p, "SunRays", 0f, 2f).AddComponent<RotateTransform>().useRealTime = true;
			string[] buttons = { "Play", "OnPlayPressed", "PlayNow", "OnPlayNowPressed", "Objectives", "OnAchievementsPressed", "Options", "OnOptionsPressed",
				"Stats", "OnStatsPressed", "Store", "OnStorePressed", "MoreGames", "OnMoreGamesPressed" };
			for (int i = 0; i < buttons.Length; i += 2)
				Button(menu.BottomBG.transform, buttons[i], menu, buttons[i + 1], "MainMenu." + buttons[i], 0f, 1f - i * 0.25f);
			Localized(menu.LogoGameObject, new List<SpriteText>(menu.BottomBG.GetComponentsInChildren<SpriteText>()) { title }.ToArray());
			menu.MoreGames = p.Find("BottomBG/MoreGames").gameObject;
			menu.MoreGames.AddComponent<DisableIf>().Nook = true;
			MoveIf move = p.Find("BottomBG/Store").gameObject.AddComponent<MoveIf>();
			move.Nook = true;
			move.moveBy = new Vector3(0f, -0.5f, 0f);
			menu.ComingSoon = Text(p, "ComingSoon", "MainMenu.ComingSoon").gameObject;
			AppKeyIcon appKey = Child(p, "AppKey", 2f, 4f).AddComponent<AppKeyIcon>();
			appKey.lockedIcon = Text(appKey.transform, "AppKeyLocked", "AppKey.Locked").gameObject;
			appKey.unlockedIcon = Text(appKey.transform, "AppKeyUnlocked", "AppKey.Unlocked").gameObject;
			return menu;
		}

		// Level select: the mode list (run, rib minigame, more games), high score, the two equipped gear icons, the rib's
		// availability and countdown, the arrows and the rib's help popup.
		internal static void LevelSelect(LevelSelectPanel level)
		{
			Transform p = level.transform;
			GameObject run = Child(p, "RunMode");
			Text(run.transform, "RunTitle", "LevelSelect.Run");
			GameObject rib = Child(p, "RibMode");
			Text(rib.transform, "RibTitle", "LevelSelect.Rib", 0f, 1f);
			level.RibMinigameFlavorText = Text(rib.transform, "RibMinigameFlavorText", null, 0f, -1f);
			level.RibMinigameAvailableText = Text(rib.transform, "RibMinigameAvailableText", "RibMinigameAvailableText", 0f, -1f);
			level.RibMinigameTimeText = Text(rib.transform, "RibMinigameTimeText", null, 0f, -1.5f);
			Button(rib.transform, "Rib", level, "OnRibTapped", null);
			Button(rib.transform, "RibHelp", level, "OnRibMinigameHelpPressed", "LevelSelect.Help", 1f, 1f);
			GameObject more = Child(p, "MoreGamesMode");
			level.MoreGames = Button(more.transform, "MoreGames", level, "OnMoreGamesPressed", "MainMenu.MoreGames").gameObject;
			level.ScrollList = List(p, "ModeList", run, rib, more);
			RemoveScrollItemIf noMoreGames = more.AddComponent<RemoveScrollItemIf>();
			noMoreGames.scrollList = level.ScrollList;
			noMoreGames.iOS = true;
			level.RibItem = rib.AddComponent<UIListItemContainer>();
			level.ComingSoon = Text(p, "ComingSoon", "MainMenu.ComingSoon", 0f, 1000f).gameObject;
			SpriteText label = Text(p, "HighScoreLabel", "LevelSelect.HighScore", 0f, 3f);
			level.HighScoreText = Text(p, "HighScoreText", null, 0f, 3f);
			AlignAndPositionMeshes align = Child(p, "HighScore", 0f, 3f).AddComponent<AlignAndPositionMeshes>();
			align.leftMeshGameObject = label.gameObject;
			align.rightMeshGameObject = level.HighScoreText.gameObject;
			align.spaceBetweenMeshes = 0.2f;
			label.gameObject.AddComponent<MeshFilter>();
			level.HighScoreText.gameObject.AddComponent<MeshFilter>();
			UIActionBtn gear = Button(p, "Gear", level, "OnGearPressed", "LevelSelect.Gear", 0f, -2f);
			level.GearTransform = gear.transform;
			level.IconMarkers = new[] { Child(gear.transform, "GearSlot0", -0.5f, -0.5f).transform, Child(gear.transform, "GearSlot1", 0.5f, -0.5f).transform };
			level.QuestionIcons = new[] { Icon(gear.transform, "QuestionIcon0", "?"), Icon(gear.transform, "QuestionIcon1", "?") };
			level.GearIcons = new GameObject[Enum.GetValues(typeof(StoreItem.Gear)).Length - 1];
			for (int i = 0; i < level.GearIcons.Length; i++)
			{
				string gearName = ((StoreItem.Gear)(i + 1)).ToString();
				level.GearIcons[i] = Icon(gear.transform, "GearIcon" + gearName, Regex.Replace(gearName, "(?<=[a-z])([A-Z])", " $1").ToUpperInvariant());
			}
			level.LeftButtonMeshRenderer = Button(p, "LeftArrow", level, "OnLeftArrowTapped", null, -2f, 0f).gameObject.AddComponent<MeshRenderer>();
			level.RightButtonMeshRenderer = Button(p, "RightArrow", level, "OnRightArrowTapped", null, 2f, 0f).gameObject.AddComponent<MeshRenderer>();
			UIActionBtn play = Button(p, "Play", level, "OnPlayPressed", null, 0.5f, -3f);
			AlignObject center = play.gameObject.AddComponent<AlignObject>();
			center.leftValue = -1f;
			center.rightValue = 1f;
			level.PlayButtonText = Text(play.transform, "PlayText", null);
			level.PlayButtonText.Text = "RUN";
			Button(p, "Back", level, "OnBackPressed", "Generic.Back", -2f, -4f);
			level.RibHelpPopup = Child(p, "RibHelpPopup");
			level.RibHelpPopup.transform.position = new Vector3(1000f, 1000f, 1000f);
			Text(level.RibHelpPopup.transform, "RibHelpText", "LevelSelect.RibHelp");
			Button(level.RibHelpPopup.transform, "RibPopupOkay", level, "OnRibPopupOkay", "Generic.Okay", 0f, -1f);
		}

		// Options: a scroll list of rows (the sliders, the toggles, controller help, restore purchases, the version), some
		// hidden or retitled per build, the Moga controls popup and the "processing" overlay.
		internal static void Options(OptionsPanel options, GameObject music)
		{
			Transform p = options.transform;
			options.MusicMgr = music.GetComponent<MusicManager>();
			options.StorePanel = p.parent.Find("MoreCoinsPanel").GetComponent<MoreCoinsPanel>();
			options.MusicSources = MenuSources(music);
			options.GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
			options.optionsList = Child(p, "OptionsList", 0f, 3f).AddComponent<UIScrollList>();
			Transform list = options.optionsList.transform;
			options.MusicSliderTransform = Slider(list, "Music", options, 0f);
			options.SoundSliderTransform = Slider(list, "Sound", options, -1f);
			options.SensitivitySliderTransform = Slider(list, "Sensitivity", options, -2f);
			GameObject[] rows = new GameObject[4];
			string[] toggles = { "Tutorial", "OnTutorialPressed", "FriendMarkers", "OnFriendMarkersPressed", "Training", "OnZenModePressed", "Notifications", "OnNotificationsPressed" };
			for (int i = 0; i < toggles.Length; i += 2)
				rows[i / 2] = Toggle(list, toggles[i], options, toggles[i + 1], -3f - i / 2);
			options.TutorialOnGameObject = rows[0].transform.Find("TutorialOn").gameObject;
			options.TutorialOffGameObject = rows[0].transform.Find("TutorialOff").gameObject;
			options.FriendGameObject = rows[1];
			options.FriendOnGameObject = rows[1].transform.Find("FriendMarkersOn").gameObject;
			options.FriendOffGameObject = rows[1].transform.Find("FriendMarkersOff").gameObject;
			rows[1].AddComponent<DisableIf>().Android = true;
			ModifyTextIf gameCenter = rows[1].transform.Find("FriendMarkersLabel").gameObject.AddComponent<ModifyTextIf>();
			gameCenter.spriteText = gameCenter.GetComponent<SpriteText>();
			gameCenter.iOS = gameCenter.textIsLocKey = true;
			gameCenter.newText = "Options.FriendMarkers.iOS";
			options.ZenModeGameObject = rows[2];
			options.ZenModeOnGameObject = rows[2].transform.Find("TrainingOn").gameObject;
			options.ZenModeOffGameObject = rows[2].transform.Find("TrainingOff").gameObject;
			options.NotificationsOnGameObject = rows[3].transform.Find("NotificationsOn").gameObject;
			options.NotificationsOffGameObject = rows[3].transform.Find("NotificationsOff").gameObject;
			GameObject controller = Row(list, "ControllerRow", -7f);
			options.MogaButtonObject = Button(controller.transform, "ControllerHelp", options, "ViewMogaControls", "Options.ControllerHelp").gameObject;
			controller.AddComponent<DisableIf>().iOS = true;
			GameObject restore = Row(list, "RestorePurchasesRow", -8f);
			Button(restore.transform, "RestorePurchases", options, "OnRestorePurchasesPressed", "Options.RestorePurchases");
			DisableIf fortumo = restore.AddComponent<DisableIf>();
			fortumo.iOS = fortumo.Android = fortumo.ignoreIfCarrierBillingEnabled = true;
			GameObject version = Row(list, "VersionRow", -9f);
			options.VersionText = Text(version.transform, "VersionText", null);
			GameObject[] items = new GameObject[list.childCount];
			for (int i = 0; i < items.Length; i++)
				items[i] = list.GetChild(i).gameObject;
			Fill(options.optionsList, items);
			options.MogaPopupGameObject = Child(p, "MogaControlsPopup", 1000f, 1000f, 1000f);
			options.MogaProGameObject = Text(options.MogaPopupGameObject.transform, "MogaPro", "Options.MogaPro").gameObject;
			options.MogaPocketGameObject = Text(options.MogaPopupGameObject.transform, "MogaPocket", "Options.MogaPocket").gameObject;
			Button(options.MogaPopupGameObject.transform, "HideMogaControls", options, "HideMogaControls", "Generic.Okay", 0f, -1f);
			options.ProcessingObject = Text(p, "Processing", "Options.Processing").gameObject;
			Child(options.ProcessingObject.transform, "Spinner").AddComponent<SpinningLoadingIcon>();
			Button(p, "Back", options, "OnBackPressed", "Generic.Back", -2f, -4f);
		}

		// A slider row: its thumb (whose text shows where it sits) and, along the track, the places a tap moves it to.
		static Transform Slider(Transform list, string name, OptionsPanel options, float y)
		{
			GameObject row = Row(list, name + "Row", y);
			Text(row.transform, name + "Label", "Options." + name, -1.5f, 0f);
			UIActionBtn thumb = Button(row.transform, name + "Slider", options, "On" + name + "Moved", null);
			thumb.gameObject.AddComponent<SpriteText>();
			thumb.gameObject.AddComponent<SliderThumb>();
			for (int percent = 0; percent <= 100; percent += 25)
				Button(row.transform, name + percent, options, "On" + name + "Moved", null, -0.4f + 3.2f * percent / 100f, 0f);
			return thumb.transform;
		}

		// A toggle row: its title, the button that flips it, and its ON and OFF marks (ON shown until the panel sets them).
		static GameObject Toggle(Transform list, string name, OptionsPanel options, string method, float y)
		{
			GameObject row = Row(list, name + "Row", y);
			Text(row.transform, name + "Label", name == "Training" ? "Generic.TrainingMode" : "Options." + name, -1.5f, 0f);
			Button(row.transform, name, options, method, null, 1.5f, 0f);
			Text(row.transform, name + "On", "Generic.On", 1.5f, 0f);
			Text(row.transform, name + "Off", "Generic.Off", 1.5f, 0f).gameObject.SetActive(false);
			return row;
		}

		// Stats: the lifetime figures with their captions, the level marker on the hill, the Game Center and Google Play
		// buttons.
		static void Stats(StatsPanel stats)
		{
			Transform p = stats.transform;
			Texts(stats, p, StatsTexts);
			stats.TopBGGameObject = Child(p, "TopBG", 0f, 4f);
			stats.GreenHillGameObject = Child(stats.TopBGGameObject.transform, "GreenHill", 30f, -6f);
			stats.LevelMeterMask = Child(stats.GreenHillGameObject.transform, "LevelMeterMask");
			stats.ZennoroGameObject = Child(p, "Zennoro");
			stats.GameCenterButton = GameCenterButton(p, stats, "OnGameCenterPressed");
			stats.CurrentCoinsText.gameObject.AddComponent<MeshRenderer>();
			AlignWithSpriteText coin = Child(p, "CoinIcon").AddComponent<AlignWithSpriteText>();
			coin.spriteText = stats.CurrentCoinsText;
			coin.alignment = AlignWithSpriteText.Alignment.RIGHT;
			coin.offset = new Vector2(0.1f, 0f);
			Button(p, "GooglePlay", stats, "OnGooglePlayServicesPressed", "Generic.GooglePlay", 1f, -4f).gameObject.AddComponent<DisableIf>().iOS = true;
			Button(p, "Back", stats, "OnBackPressed", "Generic.Back", -2f, -4f);
			Text(p, "Title", "MainMenu.Stats", 0f, 4.5f);
		}

		// The Facebook page's Sherpa popup: a hint and the player's level going up.
		internal static SherpaPopup Sherpa(Transform parent)
		{
			GameObject popup = Child(parent, "SherpaPopup", 0f, 0f, -5f);
			SherpaPopup sherpa = popup.AddComponent<SherpaPopup>();
			sherpa.Sherpa = Child(popup.transform, "Sherpa");
			sherpa.Sherpa.AddComponent<MeshRenderer>();
			sherpa.SherpaBackground = Child(popup.transform, "SherpaBackground");
			sherpa.SherpaBackground.AddComponent<MeshRenderer>();
			sherpa.FactText = Text(popup.transform, "FactText", null, 0f, -1f);
			sherpa.LevelText = Text(popup.transform, "LevelText", null, 0f, 1f);
			return sherpa;
		}

		// The results screen's menu side: its texts, the hill path its level marker climbs, its buttons and sounds.
		static void GameOver(GameOverPanel gameOver, GameObject music, MainMenuPanel mainMenu)
		{
			Transform p = gameOver.transform;
			gameOver.MusicMgr = music.GetComponent<MusicManager>();
			gameOver.MenuMusicLoop = music.GetComponent<AudioMenuMusicLoop>();
			gameOver.mainMenuPanel = mainMenu;
			gameOver.gameObject.AddComponent<AudioSource>();
			Texts(gameOver, p, GameOverTexts);
			gameOver.HillPath = HillPath(p, "HillPath");
			gameOver.GreenHillGameObject = gameOver.HillPath.gameObject;
			gameOver.LevelMeterMask = Child(gameOver.GreenHillGameObject.transform, "LevelMeterMask");
			gameOver.ZennoroGameObject = Child(p, "Zennoro");
			gameOver.VoRecapGood = new[] { Clip("VoRecapGood", 2f) };
			gameOver.VoRecapBad = new[] { Clip("VoRecapBad", 2f) };
			gameOver.GameCenterButton = GameCenterButton(p, gameOver, "OnGameCenterPressed");
			gameOver.TwitterButton = Button(p, "Tweet", gameOver, "OnTwitterPressed", "GameOver.Tweet", 1f, -3f).gameObject;
			string[] buttons = { "Back", "OnBackPressed", "FreeCoins", "OnFreeCoinsPressed", "Store", "OnStorePressed" };
			for (int i = 0; i < buttons.Length; i += 2)
				Button(p, buttons[i], gameOver, buttons[i + 1], i == 0 ? "Generic.Back" : "GameOver." + buttons[i], -2f + i, -4f);
		}

		// The results' green hill, with the path (of that name) its level marker climbs.
		internal static iTweenPath HillPath(Transform panel, string pathName)
		{
			iTweenPath path = Child(panel, "GreenHill", 0f, -2f).AddComponent<iTweenPath>();
			path.pathName = pathName;
			for (int i = 0; i < 5; i++)
				path.nodes.Add(new Vector3(-2f + i, -3f + i * 0.5f, 0f));
			return path;
		}

		// The objectives list's row, an asset: title, description (shrunk to fit) and the two icons, not earned and earned.
		internal static GameObject ObjectiveItemPrefab()
		{
			GameObject root = Make("ObjectiveItem");
			ObjectiveItem item = root.AddComponent<ObjectiveItem>();
			item.TitleText = Text(root.transform, "TitleText", null, 0f, 0.2f);
			item.DescriptionText = Text(root.transform, "DescriptionText", null, 0f, -0.2f);
			item.DescriptionText.gameObject.AddComponent<ShrinkToFitSpriteText>().MaxWidth = 20f;
			item.Icons = new[] { Icon(root.transform, "NotEarned", "[ ]"), Icon(root.transform, "Earned", "[X]") };
			return Engine.MakePrefab(root);
		}

		// A panel's scroll list with its scrollbar.
		internal static UIScrollList ScrollList(Transform panel, string name)
		{
			UIScrollList list = Child(panel, name).AddComponent<UIScrollList>();
			Child(Child(panel, "Scrollbar", 2.5f, 0f).transform, "Thumb").AddComponent<Scrollbar>().ScrollList = list;
			return list;
		}

		// The Game Center button (iOS), shown once a player signs in.
		internal static GameObject GameCenterButton(Transform panel, MonoBehaviour script, string method)
		{
			UIActionBtn button = Button(panel, "GameCenter", script, method, "Generic.GameCenter", 2f, -4f);
			Scaler(button.gameObject, Vector3.one, Vector3.zero);
			button.gameObject.AddComponent<DisableIf>().Android = true;
			return button.gameObject;
		}

		// The NOOK build's "like us on Facebook" rows (and their title), which NookFacebookBtn puts at the top of the gear
		// store's list: a tap gives 500 coins and opens the page.
		static void NookRows(StorePanel store)
		{
			if (!GameState.NOOK || store == null || store.ScrollList == null)
				return;
			NookFacebookBtn[] rows = new NookFacebookBtn[3];
			for (int i = 0; i < rows.Length; i++)
			{
				NookFacebookBtn.LinkType type = (NookFacebookBtn.LinkType)i;
				GameObject row = Row(store.transform, "Nook" + type, 0f);
				rows[i] = row.AddComponent<NookFacebookBtn>();
				rows[i].linkType = type;
				rows[i].storeList = store.ScrollList;
				rows[i].CoinText = store.CoinText;
				if (type == NookFacebookBtn.LinkType.FreeCoinsTitle)
					Text(row.transform, "FreeCoinsTitle", "Nook.FreeCoinsTitle");
				else
					rows[i].facebookBtn = Button(row.transform, "Like" + type, null, null, "Nook." + type);
			}
			foreach (NookFacebookBtn row in rows)
				row.FreeCoinsTitleObject = rows[2].gameObject;
		}

		// The dialogs over every panel: OK (a heading, a text and OK), loading (a text and a spinning icon).
		static void Dialogs()
		{
			OkayButtonDialog okay = Make("OkayButtonDialog").AddComponent<OkayButtonDialog>();
			okay.heading = Text(okay.transform, "Heading", null, 0f, 1f);
			okay.description = Text(okay.transform, "Description", null);
			Button(okay.transform, "Okay", okay, "OnOkayButtonClicked", "Generic.Okay", 0f, -1f);
			LoadingDialog loading = Make("LoadingDialog").AddComponent<LoadingDialog>();
			loading.spriteText = Text(loading.transform, "LoadingText", null);
			Child(loading.transform, "LoadingIcon", 0f, -1f).AddComponent<RotateTransform>().axis = RotateTransform.RotationAxis.Z;
		}

		// Gamepad navigation of a panel (iCade or Moga stick, D-pad, A): the named buttons, one a row, then, with rows, the
		// items of its scroll list.
		static void Gamepad(Component panel, bool rows, params string[] buttons)
		{
			ScrollPanelGamepadController pad = panel.gameObject.AddComponent<ScrollPanelGamepadController>();
			pad.autoPopulateScrollItems = rows;
			pad.scrollButtons = new List<ScrollPanelButton>();
			foreach (string name in buttons)
				pad.scrollButtons.Add(new ScrollPanelButton { button = panel.transform.Find(name).GetComponent<UIActionBtn>() });
		}

		// Each pair names a SpriteText field of the script, made as a child of that name, and the key of its caption (or null).
		internal static void Texts(MonoBehaviour script, Transform parent, params string[] fieldsAndKeys)
		{
			for (int i = 0; i < fieldsAndKeys.Length; i += 2)
			{
				float y = 3f - i * 0.3f;
				if (fieldsAndKeys[i + 1] != null)
					Text(parent, fieldsAndKeys[i].Replace("Text", "") + "Label", fieldsAndKeys[i + 1], -1.5f, y);
				script.GetType().GetField(fieldsAndKeys[i]).SetValue(script, Text(parent, fieldsAndKeys[i], null, 1.5f, y));
			}
		}

		internal static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f)
		{
			GameObject go = Make(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		// A label; with a key, it is localized from the string table.
		static SpriteText Text(Transform parent, string name, string key, float x = 0f, float y = 0f)
		{
			SpriteText text = Child(parent, name, x, y).AddComponent<SpriteText>();
			if (key != null)
				text.gameObject.AddComponent<SpriteTextLocalization>().key = key;
			return text;
		}

		// An icon, shown in the console by a short text.
		static GameObject Icon(Transform parent, string name, string shows)
		{
			SpriteText text = Text(parent, name, null);
			text.Text = shows;
			return text.gameObject;
		}

		// A button that calls the script's method when tapped, with its localized label when a key is given.
		static UIActionBtn Button(Transform parent, string name, MonoBehaviour script, string method, string key, float x = 0f, float y = 0f)
		{
			UIActionBtn button = Child(parent, name, x, y).AddComponent<UIActionBtn>();
			button.scriptWithMethodToInvoke = script;
			button.methodToInvoke = method;
			if (key != null)
				Text(button.transform, name + "Label", key);
			return button;
		}

		static GameObject Row(Transform list, string name, float y)
		{
			GameObject row = Child(list, name, 0f, y);
			row.AddComponent<UIListItemContainer>();
			return row;
		}

		static UIScrollList List(Transform parent, string name, params GameObject[] items)
		{
			UIScrollList list = Child(parent, name).AddComponent<UIScrollList>();
			Fill(list, items);
			return list;
		}

		// A list holding its scene items from the start (as EZ GUI's list has them by the time its panel's scripts use it).
		static void Fill(UIScrollList list, GameObject[] items)
		{
			list.sceneItems = items;
			foreach (GameObject item in items)
				list.AddItem(item);
		}

		// Scaled and moved on tall screens (9:16), when its panel asks.
		static void Scaler(GameObject go, Vector3 scale, Vector3 move)
		{
			AspectRatioScaler scaler = go.AddComponent<AspectRatioScaler>();
			scaler.dontApplyOnStart = true;
			scaler.forRatioBetween = new Vector2(0.5f, 0.6f);
			scaler.scaleBy = scale;
			scaler.moveBy = move;
		}
	}

	// EZ GUI's panels that a scene file held active, so that their scripts start: at the end of the first frame (every
	// script started) their panel manager keeps only its current one (keepCurrent), or none.
	public class PanelsStarted : MonoBehaviour
	{
		public UIPanelManager manager;
		public GameObject[] panels;
		public bool keepCurrent;

		// The panels are active from here; this script on host (the manager, or an object of its own) puts them away.
		public static void Add(GameObject host, UIPanelManager manager, bool keepCurrent, GameObject[] panels)
		{
			foreach (GameObject panel in panels)
				panel.SetActive(true);
			PanelsStarted started = host.AddComponent<PanelsStarted>();
			started.manager = manager;
			started.keepCurrent = keepCurrent;
			started.panels = panels;
		}

		void LateUpdate()
		{
			foreach (GameObject panel in panels)
				if (!keepCurrent || manager.CurrentPanel == null || panel != manager.CurrentPanel.gameObject)
					panel.SetActive(false);
			if (!keepCurrent)
				manager.DismissImmediate();
			if (gameObject == manager.gameObject)
				Destroy(this);
			else
				Destroy(gameObject);
		}
	}

	// Where an options slider's thumb sits along its track (-0.4 to 2.8), shown as a percentage.
	public class SliderThumb : MonoBehaviour
	{
		void LateUpdate()
		{
			GetComponent<SpriteText>().Text = Mathf.RoundToInt((transform.localPosition.x + 0.4f) / 3.2f * 100f) + "%";
		}
	}
}
