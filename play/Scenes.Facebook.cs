/*
 * Builds the Facebook canvas scene in code, then registers FacebookGameplay to build the gameplay
 * scene when "FacebookGameplayScene" is loaded. Every builder makes objects with Make, fills
 * script fields by plain assignment, and wires UIButtons to methods by name through Fb.Button, so
 * each method string must match a method on its target script, and a button's name is what
 * GameConsole's tap command looks for. Objects that must stay active yet start hidden are moved
 * 1000 or more units away, which GameConsole's InView counts as out of view. Both scene builders
 * end by passing their panel manager and all but one panel to PanelsStarted.
 */
using UnityEngine;

// The Facebook canvas build: the page's scene (FacebookManager, the FacebookPanelManager's panels, the leaderboard and
// invite column, the popups and the outer frame's buttons), and the gameplay scene its data bundle holds.
public static partial class Scenes
{
	// The Facebook page's own panels, and those of the gameplay scene its data bundle holds.
	static readonly string[] FacebookPanels = { "FacebookInboxPanel", "FacebookSendGiftsPanel", "FacebookInvitePanel", "FacebookStorePanel" };
	/// <summary>
	/// The same array feeds Panels and the PanelsStarted list, and that list's
	/// panels.Find(name).gameObject expects a child of each name; a name with no such child throws
	/// there.
	/// </summary>
	static readonly string[] FacebookGamePanels =
	{
		"MainMenuPanel", "GameplayPanel", "LevelSelectPanel", "GameOverPanel", "MissionsPanel", "StatsPanel", "ObjectivesPanel",
		"PausePanel", "OptionsPanel", "StorePanel", "MoreCoinsPanel"
	};

	// The player the page logs in (a facebook_id of the game server stand-in's data).
	public const string FacebookPlayer = "100001";

	// The Facebook canvas build's scene; its gameplay part comes in the data bundle (scene "FacebookGameplayScene").
	public static void Facebook()
	{
		Engine.NameLayer(17, "Mask");
		// In this method the returned object is used only as the source of the manager's
		// MusicSources.
		GameObject music = Shared("FacebookUiCamera");
		// The only camera this method makes orthographic, so GameConsole's tap aims through it
		// unless a later scene adds an active orthographic camera with a greater depth.
		Make("GUICamera").AddComponent<Camera>().orthographic = true;
		Make("MaskCamera").AddComponent<Camera>().depth = 2f;
		GameObject maskCamera = Make("FacebookMaskCamera");
		// The camera with the greatest depth here is the one handed to the inbox panel as its mask
		// camera.
		maskCamera.AddComponent<Camera>().depth = 3f;
		// Registration only: the gameplay part is built when a scene of that name is loaded, after
		// this page scene exists.
		Engine.RegisterScene("FacebookGameplayScene", FacebookGameplay);

		GameObject go = Make("FacebookManager");
		FacebookManager manager = go.AddComponent<FacebookManager>();
		manager.storeInfoXml = TextAsset.FromFile("Data/StoreItems.xml");
		manager.MusicSources = MenuSources(music);
		GameObject loading = Make("GameLoadingPane");
		manager.gameLoadingPane = loading;
		// The progress label starts at "0%" and is the manager's only handle on the pane's text.
		manager.loadingProgress = Fb.Text(loading.transform, "LoadingProgress", "0%");
		manager.blackOverlay = Shown(null, "BlackOverlay");
		manager.mainGameScreenBlocker = Make("MainGameScreenBlocker");
		manager.gameplayMenuBlocker = Make("MenuBlocker");
		Transform frame = Make("Frame").transform;
		Fb.Button(frame, "StoreButton", manager, "onStoreButtonClicked");
		Fb.Button(frame, "InviteFriendsButton", manager, "onInviteButtonClicked");
		Fb.Button(frame, "InboxButton", manager, "onInboxButtonClicked");
		Fb.Button(frame, "InfoButton", manager, "OnInfoButtonClicked");
		// Makes the sound button under the frame, a "SoundDisabled" child under that button, and
		// keeps only the child's Sprite; the button itself is reached through its name.
		manager.soundDisabledSprite = Shown(Fb.Button(frame, "SoundButton", manager, "OnSoundButtonClicked").transform, "SoundDisabled").GetComponent<Sprite>();
		// One array of four materials, shared by the gear boxes, the flash sale popup, the supply
		// drop slots and the store rows.
		Material[] thumbnails = Fb.Materials();
		GameplayGearBoxes gear = Make("GameplayGearBoxes").AddComponent<GameplayGearBoxes>();
		gear.thumbnail1 = Shown(gear.transform, "Gear1").GetComponent<Sprite>();
		gear.thumbnail2 = Shown(gear.transform, "Gear2").GetComponent<Sprite>();
		gear.thumbnailMaterials = thumbnails;
		manager.gameplayGearBoxes = gear;
		// The two dialogs are built as scene objects; no reference to them is kept here.
		FacebookDialogs();
		manager.dailyRewardsPopup = FacebookDailyRewards();
		manager.flashSalePopup = FacebookFlashSale(thumbnails);
		manager.creditsScreen = FacebookCredits();
		manager.friendsDisplay = FacebookFriends();
		manager.sherpaPopup = MenuParts.Sherpa(null);
		Fb.Button(manager.sherpaPopup.transform, "CancelButton", manager, "OnCancelSherpaPopupPressed");
		// Moved 10000 units away on every axis, far past the 1000 at which InView counts a thing
		// hidden, while it stays active.
		manager.sherpaPopup.transform.position = new Vector3(10000f, 10000f, 10000f);

		// The third argument is false here and true for the gameplay scene's panel manager.
		Transform panels = Panels("FacebookPanelManager", FacebookPanels, false).transform;
		// The supply drop popup hangs under the inbox panel, whose CloseSupplyDrop its slots reach by SendMessageUpwards.
		GameObject supplyDrop = FacebookSupplyDrop(panels.Find("FacebookInboxPanel"), thumbnails);
		// FacebookSupplyDrop must run before this, because the inbox looks up the popup's
		// "SupplyDropCrate" child by name.
		manager.facebookInboxPanel = FacebookInbox(panels.Find("FacebookInboxPanel"), supplyDrop, maskCamera);
		// FriendPicker sets its fields through dynamic, so this script must declare friendPane,
		// selectAllCheckMark and scrollingList.
		manager.facebookSendGiftsPanel = Script<FacebookSendGiftsPanel>(panels, "FacebookSendGiftsPanel");
		Fb.FriendPicker(manager.facebookSendGiftsPanel, "SendGiftsButton", "OnSendGiftsButtonClicked");
		manager.facebookInvitePanel = Script<FacebookInvitePanel>(panels, "FacebookInvitePanel");
		Fb.FriendPicker(manager.facebookInvitePanel, "SendInvitesButton", "OnInviteButtonClicked");
		// The store gets the same supply drop object as the inbox, not a copy.
		FacebookStore(panels.Find("FacebookStorePanel"), supplyDrop, thumbnails);
		// The inbox, which is not deactivated when dismissed, stays active from the load: the store brings in its popup too.
		panels.Find("FacebookInboxPanel").gameObject.SetActive(true);
		// Of the four page panels the inbox is filtered out, so three objects are passed:
		// FacebookSendGiftsPanel, FacebookInvitePanel and FacebookStorePanel.
		PanelsStarted.Add(panels.gameObject, panels.GetComponent<UIPanelManager>(), false, System.Array.ConvertAll(System.Array.FindAll(FacebookPanels, name => name != "FacebookInboxPanel"), name => panels.Find(name).gameObject));
	}

	// The gameplay scene of the Facebook build's data bundle, loaded into the page's scene (its music is there): the run's
	// world, the HUD, and the menus, results, stats, objectives and pause panels of this build.
	public static void FacebookGameplay()
	{
		UIPanelManager manager = Panels("PanelManager", FacebookGamePanels, true);
		Transform panels = manager.transform;
		// Found by tag in the page scene this one is loaded into; with no such object music is
		// null, and FacebookGameOver's music.GetComponent calls throw.
		GameObject music = GameObject.FindGameObjectWithTag("AudioListener");
		Make("InputManager").AddComponent<InputManager>();
		Make("VungleManager").AddComponent<VungleManager>();
		KeepRunningOffer();
		GameWorld world = RunWorld();
		// The HUD gets the panel manager before RunHud wires it to the world and to
		// OnPausePressed.
		FacebookGameplayPanel hud = Script<FacebookGameplayPanel>(panels, "GameplayPanel");
		hud.uiPanelManager = manager;
		RunHud(hud, world, "OnPausePressed");
		FacebookMainMenuPanel mainMenu = Script<FacebookMainMenuPanel>(panels, "MainMenuPanel");
		mainMenu.uiPanelManager = manager;
		mainMenu.MusicSources = MenuSources(music);
		Transform p = mainMenu.transform;
		mainMenu.TopBG = MenuParts.Child(p, "TopBG", 0f, 3f);
		mainMenu.BottomBG = MenuParts.Child(p, "BottomBG", 0f, -3f);
		mainMenu.LogoGameObject = MenuParts.Child(p, "Logo", 0f, 3f);
		SpriteText title = Fb.Text(mainMenu.LogoGameObject.transform, "Title");
		// The localization key is set on the title before Localized runs on the logo.
		title.gameObject.AddComponent<SpriteTextLocalization>().key = "MainMenu.Title";
		Localized(mainMenu.LogoGameObject, title);
		mainMenu.ZennoroGameObject = MenuParts.Child(p, "Zennoro", 1f, 0f);
		mainMenu.BearGameObject = MenuParts.Child(p, "Bear", -1f, 0f);
		// Pairs of a button name and the main menu method it calls, read two at a time.
		string[] buttons = { "Play", "OnPlayPressed", "PlayNow", "OnPlayNowPressed", "Objectives", "OnAchievementsPressed", "Options", "OnOptionsPressed",
			"Stats", "OnStatsPressed", "MoreGames", "OnMoreGamesPressed" };
		// Steps by two and reads buttons[i + 1], so the array needs an even length; here 12
		// entries make six buttons.
		for (int i = 0; i < buttons.Length; i += 2)
			Fb.Button(mainMenu.BottomBG.transform, buttons[i], mainMenu, buttons[i + 1]);
		// Relies on the loop above having put a MoreGames button under BottomBG; the path lookup
		// finds it there.
		mainMenu.MoreGames = p.Find("BottomBG/MoreGames").gameObject;
		mainMenu.ComingSoon = Fb.Text(p, "ComingSoon", "Coming soon!").gameObject;
		MenuParts.LevelSelect(Script<LevelSelectPanel>(panels, "LevelSelectPanel"));
		MenuParts.Options(Script<OptionsPanel>(panels, "OptionsPanel"), music);
		FacebookGameOverPanel gameOver = Script<FacebookGameOverPanel>(panels, "GameOverPanel");
		gameOver.mainMenuPanel = mainMenu;
		FacebookGameOver(gameOver, manager, music);
		FacebookStatsPanel stats = Script<FacebookStatsPanel>(panels, "StatsPanel");
		stats.uiPanelManager = manager;
		// MenuParts.Texts fills the stats panel's text fields from the StatsTexts list under the
		// panel's own transform.
		MenuParts.Texts(stats, stats.transform, MenuParts.StatsTexts);
		stats.TopBGGameObject = MenuParts.Child(stats.transform, "TopBG", 0f, 4f);
		// A chain: GreenHill hangs under TopBG, and LevelMeterMask under GreenHill.
		stats.GreenHillGameObject = MenuParts.Child(stats.TopBGGameObject.transform, "GreenHill", 30f, -6f);
		stats.LevelMeterMask = MenuParts.Child(stats.GreenHillGameObject.transform, "LevelMeterMask");
		stats.ZennoroGameObject = MenuParts.Child(stats.transform, "Zennoro");
		stats.GameCenterButton = MenuParts.GameCenterButton(stats.transform, stats, "OnGameCenterPressed");
		Fb.Button(stats.transform, "Back", stats, "OnBackPressed");
		FacebookObjectivesPanel objectives = Script<FacebookObjectivesPanel>(panels, "ObjectivesPanel");
		objectives.uiPanelManager = manager;
		objectives.ItemPrefab = MenuParts.ObjectiveItemPrefab();
		objectives.ScrollList = MenuParts.ScrollList(objectives.transform, "ObjectivesList");
		objectives.GameCenterButton = MenuParts.GameCenterButton(objectives.transform, objectives, "OnGameCenterPressed");
		Fb.Button(objectives.transform, "Back", objectives, "OnBackPressed");
		FacebookPause(Script<FacebookPausePanel>(panels, "PausePanel"), manager);
		// The gear and coin stores are built by StoreScene onto the panel objects found here by
		// name.
		StoreScene.GearStore(panels.Find("StorePanel"));
		StoreScene.MoreCoinsStore(panels.Find("MoreCoinsPanel"));
		// Level select is not among them: its OnEnable enters the menus, where the daily reward would roll over the profile's.
		PanelsStarted.Add(panels.gameObject, manager, true, System.Array.ConvertAll(System.Array.FindAll(FacebookGamePanels, name => name != "LevelSelectPanel"), name => panels.Find(name).gameObject));
	}

	// The results screen: its texts, the hill path its level marker climbs, its buttons.
	static void FacebookGameOver(FacebookGameOverPanel gameOver, UIPanelManager manager, GameObject music)
	{
		Transform p = gameOver.transform;
		gameOver.uiPanelManager = manager;
		// Both come off the page scene's music object; GetComponent gives null for one it lacks.
		gameOver.MusicMgr = music.GetComponent<MusicManager>();
		gameOver.MenuMusicLoop = music.GetComponent<AudioMenuMusicLoop>();
		gameOver.gameObject.AddComponent<AudioSource>().clip = Clip("GameOverMusic", 20f);
		MenuParts.Texts(gameOver, p, MenuParts.GameOverTexts);
		gameOver.HillPath = MenuParts.HillPath(p, "FacebookHillPath");
		// The green hill is the hill path's own object, so the level meter mask is made under the
		// path.
		gameOver.GreenHillGameObject = gameOver.HillPath.gameObject;
		gameOver.LevelMeterMask = MenuParts.Child(gameOver.GreenHillGameObject.transform, "LevelMeterMask");
		gameOver.ZennoroGameObject = MenuParts.Child(p, "Zennoro");
		// One clip each; the fields take arrays.
		gameOver.VoRecapGood = new[] { Clip("VoRecapGood", 2f) };
		gameOver.VoRecapBad = new[] { Clip("VoRecapBad", 2f) };
		gameOver.GameCenterButton = MenuParts.GameCenterButton(p, gameOver, "OnGameCenterPressed");
		// Only the Tweet button's object is kept; the Back and FreeCoins buttons are reached
		// through their names.
		gameOver.TwitterButton = Fb.Button(p, "Tweet", gameOver, "OnTwitterPressed").gameObject;
		Fb.Button(p, "Back", gameOver, "OnBackPressed");
		Fb.Button(p, "FreeCoins", gameOver, "OnFreeCoinsPressed");
	}

	// The pause panel: the run so far, the next objective, resume, new game or main menu (each asked again).
	static void FacebookPause(FacebookPausePanel pause, UIPanelManager manager)
	{
		pause.uiPanelManager = manager;
		pause.CurrentScoreText = Fb.Text(pause.transform, "Score");
		pause.CurrentDistanceText = Fb.Text(pause.transform, "Distance");
		pause.CurrentCoinsText = Fb.Text(pause.transform, "Coins");
		pause.QuitPopup = Make("QuitPopup");
		// The quit popup is a child of the pause panel, so its Yes and No buttons sit under the
		// panel too.
		pause.QuitPopup.transform.parent = pause.transform;
		pause.QuitText = Fb.Text(pause.QuitPopup.transform, "QuitText");
		pause.NextObjective = Make("NextObjective").AddComponent<ObjectiveItem>();
		pause.NextObjective.transform.parent = pause.transform;
		pause.NextObjective.TitleText = Fb.Text(pause.NextObjective.transform, "ObjectiveTitle");
		pause.NextObjective.DescriptionText = Fb.Text(pause.NextObjective.transform, "ObjectiveDescription");
		// Three buttons under the pause panel's object, each calling the method named after it.
		Fb.Buttons(pause, "ResumeButton", "OnBackPressed", "NewGameButton", "OnNewGamePressed", "MainMenuButton", "OnMainMenuPressed");
		Fb.Button(pause.QuitPopup.transform, "YesButton", pause, "OnQuitConfirmed");
		Fb.Button(pause.QuitPopup.transform, "NoButton", pause, "OnQuitCancelled");
	}

	// The loading dialog and the okay dialog every part of the page shows.
	static void FacebookDialogs()
	{
		LoadingDialog loading = Make("LoadingDialog").AddComponent<LoadingDialog>();
		loading.spriteText = Fb.Text(loading.transform, "LoadingText");
		OkayButtonDialog okay = Make("OkayButtonDialog").AddComponent<OkayButtonDialog>();
		okay.heading = Fb.Text(okay.transform, "Heading");
		okay.description = Fb.Text(okay.transform, "Description");
		// The okay button calls back into the dialog itself, not into a panel.
		Fb.Button(okay.transform, "OkayButton", okay, "OnOkayButtonClicked");
	}

	// The daily rewards popup: each day's rewards are its children, named as the server keeps them.
	static GameObject FacebookDailyRewards()
	{
		DailyRewardsPopup popup = Make("DailyRewardsPopup").AddComponent<DailyRewardsPopup>();
		Transform t = popup.transform;
		// An empty object whose place marks where today's reward icon goes; the tomorrow one below
		// works the same.
		popup.todaysRewardIconPosRef = Make("TodaysRewardIcon");
		popup.todaysRewardIconPosRef.transform.parent = t;
		popup.tomorrowsRewardIconPosRef = Make("TomorrowsRewardIcon");
		popup.tomorrowsRewardIconPosRef.transform.parent = t;
		popup.todaysRewardText = Fb.Text(t, "TodaysReward");
		popup.tomorrowsRewardText = Fb.Text(t, "TomorrowsReward");
		// The coin and grub icons are made into prefabs, and RewardDays builds the days from them.
		RewardDays(popup, Engine.MakePrefab(Shown(null, "CoinsIcon")), Engine.MakePrefab(Shown(null, "GrubsIcon")));
		// Collect only calls hidePopup on the popup.
		Fb.Button(t, "CollectButton", popup, "hidePopup");
		return popup.gameObject;
	}

	/// <summary>
	/// The flash sale popup, its thumbnail sprite on the shared store materials, and a flash sale
	/// manager that only answers its buttons.
	/// </summary>
	static GameObject FacebookFlashSale(Material[] thumbnails)
	{
		FlashSalePopup popup = Make("FlashSalePopup").AddComponent<FlashSalePopup>();
		popup.header = Fb.Text(popup.transform, "Header", "FLASH SALE!");
		popup.bodyText = Fb.Text(popup.transform, "Body");
		popup.iconBG = Make("IconBG");
		popup.iconBG.transform.parent = popup.transform;
		popup.sprite = Shown(popup.iconBG.transform, "Thumbnail").GetComponent<Sprite>();
		popup.thumbnailMaterials = thumbnails;
		// The page's sale is FacebookManager's: the flash sale manager only answers the popup's buttons (disabled, it
		// runs no sale of its own on entering the menus).
		FlashSaleManager sale = Make("FlashSaleManager").AddComponent<FlashSaleManager>();
		sale.flashSalePopup = popup;
		// Disabled right after AddComponent, while its button methods stay callable through
		// UIButton.
		sale.enabled = false;
		Fb.Button(popup.transform, "YesButton", sale, "onFacebookYesPressed");
		Fb.Button(popup.transform, "NoButton", sale, "hideFlashSalePopup");
		// Starts 1000 units down, the distance at which InView counts a thing hidden.
		popup.transform.localPosition = new Vector3(0f, -1000f, 0f);
		return popup.gameObject;
	}

	// The credits screen, shown by the Info button; a tap on it closes it.
	static CreditsScreen FacebookCredits()
	{
		CreditsScreen credits = Make("CreditsScreen").AddComponent<CreditsScreen>();
		credits.creditsInfoXml = TextAsset.FromFile("Data/Credits.xml");
		// The title and entry texts are made with no parent and turned into prefabs the credits
		// screen copies for each credit.
		credits.titleGameObject = Engine.MakePrefab(Fb.Text(null, "CreditsTitle").gameObject);
		credits.entryGameObject = Engine.MakePrefab(Fb.Text(null, "CreditsEntry").gameObject);
		credits.scroller = Make("Scroller");
		credits.scroller.transform.parent = credits.transform;
		// The last credit starts as the scroller itself, so the first entry has a place to follow.
		credits.lastCredit = credits.scroller;
		Fb.Button(credits.transform, "CloseCreditsButton", credits, "OnCreditsScreenClicked");
		// Deactivated at the end, after its button and scroller are built, so it starts hidden
		// until the Info button shows it.
		credits.gameObject.SetActive(false);
		return credits;
	}

	// The right-hand column: the friends / worldwide leaderboard and the friends to invite.
	static FriendsDisplay FacebookFriends()
	{
		FriendsDisplay display = Make("FriendsDisplay").AddComponent<FriendsDisplay>();
		Transform t = display.transform;
		// Friend and player rows are both leaderboard row prefabs from Fb.FriendPane, made under
		// different names.
		display.friendPane = Fb.FriendPane("FriendPane");
		display.playerPane = Fb.FriendPane("PlayerPane");
		GameObject invite = Make("InvitePane");
		invite.AddComponent<UIListItemContainer>();
		FacebookInvitePane pane = invite.AddComponent<FacebookInvitePane>();
		pane.name = Fb.Text(invite.transform, "Name");
		pane.thumbnail = Shown(invite.transform, "Picture").GetComponent<Sprite>();
		// Only the Highlight child is in the list the invite pane deactivates.
		pane.objectsToDeactivate = new[] { Shown(invite.transform, "Highlight") };
		Fb.Button(invite.transform, "InviteButton", pane, "OnInviteButtonClicked");
		// The finished invite row becomes a prefab the display copies per friend.
		display.invitePane = Engine.MakePrefab(invite);
		display.leaderboardLoadingPane = Make("LeaderboardLoading");
		display.leaderboardLoadingPane.transform.parent = t;
		display.inviteLoadingPane = Make("InvitesLoading");
		display.inviteLoadingPane.transform.parent = t;
		display.FriendsButtonDark = Shown(t, "FriendsButtonDark").GetComponent<Sprite>();
		display.WorldwideButtonDark = Shown(t, "WorldwideButtonDark").GetComponent<Sprite>();
		display.rankingsScrollList = Fb.List(t, "Rankings");
		display.invitesScrollList = Fb.List(t, "Invites");
		// Four buttons under the display's object: the two leaderboard tabs and scrolling up and
		// down.
		Fb.Buttons(display, "FriendsButton", "OnFriendsButtonClicked", "WorldwideButton", "OnWorldWideButtonClicked", "LeaderboardUpButton", "OnScrollUpButtonClicked", "LeaderboardDownButton", "OnScrollDownButtonClicked");
		return display;
	}

	// The supply drop: two slots (coins and grubs; the store's items), each with its reward text, and a button to stop them.
	static GameObject FacebookSupplyDrop(Transform parent, Material[] thumbnails)
	{
		// Parented under the inbox panel so the slots' SendMessageUpwards reaches that panel.
		GameObject popup = Make("SupplyDropPopup");
		popup.transform.parent = parent;
		SupplyDropPopup script = popup.AddComponent<SupplyDropPopup>();
		Shown(popup.transform, "SupplyDropCrate");
		// Two slots, indexes 0 and 1, whose reward texts are named Reward1 and Reward2.
		for (int i = 0; i < 2; i++)
		{
			SupplyDropSlot slot = SpinningSlot(popup, i, SupplyDropSlot.SlotType.FacebookStoreItems, new[] { 500, 2000, 5, 20 });
			slot.RewardText = Fb.Text(popup.transform, "Reward" + (i + 1));
			slot.thumbnailMaterials = thumbnails;
			// Each slot gets a thumbnail box prefab of its own, not one shared between them.
			slot.thumbnailBox = Engine.MakePrefab(Shown(null, "Thumbnail"));
		}
		Fb.Button(popup.transform, "StopButton", script, "OnCancelSupplyDropPopupPressed");
		// InView stops climbing at a SupplyDropPopup, so the inbox panel's dismissed state never
		// hides it; only this place, 1000 units out on every axis, does.
		popup.transform.localPosition = new Vector3(1000f, 1000f, 1000f);
		return popup;
	}

	/// <summary>
	/// Adds the inbox script onto the panel object Panels made, and gives it the gift row prefab,
	/// the supply drop and its crate, the mask camera and the gift list.
	/// </summary>
	static FacebookInboxPanel FacebookInbox(Transform panel, GameObject supplyDrop, GameObject maskCamera)
	{
		FacebookInboxPanel inbox = panel.gameObject.AddComponent<FacebookInboxPanel>();
		GameObject gift = Make("GiftPane");
		FacebookGiftPane pane = gift.AddComponent<FacebookGiftPane>();
		pane.name = Fb.Text(gift.transform, "From");
		pane.thumbnail = Shown(gift.transform, "Picture").GetComponent<Sprite>();
		Fb.Button(gift.transform, "OpenGiftButton", pane, "OnClicked");
		inbox.giftPane = Engine.MakePrefab(gift);
		inbox.supplyDropPopup = supplyDrop;
		// Found by name, so it needs the child FacebookSupplyDrop made through Shown.
		inbox.supplyDropCrate = supplyDrop.transform.Find("SupplyDropCrate").gameObject;
		inbox.facebookMaskCamera = maskCamera;
		inbox.scrollingList = Fb.List(panel, "GiftList");
		Fb.Buttons(inbox, "CloseButton", "OnCloseButtonClicked", "SendGiftsButton", "OnSendGiftsButtonClicked", "ScrollUpButton", "OnScrollUpButtonClicked", "ScrollDownButton", "OnScrollDownButtonClicked");
		return inbox;
	}

	// The store: a row prefab with each display (buy with coins or grubs, upgrade, equip, Facebook Credits), the
	// category buttons, the counters.
	static void FacebookStore(Transform panel, GameObject supplyDrop, Material[] thumbnails)
	{
		FacebookStorePanel store = panel.gameObject.AddComponent<FacebookStorePanel>();
		GameObject row = Make("StorePane");
		row.AddComponent<UIListItemContainer>();
		// A list item container goes on before the pane script, as on the other list rows built
		// here.
		FacebookStorePane pane = row.AddComponent<FacebookStorePane>();
		Transform t = row.transform;
		pane.nameText = Fb.Text(t, "Name");
		pane.statusText = Fb.Text(t, "Status");
		pane.thumbnailSprite = Shown(t, "Thumbnail").GetComponent<Sprite>();
		pane.thumbnailMaterials = thumbnails;
		pane.quantityRoot = Make("Quantity");
		pane.quantityRoot.transform.parent = t;
		pane.itemQuantityText = Fb.Text(pane.quantityRoot.transform, "Owned");
		pane.coinsGrubsDisplay = Make("BuyDisplay");
		pane.coinsGrubsDisplay.transform.parent = t;
		// The buy button is made under BuyDisplay and the Coins label under that button; the grubs
		// line below nests the same way.
		pane.costText = Fb.Text(Fb.Button(pane.coinsGrubsDisplay.transform, "CoinsBuyButton", pane, "OnCoinBuyButtonClicked").transform, "Coins");
		pane.grubsCostText = Fb.Text(Fb.Button(pane.coinsGrubsDisplay.transform, "GrubsBuyButton", pane, "OnGrubsBuyButtonClicked").transform, "Grubs");
		pane.upgradeDisplay = Make("UpgradeDisplay");
		pane.upgradeDisplay.transform.parent = t;
		// The upgrade, equip and credits buttons call the same OnCoinBuyButtonClicked as coin
		// buying; only the grubs button calls a method of its own.
		pane.UpgradeCoinsText = Fb.Text(Fb.Button(pane.upgradeDisplay.transform, "UpgradeButton", pane, "OnCoinBuyButtonClicked").transform, "Upgrade");
		pane.meterObject = Make("Meter");
		pane.meterObject.transform.parent = pane.upgradeDisplay.transform;
		pane.meterBars = new GameObject[10];
		for (int i = 0; i < pane.meterBars.Length; i++)
			(pane.meterBars[i] = Make("Bar" + i)).transform.parent = pane.meterObject.transform;
		pane.equipDisplay = Make("EquipDisplay");
		pane.equipDisplay.transform.parent = t;
		pane.equipText = Fb.Text(Fb.Button(pane.equipDisplay.transform, "EquipButton", pane, "OnCoinBuyButtonClicked").transform, "Equip");
		pane.equipCheck = Shown(pane.equipDisplay.transform, "Check").GetComponent<Sprite>();
		pane.fbCreditsDisplay = Make("CreditsDisplay");
		pane.fbCreditsDisplay.transform.parent = t;
		pane.FBCreditsCostText = Fb.Text(Fb.Button(pane.fbCreditsDisplay.transform, "CreditsBuyButton", pane, "OnCoinBuyButtonClicked").transform, "Credits");
		// The same SpriteText objects as the cost texts, so a write through either field changes
		// one label.
		pane.PurchaseCoinsText = pane.costText;
		pane.PurchaseGrubsText = pane.grubsCostText;
		store.storePane = Engine.MakePrefab(row);
		store.scrollList = Fb.List(panel, "Items");
		store.categoryText = Fb.Text(panel, "Category");
		store.coinsText = Fb.Text(panel, "CoinsCount");
		store.grubsText = Fb.Text(panel, "GrubsCount");
		store.supplyDropPopup = supplyDrop;
		// Ten pairs: the seven category buttons, close and the two scroll buttons, all under the
		// store panel's object.
		Fb.Buttons(store, "PowerUpsButton", "OnPowerUpsClicked", "UtilitiesButton", "OnUtilitiesClicked", "GearButton", "OnGearClicked",
			"CharactersButton", "OnCharactersClicked", "FlagsButton", "OnFlagsClicked", "SpecialsButton", "OnSpecialsClicked",
			"FacebookCreditsButton", "OnFacebookCreditsClicked", "CloseButton", "OnCloseButtonClicked", "ScrollUpButton",
			"OnScrollUpButtonClicked", "ScrollDownButton", "OnScrollDownButtonClicked");
	}

	// The pieces the Facebook scenes are made of.
	static class Fb
	{
		/// <summary>
		/// A text left empty by default, parented under parent, or left at the root when parent is
		/// null.
		/// </summary>
		public static SpriteText Text(Transform parent, string name, string text = "")
		{
			SpriteText label = Make(name).AddComponent<SpriteText>();
			label.transform.parent = parent;
			label.Text = text;
			return label;
		}

		/// <summary>
		/// UIButton calls the method by its name on target, so a misspelt name is only found when
		/// the button is tapped.
		/// </summary>
		public static UIButton Button(Transform parent, string name, MonoBehaviour target, string method)
		{
			UIButton button = Make(name).AddComponent<UIButton>();
			button.transform.parent = parent;
			button.scriptWithMethodToInvoke = target;
			button.methodToInvoke = method;
			return button;
		}

		// Buttons under the script's object, each a name and the method it calls.
		public static void Buttons(MonoBehaviour target, params string[] namesAndMethods)
		{
			// Checks i + 1 against the length, so an odd last name with no method is dropped
			// rather than read past the end.
			for (int i = 0; i + 1 < namesAndMethods.Length; i += 2)
				Button(target.transform, namesAndMethods[i], target, namesAndMethods[i + 1]);
		}

		public static UIScrollList List(Transform parent, string name)
		{
			UIScrollList list = Make(name).AddComponent<UIScrollList>();
			list.transform.parent = parent;
			return list;
		}

		// The store thumbnails' atlases (store XML materialIndex 0..3: power-ups and utilities, gear, characters, flags).
		public static Material[] Materials()
		{
			Material[] materials = new Material[4];
			for (int i = 0; i < materials.Length; i++)
			{
				// All four share one shader and differ only by name, StoreThumbnails0 to
				// StoreThumbnails3.
				materials[i] = new Material(Shader.Find("Texture Only Blended No Fog"));
				materials[i].name = "StoreThumbnails" + i;
			}
			return materials;
		}

		// A leaderboard row: rank, name, score, level and picture.
		public static GameObject FriendPane(string name)
		{
			GameObject go = Make(name);
			go.AddComponent<UIListItemContainer>();
			FriendPane pane = go.AddComponent<FriendPane>();
			pane.rankText = Text(go.transform, "Rank");
			pane.nameText = Text(go.transform, "Name");
			pane.scoreText = Text(go.transform, "Score");
			pane.levelText = Text(go.transform, "Level");
			pane.thumbnail = Shown(go.transform, "Picture").GetComponent<Sprite>();
			// Built as a scene object and then made into a prefab that the display copies per row.
			return Engine.MakePrefab(go);
		}

		// A friend with a check box, for the invite and send-gifts panels.
		public static GameObject CheckPane()
		{
			GameObject go = Make("FriendCheckPane");
			FacebookInviteCheckPane pane = go.AddComponent<FacebookInviteCheckPane>();
			pane.name = Text(go.transform, "Name");
			pane.thumbnail = Shown(go.transform, "Picture").GetComponent<Sprite>();
			// The check mark is kept so the pane can show or hide it when the check button is
			// tapped.
			pane.checkMark = Shown(go.transform, "CheckMark");
			Button(go.transform, "CheckButton", pane, "OnCheckButtonClicked");
			return Engine.MakePrefab(go);
		}

		// The invite and send-gifts panels (their scripts have these fields): friends with check boxes in a list, select
		// all, close, scroll, and the button that sends (send, calling sendMethod).
		public static void FriendPicker(MonoBehaviour panel, string send, string sendMethod)
		{
			// Fields are set by name at run time through dynamic; a panel script without any of
			// them throws during the build, not when compiled.
			dynamic picker = panel;
			picker.friendPane = CheckPane();
			// The select-all check mark is made under its own button, which calls
			// OnSelectAllClicked on the panel.
			picker.selectAllCheckMark = Shown(Button(panel.transform, "SelectAllButton", panel, "OnSelectAllClicked").transform, "CheckMark");
			picker.scrollingList = List(panel.transform, "FriendList");
			// The send button's name and method come from the caller; the close and scroll buttons
			// are the same on both panels.
			Buttons(panel, "CloseButton", "OnCloseButtonClicked", send, sendMethod, "ScrollUpButton", "OnScrollUpButtonClicked", "ScrollDownButton", "OnScrollDownButtonClicked");
		}
	}
}
