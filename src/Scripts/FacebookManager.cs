/*
 * Connects the Unity web player build of the game to its PHP server scripts. It loads the gameplay
 * and background asset bundles, fills GameState from the player record, and drives the friends,
 * invite, inbox, gift, store, daily reward and flash sale UI. Most requests follow one pattern: a
 * small Hashtable is encoded with MiniJSON, run through RC4 with the class key, hex-encoded and
 * sent as a query parameter, and hex responses are reversed the same way. OnPlayerInfoRetrieved
 * must succeed before saving is allowed, because it sets facebookId, userId and playerDataLoaded
 * and clears the purchase lock. Calls that need a nonce go through GetNonce, whose callbacks run
 * once, when the nonce response arrives.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

	public class FacebookManager:MonoBehaviour {
		public const string GameDataWebPlayerUrl	= "../bin/game_data.unity3d";
		public const string BackgroundLoadingWebPlayerUrl = "../bin/extra.unity3d";
		public const string SavePlayerInfoUrl	  	= "../php/save_player_info.php";
		public const string SaveUseItemUrl	  	 	= "../php/use_item.php";
		public const string SavePlayerPurchasesUrl	= "../php/save_player_purchases.php";
		public const string GiftUsedUrl			  	= "../php/use_gift.php";
		public const string PurchaseItemUrl			= "../php/purchase_item.php";
		public const string GiveCurrencyUrl			= "../php/give_currency.php";
		public const string WorldWideLeaderboardsUrl= "../php/get_world_wide_leaderboards.php";
		public const string FriendLeaderboardsUrl   = "../php/get_friend_leaderboards.php";
		public const string FriendsNotPlayingUrl    = "../php/get_friends_not_playing.php";
		public const string GiftableFriendsUrl      = "../php/get_giftable_friends.php";
		public const string GetInboxContentsUrl     = "../php/get_inbox_contents.php";
		public const string GetNonceUrl      		= "../php/get_nonce.php";
		
		public const string RegisterRewardsUrl        = "../php/register_daily_reward.php";
		/// <summary>
		/// Hours since the last reward after which a new reward day counts as begun.
		/// OnPlayerInfoRetrieved treats 16 or more as one day, and 32 (twice this) or more as two.
		/// </summary>
		private const int HoursPerDailyRewardDay = 16;
		
		public const float MinFlashSaleDiscount = 0.15f;
		public const float MaxFlashSaleDiscount = 0.5f;
		
		//Private Variables
		private const int NumAchievements = 32;
		/// <summary>
		/// Sizes of the arrays GetPlayerInfoAsJson sends. Achievement ids 0 to NumAchievements-1
		/// and purchase ids 0 to NumPurchases-1 are read from the two maps built in Awake.
		/// </summary>
		private const int NumPurchases = 52;

		private bool savingDisabled = false;
		/// <summary>
		/// When true, SavePlayerInfo returns without sending anything. Purchases, use-item calls
		/// and currency grants do not check this flag.
		/// </summary>
		public bool SavingDisabled {
			get { return savingDisabled; }
			set { savingDisabled = value; }
		}

		/// <summary>
		/// Handler types for the static events below. NonceEventHandler receives the raw response
		/// text of the nonce script.
		/// </summary>
		public delegate void FacebookManagerEventHandler();
		public delegate void NonceEventHandler(string nonce);
		//Events
		public static event FacebookManagerEventHandler InboxContentsLoaded;
		public static event FacebookManagerEventHandler GiftableFriendsLoaded;
		public static event NonceEventHandler NonceRetrieved;
		
		/// <summary>
		/// Each raise helper checks for null first, because a static event with no subscribers is
		/// null and invoking it would throw. The log line runs either way.
		/// </summary>
		public static void FireEventInboxContentsLoaded() {
			// Event will be null if there are no subscribers 
			if (InboxContentsLoaded != null) {
				InboxContentsLoaded();
			}
			Debug.Log("FireEventInboxContentsLoaded()");
		}
		
		public static void FireEventGiftableFriendsLoaded() {
			// Event will be null if there are no subscribers 
			if (GiftableFriendsLoaded != null) {
				GiftableFriendsLoaded();
			}
			Debug.Log("FireEventGiftableFriendsLoaded()");
		}

		public static void FireEventNonceRetrieved(string nonce) {
			// Event will be null if there are no subscribers 
			if (NonceRetrieved != null) {
				NonceRetrieved(nonce);
			}
			Debug.Log("FireEventNonceRetrieved()");
		}

		//////////////////////
		//        Data  	//
		//////////////////////
		public TextAsset storeInfoXml;
		private XmlDocument storeInfoXmlDoc;

		/// <summary>
		/// Both lists are filled once by getStoreInfoFromXml during Awake. flashSaleCandidates
		/// holds the same StoreItemInfo objects as storeItems, so discounting a candidate also
		/// changes the price seen through storeItems and GetStoreItemInfoBySaveKey.
		/// </summary>
		public List<StoreItemInfo> storeItems = new List<StoreItemInfo>();
		public List<StoreItemInfo> flashSaleCandidates = new List<StoreItemInfo>();
		
		/// <summary>
		/// Chosen in OnPlayerInfoRetrieved from a random generator seeded with the day.
		/// flashSaleValues holds the five discount fractions it can pick from.
		/// </summary>
		public StoreItemInfo flashSaleItem;
		public float flashSaleDiscount;
		public float[] flashSaleValues;
		
		public string guiCameraName = "GUICamera";
		public string maskCameraName = "MaskCamera";
		/// <summary>
		/// Normalized viewport with x 0, y 0.15, width 0.65 and height 0.85. The gameplay cameras
		/// therefore draw in the left 65% of the screen, from 15% of its height up to the top edge.
		/// </summary>
		public Rect normalizedGameplayViewportRect = new Rect(0.0f, 0.15f, 0.65f, 0.85f );
	

		/// <summary>
		/// Entries 0 and 1 are filled in LoadGameplayScene, and SetMusicVolume writes the Music
		/// Player's sources from index 2 on. The array assigned in the inspector must be long
		/// enough for both.
		/// </summary>
		public AudioSource[] MusicSources;
		//////////////////////
		//  External Panels //
		//////////////////////
		public FriendsDisplay friendsDisplay;
		public FacebookInvitePanel facebookInvitePanel;
		public FacebookSendGiftsPanel facebookSendGiftsPanel;
		public FacebookInboxPanel facebookInboxPanel;
		public GameplayGearBoxes gameplayGearBoxes;
		public Camera friendsCamera;

		//////////////////////
		//Private Attributes//
		//////////////////////
		private string facebookId = "-1";
		/// <summary>
		/// Database id taken from the player record; the save, use-item and currency requests send
		/// it, while the other requests send facebookId. facebookId starts at "-1", and
		/// OnPlayerInfoRetrieved uses that value to ignore any later delivery of the record.
		/// </summary>
		private string userId;

		/// <summary>
		/// Keys are boxed int ids. achievementIdMap values are GameState.SaveKey and purchaseIdMap
		/// values are PurchaseSaveInfo, so every lookup casts the object back and must use an int
		/// key, not a string.
		/// </summary>
		private Hashtable achievementIdMap = new Hashtable();
		private Hashtable purchaseIdMap = new Hashtable();
	
		/// <summary>
		/// Starts locked so no purchase runs until player data arrives. It is cleared by
		/// OnPlayerInfoRetrieved, by a failed purchase request and by OnCoinPurchaseSuccessful;
		/// outside callers use SetPurchaseLock.
		/// </summary>
		private bool isPurchaseLocked = true;
		private bool isSavingPlayer = true;
		private bool areFriendsLoaded = false;
		/// <summary>
		/// Set only after the player record is fully parsed. Until then SavePlayerInfo sends
		/// nothing, so values that were never loaded are not written to the server.
		/// </summary>
		private bool playerDataLoaded = false;
		private bool isRunActive = false;
	
		/// <summary>
		/// Lookup by Facebook id across both ranked and not-playing friends. RegisterFriendInfoById
		/// replaces any existing entry, so the list that registered an id last wins.
		/// </summary>
		private Dictionary<string, FacebookFriendInfo> friendInfoRegistry = new Dictionary<string, FacebookFriendInfo>(); 
		private List<FacebookFriendInfo> rankedFriendsInfo;
		private List<FacebookFriendInfo> nonRankedFriendsInfo;

		private bool gameplaySceneLoaded = false;
		private UIPanelManager uiPanelManager;
		private AudioListener audioListener;

		public CreditsScreen creditsScreen;
		
		public GameObject gameLoadingPane;
		public SpriteText loadingProgress;

		public GameObject dailyRewardsPopup;
		public GameObject flashSalePopup;
		public GameObject gameplayMenuBlocker;
		public GameObject blackOverlay;
		public SherpaPopup sherpaPopup;

		public GameObject mainGameScreenBlocker;

		public Sprite soundDisabledSprite;
		private bool isSoundMuted = false;
	
		/// <summary>
		/// Static so other objects can wait on the additive scene load through
		/// LoadGameplaySceneAsync.
		/// </summary>
		private static AsyncOperation loadGameplayScene;
	
		private AssetBundle gameplayBundle;
		private AssetBundle backgroundLoaderBundle;
	
		/// <summary>
		/// Holds a pending purchase between starting a credits purchase and its success or failure
		/// callback. OnCoinPurchaseSuccessful applies these values locally, and the nonce callbacks
		/// send them to the server and then reset them to 0 and ObjectiveNone.
		/// </summary>
		GameState.SaveKey tentativeItemToBuy = GameState.SaveKey.ObjectiveNone;
		int tentativeCoinPurchaseAmount = 0;
		int tentativeGrubsPurchaseAmount = 0;
	
		/// <summary>
		/// Each field holds the most recent request of its kind, and a new call overwrites the
		/// reference. SubmitRegisterRewardsToDatabase also stores its request in useItemRequest.
		/// </summary>
		private WWW playerInfoRequest;
		private WWW friendLeaderboardsRequest;
		private WWW worldWideLeaderboardsRequest;
		private WWW friendsNotPlayingRequest;
		private WWW submitGiveCurrencyRequest;
		private WWW useItemRequest;
		private WWW giftableFriendsRequest;
		private WWW inboxRequest;
		private WWW purchaseRequest;
		private WWW nonceRequest;
		private static FacebookManager instance = null;
		
		/// <summary>
		/// Buffers leaderboard friend scores that arrive before GameWorld exists. LoadGameplayScene
		/// then hands this same list object to GameWorld.FriendScores.
		/// </summary>
		private List<GameWorld.FriendScore> friendScoresToAddOnGameLoad = new List<GameWorld.FriendScore>();

		//////////////////////
		//Getters & Setters///
		//////////////////////
		public static FacebookManager Instance {
			// Set in Awake. It is null before any FacebookManager has woken, and a second instance
			// would replace the first.
			get {
				return instance;
			}
		}
		public static AsyncOperation LoadGameplaySceneAsync {
			get {
				return loadGameplayScene;
			}
			set {
				loadGameplayScene = value;
			}
		}
		public string FacebookId {
			get {
				return facebookId;
			}
		}

		public bool IsRunActive {
			get {
				return isRunActive;
			}
		}
		public int TentativeCoinPurchaseAmount{
			get {
				return tentativeCoinPurchaseAmount;
			}
			set {
				tentativeCoinPurchaseAmount = value;
			}
		}
		public int TentativeGrubsPurchaseAmount {
			get {
				return tentativeGrubsPurchaseAmount;
			}
			set {
				tentativeGrubsPurchaseAmount = value;
			}
		}
		public GameState.SaveKey TentativeItemToBuy {
			get {
				return tentativeItemToBuy;
			}
			set {
				tentativeItemToBuy = value;
			}
		}
		//////////////////
		//Implementation//
		//////////////////
		private void Awake() {
			// Awake runs before any Start in the scene, so other objects can use Instance in their
			// own Start.
			instance = this; // For static reference in other objects;
	
			// Set up a map of Facebook Achievement IDs to in-game Save Keys
			int j = 0;
			// Ids follow the order of the Add calls, starting at 0. Inserting or reordering a line
			// changes the id of every later achievement and breaks agreement with the ids
			// exchanged with the server.
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore0);
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore1);
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore2);
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore3);
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore4);
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore5);
			achievementIdMap.Add(j++, GameState.SaveKey.SingleScore6);
			achievementIdMap.Add(j++, GameState.SaveKey.NoPowerUp0);
			achievementIdMap.Add(j++, GameState.SaveKey.NoPowerUp1);
			achievementIdMap.Add(j++, GameState.SaveKey.TotalScore0);
			achievementIdMap.Add(j++, GameState.SaveKey.TotalScore1);
			achievementIdMap.Add(j++, GameState.SaveKey.TotalCoins0);
			achievementIdMap.Add(j++, GameState.SaveKey.TotalCoins1);
			achievementIdMap.Add(j++, GameState.SaveKey.TotalCoins2);
			achievementIdMap.Add(j++, GameState.SaveKey.TotalCoins3);
			achievementIdMap.Add(j++, GameState.SaveKey.Upgrade0);
			achievementIdMap.Add(j++, GameState.SaveKey.Upgrade1);
			achievementIdMap.Add(j++, GameState.SaveKey.Jump);
			achievementIdMap.Add(j++, GameState.SaveKey.Slide);
			achievementIdMap.Add(j++, GameState.SaveKey.AllEnvironments);
			achievementIdMap.Add(j++, GameState.SaveKey.Resurrect);
			achievementIdMap.Add(j++, GameState.SaveKey.HeadStart);
			achievementIdMap.Add(j++, GameState.SaveKey.SuperHeadStart);
			achievementIdMap.Add(j++, GameState.SaveKey.Consumables1);
			achievementIdMap.Add(j++, GameState.SaveKey.Consumables2);
			achievementIdMap.Add(j++, GameState.SaveKey.SuperResurrect);
			achievementIdMap.Add(j++, GameState.SaveKey.DoubleJump1);
			achievementIdMap.Add(j++, GameState.SaveKey.DoubleJump2);
			achievementIdMap.Add(j++, GameState.SaveKey.AlligatorJump1);
			achievementIdMap.Add(j++, GameState.SaveKey.AlligatorJump2);
			achievementIdMap.Add(j++, GameState.SaveKey.GearBought1);
			achievementIdMap.Add(j++, GameState.SaveKey.GearBought2);
	
			// Set up a map of Facebook Purchase IDs to in-game Save Keys and data types
			int i = 0;
			// Uses the same positional numbering as the achievement map. Each entry also records
			// whether its key is stored as a count (Int) or an owned flag (Bool), which decides
			// how quantity is read and written.
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.MegaCoinLevel, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.CoinMagnetLevel, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.BoostLevel, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.CoinValueLevel, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.ResurrectCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.HeadStartCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.SuperHeadStartCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.SuperChopperCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.SupplyDropsBought, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.HerculesCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.HatchetCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.SpiritOfAdventureCount, SaveKeyDataType.Int));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearCoinCounter, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearConstructionHat, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearHikingBoots, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearToboggan, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearFlare, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearGPS, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearMiningCart, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearKayak, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearTreasureMap, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearMarathonNumber, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearRocketShoes, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearSquirrelSuit, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character0, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character1, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character2, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character3, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character4, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character5, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character6, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character7, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character8, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.Character9, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagDefault, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagAustralia, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagCanada, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagChina, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagDenmark, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagFrance, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagGermany, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagGreece, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagIreland, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagItaly, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagMexico, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagNewZealand, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagRussia, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagSpain, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagSwitzerland, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagUK, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.FlagUSA, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.CoinCounterfeit, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.PremiumCounterfeit, SaveKeyDataType.Bool));
			purchaseIdMap.Add(i++, new PurchaseSaveInfo(GameState.SaveKey.GearRib, SaveKeyDataType.Bool));
			
			// Found by name, so the scene must contain an object called FacebookPanelManager with
			// a UIPanelManager. This manager brings in the Facebook panels;
			// UIPanelManager.instance is later pointed at the gameplay scene's PanelManager
			// instead.
			uiPanelManager = GameObject.Find("FacebookPanelManager").GetComponent<UIPanelManager>();
	
			// Must run before OnPlayerInfoRetrieved, which picks the flash sale from the
			// candidates filled here.
			getStoreInfoFromXml();
			
			// Discount fractions that the daily flash sale picks from by index.
			flashSaleValues = new float[5]{0.1f, MinFlashSaleDiscount, 0.25f, 0.5f, 0.75f};
		}
	
		IEnumerator WaitNextFrame() {
			yield return null;
		}
		
		void Start() {
			Debug.Log("FacebookManager.Start()");
			// A scale of zero hides the muted-sound icon until the sound button mutes audio.
			soundDisabledSprite.transform.localScale = new Vector3(0,0,0);
			
			// Connect the event handler methods for retrieving inbox contents
			InboxContentsLoaded += OnInboxContentsLoaded;
			// Because of these subscriptions, the inbox and send-gift panels open only once their
			// data has been parsed and the events fire, not when the buttons are pressed.
			GiftableFriendsLoaded += OnGiftableFriendsLoaded;
	
			GameState.FACEBOOK = true;
			GameState.StartNewGame += OnStartNewGame;
			GameState.GameOver += OnGameEnded;
			FacebookStorePane.LevelBought += BringInSherpaPopup;
		
			// The loading pane stays up, showing the download percentage, until LoadGameplayScene
			// finishes the additive scene load.
			ShowGameLoadingPane();
			
			HideHudGear();
			DismissMenuBlocker();
			DismissDailyRewards();
			HideBlackOverlay();
			
			StartCoroutine(LoadGameplayScene());
		}
		
		IEnumerator LoadGameplayScene() {
			Debug.Log("LoadGameplayScene()");
			// With version 1, a cached copy of this bundle is reused as long as the version number
			// stays 1. Changing the number forces a new download.
			WWW gameplaySceneLoad = WWW.LoadFromCacheOrDownload(GameDataWebPlayerUrl, 1);
			
			while(!gameplaySceneLoad.isDone) {
				// progress runs from 0 to 1, so 0.42 shows as "42%". The cast truncates and never
				// rounds up.
				int progressValue = (int)(gameplaySceneLoad.progress * 100);
				loadingProgress.Text = progressValue.ToString() + "%";
				
				// Yielding 0 resumes on the next frame, so the label updates once per frame.
				yield return 0;
			}
	
			// The bundle must stay loaded so that LoadLevelAdditiveAsync can find
			// FacebookGameplayScene in it.
			gameplayBundle = gameplaySceneLoad.assetBundle;
		
			Application.backgroundLoadingPriority = ThreadPriority.Normal;
			// Additive loading keeps this object and the Facebook UI scene alive alongside the
			// gameplay scene.
			LoadGameplaySceneAsync = Application.LoadLevelAdditiveAsync("FacebookGameplayScene");
			yield return LoadGameplaySceneAsync;
	
			HideGameLoadingPane();
				
			StartCoroutine(FacebookStorePane.LoadCharacter());
				
			// Everything below looks up objects by name in the newly loaded scene, so it must stay
			// after the yield on the scene load.
			UIPanelManager.instance = GameObject.Find("PanelManager").GetComponent<UIPanelManager>();
				
			UpdateViewportRects();

			audioListener = GameObject.Find("AudioListener").GetComponent<AudioListener>();

			MusicSources[0] = GameObject.Find("GameOverPanel").GetComponent<AudioSource>();
			MusicSources[1] = audioListener.GetComponent<AudioSource>();
			
			// Hands over the buffered list itself, so friends added before the scene existed
			// appear in GameWorld.
			GameWorld.Instance.FriendScores = friendScoresToAddOnGameLoad;
			
			StartCoroutine(LoadBackgroundScene()); // Make sure this happens AFTER UpdateViewportRects()

		}
		
		IEnumerator LoadBackgroundScene() {
			Debug.Log("FacebookManager::LoadBackgroundScene()");
			
			// Same cache version rule as the gameplay bundle. GameWorld.StartBackgroundLoad starts
			// only after this bundle has fully downloaded.
			WWW backgroundSceneLoad = WWW.LoadFromCacheOrDownload(BackgroundLoadingWebPlayerUrl, 1);
			
			while(!backgroundSceneLoad.isDone) {
				yield return 0;
			}
			
			backgroundLoaderBundle = backgroundSceneLoad.assetBundle;
			StartCoroutine(GameWorld.Instance.StartBackgroundLoad());
		}
		
		void Update() {
		}
	
		/// <summary>
		/// Subscribed to GameState.StartNewGame in Start. It narrows the main camera to the
		/// gameplay viewport, shows the equipped gear and brings in the menu blocker for the length
		/// of the run.
		/// </summary>
		public void OnStartNewGame() {
			Camera mainCam = GameWorld.Instance.MainCamera;
			mainCam.rect = normalizedGameplayViewportRect;
			ShowHudGear();
			BringInMenuBlocker(); 
			isRunActive = true;
		}
	
		/// <summary>
		/// Undoes OnStartNewGame when GameState.GameOver fires.
		/// </summary>
		public void OnGameEnded() {
			HideHudGear();
			DismissMenuBlocker();
			isRunActive = false;
		}

		/// <summary>
		/// Show and hide also move mainGameScreenBlocker, to z -15 or far away, so the blocker
		/// always comes and goes with the overlay.
		/// </summary>
		public void ShowBlackOverlay() {
			blackOverlay.renderer.enabled = true;
			blackOverlay.active = true;
			mainGameScreenBlocker.transform.localPosition = new Vector3(0, 0, -15);
			
		}
		
		public void HideBlackOverlay() {
			blackOverlay.renderer.enabled = false;
			blackOverlay.active = false;
			mainGameScreenBlocker.transform.localPosition = new Vector3(1000, 1000, 1000);
		}
		
		/// <summary>
		/// Popups and blockers are shown and hidden by moving them, not by deactivating them.
		/// Showing puts them at the origin at z -20, and hiding parks them at y -1000.
		/// </summary>
		public void BringInMenuBlocker() {
			gameplayMenuBlocker.transform.localPosition = new Vector3(0,0,-20);
		}
		
		public void DismissMenuBlocker() {
			gameplayMenuBlocker.transform.localPosition = new Vector3(0,-1000, 0);
		}
		
		public void BringInDailyRewards() {
			dailyRewardsPopup.transform.localPosition = new Vector3(0,0,-20);
		}
		
		public void DismissDailyRewards() {
			dailyRewardsPopup.transform.localPosition = new Vector3(0,-1000, 0);
		}
		
		/// <summary>
		/// Needs flashSaleItem, set by OnPlayerInfoRetrieved. Its coinCost is already discounted,
		/// so the text shows the sale price; PopupQueue invokes this method by name.
		/// </summary>
		public void BringInFlashSalePopup() {
			flashSalePopup.transform.localPosition = new Vector3(0,0,-20);
			FlashSalePopup flashSale = flashSalePopup.GetComponent<FlashSalePopup>();
			flashSale.bodyText.Text = "The " + flashSaleItem.itemName + " item is now only " + flashSaleItem.coinCost + " Coins!";
			flashSale.setThumbnailByStoreItemInfo(flashSaleItem);
			BringInMenuBlocker();
		}
		
		public void DismissFlashSalePopup() {
			flashSalePopup.transform.localPosition = new Vector3(0,-1000, 0);
		}
		
		/////////////////////
		//External Events//
		/////////////////////
	
		private void UpdateViewportRects() {
			// Both cameras are found by the names in guiCameraName and maskCameraName, and both
			// get the gameplay viewport.
			Camera gameCamera = GameObject.Find(guiCameraName).camera;
			gameCamera.rect = normalizedGameplayViewportRect;
			
			Camera maskCamera = GameObject.Find(maskCameraName).camera;
			maskCamera.rect = normalizedGameplayViewportRect;	
			
			// Registers GUICamera with a mask of layer 8 only (1 << 8 = 256). UI rays are cast
			// from FacebookUiCamera, which is set to cover the whole screen.
			UIManager.instance.AddCamera(GameObject.Find("GUICamera").camera, (LayerMask)(1 << 8), Mathf.Infinity, 1);
			UIManager.instance.rayCamera = GameObject.Find("FacebookUiCamera").camera;
			
			friendsCamera = GameObject.Find("FacebookUiCamera").camera;
			friendsCamera.rect = new Rect(0f,0f,1.0f,1.0f);
		}
	
		//////////////////////
		//Login/Save Calls////
		//////////////////////
		// When the JavaScript code notifies us that we retrieved the player data, we save it to the game state
		public void OnPlayerInfoRetrieved(string encryptedJson) {
			// facebookId is still "-1" only until a record has been parsed this far, so every
			// later delivery returns here.
			if(facebookId != "-1") {
				// This is necessary because our user has already been retrieved, but a second call is backed up.
				return;
			}
			Hashtable playerInfo;
			try {
				Debug.Log("OnPlayerInfoRetrieved");
				// The response is hex text. HexStrToStr turns it back into the cipher string, and
				// EnDeCrypt with the same key reverses the encryption; it is the same call used to
				// encrypt requests.
				RC4 rc4 = new RC4(encryptedKey, RC4.HexStrToStr(encryptedJson));
				string dataString = rc4.EnDeCrypt();
				Hashtable response = MiniJSON.jsonDecode(dataString) as Hashtable;
				
				playerInfo = response["player"] as Hashtable;
				// Every field below is read with ToString and parsed. A missing key throws
				// NullReferenceException and a non-numeric value throws FormatException; both land
				// in the catch, and fields already written to GameState keep their new values.
				userId = playerInfo["id"].ToString();

				facebookId = playerInfo["facebook_id"].ToString();
				GameState.Instance.SetLong(GameState.SaveKey.HighestScore, long.Parse(playerInfo["score"].ToString()));
				GameState.Instance.SetLong(GameState.SaveKey.Coins, long.Parse(playerInfo["coins"].ToString()));
				GameState.Instance.SetLong(GameState.SaveKey.LongestRun, long.Parse(playerInfo["longest_run"].ToString()));
				GameState.Instance.SetLong(GameState.SaveKey.MostCoins, long.Parse(playerInfo["most_coins"].ToString()));
				GameState.Instance.SetLong(GameState.SaveKey.TotalDistance, long.Parse(playerInfo["total_distance"].ToString()));
				GameState.Instance.SetLong(GameState.SaveKey.TotalCoins, long.Parse(playerInfo["total_coins"].ToString()));
				GameState.Instance.SetLong(GameState.SaveKey.DistanceInCurrentLevel, long.Parse(playerInfo["distance_in_current_level"].ToString()));
				// Gear slots are written twice: as StoreItem.Gear values for the equipped gear,
				// and as the raw ints that GetPlayerInfoAsJson sends back.
				GameState.Instance.SetGearAtIndex(0, (StoreItem.Gear)int.Parse(playerInfo["current_gear_0"].ToString()));
				GameState.Instance.SetGearAtIndex(1, (StoreItem.Gear)int.Parse(playerInfo["current_gear_1"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.CurrentGear0, int.Parse(playerInfo["current_gear_0"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.CurrentGear1, int.Parse(playerInfo["current_gear_1"].ToString()));
				// Applying the newly set gears to the availability lists if necessary:
				StoreItem.Gear equippedGear0 = GameState.Instance.GetGearAtIndex(0);
				StoreItem.Gear equippedGear1 = GameState.Instance.GetGearAtIndex(1);
				
				GameState.Instance.CurrentCharacter = int.Parse(playerInfo["current_character"].ToString());
				
				GameState.Instance.CurrentFlag = (GameState.SaveKey)int.Parse(playerInfo["current_flag"].ToString());
				// A stored flag of 0 falls back to FlagDefault.
				if(GameState.Instance.CurrentFlag == 0) {
					GameState.Instance.CurrentFlag = GameState.SaveKey.FlagDefault;
				}
				
				GameState.Instance.SetInt(GameState.SaveKey.GrubCount, int.Parse(playerInfo["grub_count"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.TotalGames, int.Parse(playerInfo["total_games"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.TotalSlides, int.Parse(playerInfo["total_slides"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.TotalJumps, int.Parse(playerInfo["total_jumps"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.AlligatorPitsJumped, int.Parse(playerInfo["alligator_jumps"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.HerculesUsed, int.Parse(playerInfo["hercules_arm_uses"].ToString()));
				GameState.Instance.SetInt(GameState.SaveKey.TotalDoubleJumps, int.Parse(playerInfo["double_jumps"].ToString()));
				GameState.Instance.CurrentLevel = int.Parse(playerInfo["level"].ToString());

				Debug.Log("Processing Achievements");
				Hashtable achievementData = playerInfo["achievements"] as Hashtable;
				IList achievementList = achievementData["achievement"] as IList;
				int numAchievements = achievementList.Count;
				Debug.Log("Num Achievements: " + numAchievements);
				for(int i = 0; i < numAchievements; i++) {
					Hashtable achievementRecord = (Hashtable)achievementList[i];
					// Only the string "1" counts as achieved; any other value clears the flag.
					bool thisAchievement = achievementRecord["achieved"].ToString() == "1";

					string idString = achievementRecord["achievement_id"].ToString();
					// The server id indexes achievementIdMap. An id with no entry gives null, and
					// unboxing that into a SaveKey throws into the catch.
					GameState.SaveKey key = (GameState.SaveKey)achievementIdMap[int.Parse(idString)];
					Debug.Log("achievement status: " + achievementRecord["achieved"].ToString());
					if(thisAchievement) {
						GameState.Instance.SetBool(key, true);
						// An earned achievement also marks its objective as earned. A false value
						// clears the bool but leaves the objective state as it was.
						GameState.Instance.SetIsObjectiveEarned(key, true);
					} else {
						GameState.Instance.SetBool(key, false);
					}
				}
	
				Debug.Log("Processing Purchases");
				Hashtable purchaseData = playerInfo["purchases"] as Hashtable;
				IList purchaseList = purchaseData["purchase"] as IList;
				int numPurchases = purchaseList.Count;
				for(int i = 0; i < numPurchases; i++) {
					Hashtable purchaseRecord = (Hashtable)purchaseList[i];
					string idString = purchaseRecord["purchase_id"].ToString();
					Debug.Log("idString: " + idString);
					if(idString == "-1") {
						// I don't think this should ever happen
						continue;
					}
					// Int-type purchases store the quantity as a count. Bool-type purchases are
					// owned only when quantity is "1".
					PurchaseSaveInfo psi = (PurchaseSaveInfo)purchaseIdMap[int.Parse(idString)];
					GameState.SaveKey key = psi.saveKey;
					switch(psi.dataType) {
						case SaveKeyDataType.Int:
							int quantity = int.Parse(purchaseRecord["quantity"].ToString());
							GameState.Instance.SetInt(key, quantity);
							break;
						case SaveKeyDataType.Bool:
							bool isPurchased = purchaseRecord["quantity"].ToString() == "1";
							GameState.Instance.SetBool(key, isPurchased);
							break;
					}
				}
			} catch { // Suppress any errors that occur when the result is null or in the wrong format.
				// On failure, purchases stay locked and playerDataLoaded stays false, so
				// SavePlayerInfo sends nothing. The friends, rewards and flash sale steps below
				// never run.
				OkayButtonDialog.Instance.Show("ERROR", "There was a problem retrieving your data!");
				playerDataLoaded = false;
				return;
			}
	
			FriendsDisplay.Instance.SetLeaderboardCategory(LeaderboardCategory.Friends, true);
	
			// Either friends callback sets areFriendsLoaded, so the not-playing request is skipped
			// if a friends response has already arrived.
			if(!areFriendsLoaded) {
				GetPlayerFriendsInfoNotPlaying();
			}
			
			Debug.Log("Rewards:");
			Debug.Log(playerInfo["todaysReward"]);
			Debug.Log(playerInfo["tomorrowsReward"]);
			string todaysReward = playerInfo["todaysReward"] != null ? playerInfo["todaysReward"].ToString() : null;
			string tomorrowsReward = playerInfo["tomorrowsReward"] != null ? playerInfo["tomorrowsReward"].ToString() : null;
			long hoursElapsed = long.Parse(playerInfo["hoursElapsed"].ToString());
			
			// At 20 hours one day has elapsed, so tomorrow's reward becomes today's. At 40 hours,
			// or with either reward missing, a fresh set is started.
			bool isDayElapsed = (hoursElapsed >= HoursPerDailyRewardDay);
			bool isSecondDayElapsed = (hoursElapsed >= 32);
			bool areRewardsNull = (playerInfo["todaysReward"] == null || playerInfo["tomorrowsReward"] == null);
			
			Debug.Log("Hours Elapsed: " + hoursElapsed.ToString());
			if(isSecondDayElapsed || areRewardsNull) {
				Debug.Log("Two days have elapsed.  New set of rewards.");
				PopupQueue.addToQueue(this, "BringInDailyRewards", null);
				DailyRewardsPopup drp = dailyRewardsPopup.GetComponent<DailyRewardsPopup>();
				drp.CheckTime();
			} else if(isDayElapsed) {
				Debug.Log("One day has elapsed; Shuffle rewards back and generate tomorrow's reward.");
				PopupQueue.addToQueue(this, "BringInDailyRewards", null);
				DailyRewardsPopup drp = dailyRewardsPopup.GetComponent<DailyRewardsPopup>();
				drp.setupRewardArrayList();
				// tomorrowsReward is used as the name of a child object of the popup, so it must
				// name an existing child.
				drp.setTodaysReward(dailyRewardsPopup.transform.Find(tomorrowsReward).gameObject);
				drp.rollTomorrowsReward();
				drp.displayRewards();
				drp.registerRewards();
			} else {
				Debug.Log("No rewards to process");
			}

			
			//Daily Flash Sale
			int dayOfTheMonth = int.Parse(playerInfo["dayOfTheMonth"].ToString());
			Debug.Log("DAY OF THE MONTH:" + dayOfTheMonth);
			
			// Seeding with the day of the month gives every player with the same day value the
			// same item and discount, and the pick changes when the day does.
			System.Random itemRand = new System.Random(dayOfTheMonth);
			Debug.Log(itemRand);
	
			double itemRandValue = itemRand.NextDouble();
			int numCandidates = flashSaleCandidates.Count;
			// NextDouble is in [0,1), so the index runs from 0 to count-1; for example, 0.63 with
			// 8 candidates gives floor(5.04) = 5. With no candidates the indexing throws, and this
			// code is outside the try.
			int itemIndex = (int)Math.Floor(itemRandValue * numCandidates);
			
			flashSaleItem = flashSaleCandidates[itemIndex];
			
			// Drawn from the same generator after the item, so the discount also depends only on
			// the day.
			int saleRandValue = itemRand.Next(flashSaleValues.Length);
			flashSaleDiscount = flashSaleValues[saleRandValue];
			
			// Subtracts the floored discount from the shared item's price. A 1000-coin item at
			// 0.25 loses floor(250) = 250 and costs 750; a 99-coin item at 0.75 loses floor(74.25)
			// = 74 and costs 25.
			flashSaleItem.coinCost -= (int)Math.Floor(flashSaleItem.coinCost * flashSaleDiscount);
			
			Debug.Log(flashSaleItem.coinCost);
			
			// Gear, characters and flags are one-time purchases, so the popup is queued only if
			// the player does not own the item yet. Utilities and every other type are always
			// offered.
			switch(flashSaleItem.itemType) {
				case StoreItem.ItemType.Gear:
					if(!GameState.Instance.GetBool(flashSaleItem.saveKey)) {
						PopupQueue.addToQueue(this, "BringInFlashSalePopup", null);
					} 
					break;
				case StoreItem.ItemType.Utility:
					PopupQueue.addToQueue(this, "BringInFlashSalePopup", null);
					break;
				case StoreItem.ItemType.Character:
					if(!GameState.Instance.GetBool(flashSaleItem.saveKey)) {
						PopupQueue.addToQueue(this, "BringInFlashSalePopup", null);
					}
					break;
				case StoreItem.ItemType.Flag:
					if(!GameState.Instance.GetBool(flashSaleItem.saveKey)) {
						PopupQueue.addToQueue(this, "BringInFlashSalePopup", null);
					}
					break;
				default:
					PopupQueue.addToQueue(this, "BringInFlashSalePopup", null);
					break;
			}

			Debug.Log("PURCHASE LOCK REMOVED");
			// Purchases unlock and saving is allowed only here, after the record, rewards and sale
			// have all been processed.
			isPurchaseLocked = false;
			playerDataLoaded = true;
			// Players whose longest run is 900 or less get the tutorial.
			GameState.Instance.IsTutorialActive = (GameState.Instance.LongestRun <= 900);
			// Store panes refresh their coin, grub and item displays from the newly loaded state.
			FacebookStorePane.FireEventCoinsUpdated();
			FacebookStorePane.FireEventGrubsUpdated();
			FacebookStorePane.FireEventItemChanged();
		}
		
		// When the JavaScript code notifies us that we retrieved the friends list, we populate the leaderboards with it.
		public void OnPlayerFriendsRetrieved(string encryptedJson) {
			// Handles both worldwide and friend leaderboard responses. Only for the Friends
			// category are GameWorld friend scores rebuilt; for other categories only the
			// leaderboard list and the registry are updated.
			Debug.Log("OnPlayerFriendsRetrieved");
			FriendsDisplay.Instance.HideLeaderboardLoadingPane();
			areFriendsLoaded = true;
			
			// For the Friends leaderboard, GameWorld's friend scores are replaced, not appended
			// to. While GameWorld does not exist yet, entries collect in
			// friendScoresToAddOnGameLoad.
			if(FriendsDisplay.Instance.CurrentLeaderboardCategory == LeaderboardCategory.Friends && GameWorld.Instance) {
				GameWorld.Instance.FriendScores = new List<GameWorld.FriendScore>();
			} 

			RC4 rc4 = new RC4(encryptedKey, RC4.HexStrToStr(encryptedJson));
			string dataString = rc4.EnDeCrypt();
			Debug.Log(dataString);
			
			Hashtable response = (Hashtable)MiniJSON.jsonDecode(dataString);
			IList friendsList = response["friends"] as IList; 
			Debug.Log(friendsList);
			
			int numFriends = friendsList.Count;
			
			// A fresh list for each response, so the leaderboard shows only the friends in this
			// response.
			rankedFriendsInfo = new List<FacebookFriendInfo>();
			Debug.Log ("NUM FRIENDS " + numFriends);
			for(int i = 0; i < numFriends; i++) {
				
				Hashtable aFriend = (Hashtable)friendsList[i];
				FacebookFriendInfo friendInfo = new FacebookFriendInfo();
				friendInfo.name = aFriend["name"].ToString();
				// picUrl and squarePicUrl both take the pic_square value.
				friendInfo.picUrl = aFriend["pic_square"].ToString();
				friendInfo.squarePicUrl = aFriend["pic_square"].ToString();
				friendInfo.facebookId = aFriend["facebook_id"].ToString();
				friendInfo.score = int.Parse(aFriend["score"].ToString());
				friendInfo.totalDistance = long.Parse(aFriend["total_distance"].ToString());
				friendInfo.longestRun    = long.Parse(aFriend["longest_run"].ToString());
				friendInfo.level         = int.Parse(aFriend["level"].ToString());
				friendInfo.isGiftable    = int.Parse(aFriend["is_giftable"].ToString()) == 1;

				// Add this friend to the ranked list
				rankedFriendsInfo.Add(friendInfo);
				// Fill the leaderboards with friends info
				if(FriendsDisplay.Instance.CurrentLeaderboardCategory == LeaderboardCategory.Friends) {
					Debug.Log("FRIEND REGISTERED");
					GameWorld.FriendScore friend = new GameWorld.FriendScore();
					friend.alias = friendInfo.name;
					// In-game friend scores use the friend's longest run, not the score field.
					friend.score = friendInfo.longestRun;
					friend.playerId = friendInfo.facebookId;
					friend.wasDisplayed = true;
					friend.tempWasDisplayedLeft = true;
					friend.tempWasDisplayedRight = true;
					
					if(GameWorld.Instance) {			
						GameWorld.Instance.FriendScores.Add(friend);
					} else {
						friendScoresToAddOnGameLoad.Add(friend);
					}
				}
					
				// Also registered by Facebook id, so GetFriendInfoById finds ranked friends.
				RegisterFriendInfoById(friendInfo.facebookId, friendInfo);
			}
			ReOrderRankedList();
		}
		
		/// <summary>
		/// Sorts with FriendInfoSortByRank, clears the leaderboard and rebuilds its panes in the
		/// new order. It does nothing before the first friends response.
		/// </summary>
		public void ReOrderRankedList() {
			if(rankedFriendsInfo == null) {
				return;
			}
			
			rankedFriendsInfo.Sort(new FriendInfoSortByRank());
			FriendsDisplay.Instance.ClearLeaderboard();
			LoadFriendPicSquares();
		}
		
		// When the JavaScript code notifies us that we retrieved the friends not playing, we populate the invite panes with them.
		public void OnPlayerFriendsNotPlayingRetrieved(string encryptedJson) {
			Debug.Log("OnPlayerFriendsNotPlayingRetrieved");
			// Sets areFriendsLoaded too, so OnPlayerInfoRetrieved will not request the not-playing
			// list again.
			areFriendsLoaded = true;

			RC4 rc4 = new RC4(encryptedKey, RC4.HexStrToStr(encryptedJson));
			string dataString = rc4.EnDeCrypt();
			
			Hashtable response = (Hashtable)MiniJSON.jsonDecode(dataString);
			IList friendsList = response["friends"] as IList;
			
			int numFriends = friendsList.Count;
			
			nonRankedFriendsInfo = new List<FacebookFriendInfo>();
			for(int i = 0; i < numFriends; i++) {
				
				Hashtable aFriend = (Hashtable)friendsList[i];
				FacebookFriendInfo friendInfo = new FacebookFriendInfo();
				InvitePanelInfo friendInfoInvitePane     = new InvitePanelInfo();
				// This response uses different keys (first_name, uid) from the leaderboard
				// response, and only the name, picture and id are filled in.
				friendInfoInvitePane.name    = aFriend["first_name"].ToString();
				friendInfoInvitePane.picUrl  = aFriend["pic_square"].ToString(); 
				friendInfoInvitePane.id      = aFriend["uid"].ToString();
				
				friendInfo.facebookId 		 = friendInfoInvitePane.id;
				friendInfo.name 			 = friendInfoInvitePane.name;
				friendInfo.picUrl     		 = friendInfoInvitePane.picUrl;
				
				// Each friend gets a pane in both the invite panel and the friends display.
				facebookInvitePanel.AddPane(friendInfoInvitePane);
				friendsDisplay.AddInvitePane(friendInfoInvitePane);
				
				// Add this friend to the unranked list
				nonRankedFriendsInfo.Add(friendInfo);
				RegisterFriendInfoById(friendInfo.facebookId, friendInfo);
			}
			// Runs only after every friend in the response is registered.
			FacebookInboxPanel.Instance.UpdateGiftPaneDisplays();
			FriendsDisplay.Instance.HideInvitesLoadingPane();
		}
		
		/// <summary>
		/// Adds one pane per ranked friend in list order, so it must run after the sort.
		/// </summary>
		private void LoadFriendPicSquares() {
			int numFriends = rankedFriendsInfo.Count;
			for(int i = 0; i < numFriends; i++) {
				FacebookFriendInfo thisFriend = rankedFriendsInfo[i];
				if(thisFriend.squarePicTexture == null) {
					FriendPane pane = friendsDisplay.AddFriendPane(thisFriend, -1);
				} else {
					friendsDisplay.AddFriendPane(thisFriend, -1);
				}
			}
		}
		
		/// <summary>
		/// These wrappers only start the request coroutines. The responses are handled when each
		/// download finishes, after the wrapper has returned.
		/// </summary>
		public void GetPlayerFriendsInfoNotPlaying() {
			StartCoroutine(SubmitRequestForFriendsNotPlaying());
		}
	
		public void GetWorldWideLeaderboards() {
			StartCoroutine(SubmitRequestForWorldwideLeaderboards());
		}
	
		public void GetFriendLeaderboards() {
			StartCoroutine(SubmitRequestForFriendLeaderboards());
		}
		
		/// <summary>
		/// SubmitRequestForGiftableFriends hides this dialog on both success and error.
		/// </summary>
		public void GetGiftableFriends() {
			LoadingDialog.Instance.Show("Retrieving Friend Info...");
			StartCoroutine(SubmitRequestForGiftableFriends());
		}
		
		public void GetInboxContents() {
			StartCoroutine(SubmitRequestForInbox());
		}
		
		/// <summary>
		/// Sends {"facebookId": id}, encrypted and hex-encoded, in d. On an HTTP error it shows a
		/// dialog and skips parsing.
		/// </summary>
		IEnumerator SubmitRequestForGiftableFriends() {
			Hashtable jsonObject = new Hashtable();
			jsonObject["facebookId"] = facebookId;
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			giftableFriendsRequest = new WWW(FacebookManager.GiftableFriendsUrl + "?d=" + encryptedData);
				
			yield return giftableFriendsRequest;
			if(giftableFriendsRequest.error != null) {
				LoadingDialog.Instance.Hide();
				OkayButtonDialog.Instance.Show("ERROR", "There was a problem retrieving your friends' info!");
				yield break; // Stop! Don't pass this point on an Error!
			}
			string returnedData = giftableFriendsRequest.text;
			OnGiftableFriendsRetrieved(returnedData);
			LoadingDialog.Instance.Hide();
		}
		
		/// <summary>
		/// This response is a top-level JSON array, so it is cast to ArrayList. Panes are cleared
		/// first, the player's own id is skipped, and the loaded event then opens the send-gifts
		/// panel.
		/// </summary>
		private void OnGiftableFriendsRetrieved(string encryptedJsonString) {
			Debug.Log("OnGiftableFriendsRetrieved");
			RC4 rc4 = new RC4(encryptedKey, RC4.HexStrToStr(encryptedJsonString));
			string dataString = rc4.EnDeCrypt();
			ArrayList friends = (ArrayList)MiniJSON.jsonDecode(dataString);
			int numFriends = friends.Count;
			
			FacebookSendGiftsPanel.Instance.ClearPanes();
			
			for(int i = 0; i < numFriends; i++) {
				Hashtable friend = (Hashtable)friends[i];
				InvitePanelInfo info = new InvitePanelInfo();
				info.id = (string)friend["facebook_id"];
				info.name = (string)friend["name"];
				info.picUrl = (string)friend["pic_square"];
				
				if(info.id != facebookId) {
					FacebookSendGiftsPanel.Instance.AddPane(info);
				}
			}
			FireEventGiftableFriendsLoaded();
			
		}
		
		/// <summary>
		/// The callback is added to the static NonceRetrieved event before the request starts, so
		/// it receives the nonce from the next nonce response that arrives.
		/// </summary>
		public void GetNonce(NonceEventHandler callback) {
			Debug.Log("GetNonce()");
			NonceRetrieved += callback;
			StartCoroutine(SubmitRequestForNonce());
		}

		public IEnumerator SubmitRequestForNonce() {
			Debug.Log("SubmitRequestForNonce()");
			
			nonceRequest = new WWW(GetNonceUrl);
			yield return nonceRequest;
			// The nonce is the raw response text, used with no decryption.
			string returnedData = nonceRequest.text;
			
			// Call the event's delegates
			Delegate[] delegateList = NonceRetrieved.GetInvocationList();
			int numDelegates = delegateList.Length;
			
			FireEventNonceRetrieved(returnedData);
			
			// Erase all delegates from the event
			for(int i = 0; i < numDelegates; i++) {
				NonceRetrieved -= (NonceEventHandler)delegateList[i];
			}
		}
		
		/// <summary>
		/// Same request pattern as the giftable-friends call. onInboxButtonClicked shows the
		/// loading dialog that this coroutine hides.
		/// </summary>
		IEnumerator SubmitRequestForInbox() {
			Hashtable jsonObject = new Hashtable();
			jsonObject["facebookId"] = facebookId;
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			inboxRequest = new WWW(FacebookManager.GetInboxContentsUrl + "?d=" + encryptedData);
				
			yield return inboxRequest;
			if(inboxRequest.error != null) {
				LoadingDialog.Instance.Hide();
				OkayButtonDialog.Instance.Show("ERROR", "There was a problem retrieving your inbox!");
				yield break; // Stop! Don't pass this point on an Error!
			}
			string returnedData = inboxRequest.text;
			OnInboxContentsRetrieved(returnedData);
			LoadingDialog.Instance.Hide();
		}
		
		/// <summary>
		/// The response is a top-level JSON array of gifts. After the inbox is cleared each gift
		/// becomes a GiftInfo pane, and the loaded event then shows the overlay and the inbox
		/// panel.
		/// </summary>
		private void OnInboxContentsRetrieved(string encryptedJsonString) {
			Debug.Log("OnInboxContentsRetrieved");
			RC4 rc4 = new RC4(encryptedKey, RC4.HexStrToStr(encryptedJsonString));
			
			string dataString = rc4.EnDeCrypt();
			ArrayList inboxContents = (ArrayList)MiniJSON.jsonDecode(dataString);
			int numItems = inboxContents.Count;
			
			FacebookInboxPanel.Instance.ClearPanes();
			for(int i = 0; i < numItems; i++) {
				Hashtable item = (Hashtable)inboxContents[i];
				GiftInfo info = new GiftInfo();
				info.id = item["id"].ToString();
				info.giftId = int.Parse(item["gift_id"].ToString());
				info.senderId = item["sender_id"].ToString();
				info.quantity = int.Parse(item["quantity"].ToString());
				info.sendDate = item["send_date"].ToString();
				FacebookInboxPanel.Instance.AddPane(info);
			}
			
			FireEventInboxContentsLoaded();
		}
		
		/// <summary>
		/// Same request pattern; the decrypted list of friends who are not playing fills the invite
		/// panes.
		/// </summary>
		IEnumerator SubmitRequestForFriendsNotPlaying() {
			Hashtable jsonObject = new Hashtable();
			jsonObject["facebookId"] = facebookId;
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			friendsNotPlayingRequest = new WWW(FriendsNotPlayingUrl + "?d=" + encryptedData);
				
			yield return friendsNotPlayingRequest;
			string returnedData = friendsNotPlayingRequest.text;
	
			OnPlayerFriendsNotPlayingRetrieved(returnedData);
		}
		
		/// <summary>
		/// The worldwide and friend leaderboard requests differ only in URL, and both responses go
		/// through OnPlayerFriendsRetrieved.
		/// </summary>
		IEnumerator SubmitRequestForWorldwideLeaderboards() {
			Hashtable jsonObject = new Hashtable();
			jsonObject["facebookId"] = facebookId;
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			worldWideLeaderboardsRequest = new WWW(WorldWideLeaderboardsUrl + "?d=" + encryptedData);
				
			yield return worldWideLeaderboardsRequest;
			string returnedData = worldWideLeaderboardsRequest.text;
	
			OnPlayerFriendsRetrieved(returnedData);
			Debug.Log("Friends retrieved");
		}
		
		IEnumerator SubmitRequestForFriendLeaderboards() {
			Hashtable jsonObject = new Hashtable();
			jsonObject["facebookId"] = facebookId;
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			friendLeaderboardsRequest = new WWW(FriendLeaderboardsUrl + "?d=" + encryptedData);
				
			yield return friendLeaderboardsRequest;
			string returnedData = friendLeaderboardsRequest.text;
	
			OnPlayerFriendsRetrieved(returnedData);
			Debug.Log("Friends retrieved");
		}
		
		/// <summary>
		/// Builds the save payload with the same keys that OnPlayerInfoRetrieved reads, so the two
		/// must change together. The caller adds the nonce before encoding.
		/// </summary>
		private Hashtable GetPlayerInfoAsJson() {	
			
			Debug.Log("getPlayerInfoAsJson");
			Hashtable jsonObject = new Hashtable();
			
				Hashtable playerInfo = new Hashtable();
				jsonObject["player"] = playerInfo;
	
				playerInfo["id"] = userId;
				playerInfo["facebook_id"] = facebookId;
				playerInfo["score"] = GameState.Instance.GetLong(GameState.SaveKey.HighestScore);
				playerInfo["longest_run"] = GameState.Instance.GetLong(GameState.SaveKey.LongestRun);
				playerInfo["most_coins"] = GameState.Instance.GetLong(GameState.SaveKey.MostCoins);
				playerInfo["total_distance"] = GameState.Instance.GetLong(GameState.SaveKey.TotalDistance);
				playerInfo["total_coins"] = GameState.Instance.GetLong(GameState.SaveKey.TotalCoins);
				playerInfo["distance_in_current_level"] = GameState.Instance.GetLong(GameState.SaveKey.DistanceInCurrentLevel);				
				playerInfo["current_character"] = GameState.Instance.GetInt(GameState.SaveKey.CurrentCharacter);
				playerInfo["current_flag"] = GameState.Instance.GetInt(GameState.SaveKey.CurrentFlag);
				playerInfo["current_gear_0"] = GameState.Instance.GetInt(GameState.SaveKey.CurrentGear0);
				playerInfo["current_gear_1"] = GameState.Instance.GetInt(GameState.SaveKey.CurrentGear1);
				playerInfo["total_games"] = GameState.Instance.GetInt(GameState.SaveKey.TotalGames);
				playerInfo["total_slides"] = GameState.Instance.GetInt(GameState.SaveKey.TotalSlides);
				playerInfo["total_jumps"] = GameState.Instance.GetInt(GameState.SaveKey.TotalJumps);
				playerInfo["level"] = GameState.Instance.GetInt(GameState.SaveKey.CurrentLevel);
				playerInfo["alligator_jumps"] = GameState.Instance.GetInt(GameState.SaveKey.AlligatorPitsJumped);
				playerInfo["hercules_arm_uses"] = GameState.Instance.GetInt(GameState.SaveKey.HerculesUsed);
				playerInfo["double_jumps"] = GameState.Instance.GetInt(GameState.SaveKey.TotalDoubleJumps);
	
				Debug.Log(GameState.Instance.GetInt(GameState.SaveKey.AlligatorPitsJumped));
				Debug.Log(GameState.Instance.GetInt(GameState.SaveKey.HerculesUsed));
				Debug.Log(GameState.Instance.GetInt(GameState.SaveKey.TotalDoubleJumps));

				Debug.Log("Getting achievements...");
					Hashtable achievementData = new Hashtable();
				playerInfo["achievements"] = achievementData;
					object[] achievementList = new object[NumAchievements];
				achievementData["achievement"] = achievementList;
					// Achievement ids 0 to 31 each look up their SaveKey and send "1" or "0", the
					// format the loader compares against.
					for(int i = 0; i < NumAchievements; i++) {
						Hashtable achievementRecord = new Hashtable();
						achievementRecord["achievement_id"] = i;
						achievementRecord["achieved"] = GameState.Instance.GetBool((GameState.SaveKey)achievementIdMap[i])?"1":"0";
						achievementList[i] = achievementRecord;
					}
				
				Debug.Log("Getting purchases...");
					Hashtable purchaseData = new Hashtable();
				playerInfo["purchases"] = purchaseData;
					object[] purchaseList = new object[NumPurchases];
				purchaseData["purchase"] = purchaseList;	
					// Entries are indexed by purchase id, and a missing map entry leaves that
					// array slot null. Int keys send their count; Bool keys send "1" or "0", with
					// false as the default.
					for(int i = 0; i < NumPurchases; i++) {
						Hashtable purchaseRecord = new Hashtable();
						purchaseRecord["purchase_id"] = i;
						PurchaseSaveInfo psi = (PurchaseSaveInfo)purchaseIdMap[i];
						if(psi == null) {
							continue; // Don't save if there's no purchase ID!
						}
						switch(psi.dataType) {
							case SaveKeyDataType.Int:
								purchaseRecord["quantity"] = GameState.Instance.GetInt(psi.saveKey);
								break;
							case SaveKeyDataType.Bool:
								purchaseRecord["quantity"] = GameState.Instance.GetBool(psi.saveKey, false)?"1":"0";
								break;		
						}
						purchaseList[i] = purchaseRecord;
					}
			
			Debug.Log("Saving this...");
	return jsonObject;
		}
		
		public void UseItem(GameState.SaveKey saveKey) {
			// Sends the item's purchase id with quantity "1". A key that is not in purchaseIdMap
			// sends "-1".
			SaveUseItem(Instance.GetPurchaseIdFromMapBySaveKey(saveKey).ToString());			
		}
		
		/// <summary>
		/// These methods only send the grant and refresh the store displays; they do not change
		/// local balances. Callers update GameState themselves, as OnCoinPurchaseSuccessful does.
		/// </summary>
		public void GiveCoinsAndGrubs(int coins, int grubs, string nonce) {	
			SaveGiveCurrency(coins, grubs, nonce);
			FacebookStorePane.FireEventCoinsUpdated();
			FacebookStorePane.FireEventGrubsUpdated();
		}
		
		public void GiveCoins(int amount, string nonce) {
			SaveGiveCurrency(amount, 0, nonce);
			FacebookStorePane.FireEventCoinsUpdated();
		}
		
		public void GiveGrubs(int amount, string nonce) {
			SaveGiveCurrency(0, amount, nonce);
			FacebookStorePane.FireEventGrubsUpdated();
		}
		
		public void SavePlayerInfo(string nonce) {
		
			// Don't save if player data is loading and not yet loaded, or if saving is disabled
			if(!playerDataLoaded || SavingDisabled) {
				return;
			}
			
			// SubmitPlayerInfo builds its payload before its first yield, so the save holds
			// GameState as it is at the moment of this call.
			StartCoroutine(SubmitPlayerInfo(nonce));
			
		}
		
		public void SaveUseItem(string purchaseId) {
			StartCoroutine(SubmitUseItem(userId, purchaseId, "1"));
		}
		
		/// <summary>
		/// Not a coroutine: constructing the WWW starts the request, and nothing waits for or reads
		/// its result. The coin and grub amounts default to 0 and are sent as strings.
		/// </summary>
		public void SubmitRegisterRewardsToDatabase(string userId, string nonce, string todaysReward, string tomorrowsReward, int giveCoins = 0, int giveGrubs = 0) {
			Hashtable jsonObject = new Hashtable();
			jsonObject["userId"] = userId;
			jsonObject["todaysReward"] = todaysReward;
			jsonObject["tomorrowsReward"] = tomorrowsReward;
			jsonObject["nonce"] = nonce;
			jsonObject["giveCoins"] = giveCoins.ToString();
			jsonObject["giveGrubs"] = giveGrubs.ToString();
			
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			useItemRequest = new WWW(FacebookManager.RegisterRewardsUrl + "?d=" + encryptedData);
		}
		
		/// <summary>
		/// The request is awaited, but its response is not read.
		/// </summary>
		IEnumerator SubmitUseItem(string userId, string purchaseId, string quantity) {
			Hashtable jsonObject = new Hashtable();
			jsonObject["userId"] = userId;
			jsonObject["purchaseId"] = purchaseId;
			jsonObject["quantity"] = quantity;
			
			string data = MiniJSON.jsonEncode(jsonObject);
	
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
			useItemRequest = new WWW(FacebookManager.SaveUseItemUrl + "?d=" + encryptedData);
				
			yield return useItemRequest;
			
		}
		
		public void SaveGiveCurrency(int coins, int grubs, string nonce) {
			StartCoroutine(SubmitGiveCurrency(userId, coins, grubs, nonce));
		}
		
		/// <summary>
		/// The amounts are sent as strings along with the nonce; the response is only logged.
		/// </summary>
		IEnumerator SubmitGiveCurrency(string userId, int coins, int grubs, string nonce) {
			Debug.Log(coins.ToString() + "::" + grubs.ToString());
			
			Hashtable jsonObject = new Hashtable();
			jsonObject["userId"] = userId;
			jsonObject["coins"] = coins.ToString();
			jsonObject["grubs"] = grubs.ToString();
			jsonObject["nonce"] = nonce;
			
			string data = MiniJSON.jsonEncode(jsonObject);
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
	    	submitGiveCurrencyRequest = new WWW(FacebookManager.GiveCurrencyUrl + "?d=" + encryptedData);
			yield return submitGiveCurrencyRequest;
			Debug.Log("Currency given: " + submitGiveCurrencyRequest.text);
		}
		
		public bool GetPurchaseLock() {
			return isPurchaseLocked;
		}
		
		public void SetPurchaseLock(bool value) {
			isPurchaseLocked = value;
		}
		
		/// <summary>
		/// StartCoroutine runs SubmitPurchaseItem up to its first yield before the dialog is shown,
		/// so the request has already been sent. The coroutine hides the dialog when it finishes.
		/// </summary>
		public void PurchaseItem(StoreItemInfo storeItemInfo, bool isUsingCoins, bool isFree, Action<string, bool> callback, string nonce, string purchaseMessage = null) {
			StartCoroutine(SubmitPurchaseItem(storeItemInfo, isUsingCoins, isFree, callback, nonce));
			if(purchaseMessage == null) { 
				LoadingDialog.Instance.Show("Processing Purchase...");
			} else {
				LoadingDialog.Instance.Show(purchaseMessage);
			}
		}
		
		IEnumerator SubmitPlayerInfo(string nonce) {
			// Sends the full player record with the nonce added at the top level.
			// OnPlayerInfoSaved is called after the request finishes, whether or not it failed.
			if(isSavingPlayer) {
				Hashtable jsonObject = GetPlayerInfoAsJson();
				jsonObject["nonce"] = nonce;
				string data = MiniJSON.jsonEncode(jsonObject);
				
				RC4 rc4 = new RC4(encryptedKey, data);
				string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
				
				playerInfoRequest = new WWW(SavePlayerInfoUrl + "?d=" + encryptedData);
				yield return playerInfoRequest;
				
				OnPlayerInfoSaved();
			}
		}
		
		IEnumerator SubmitPurchaseItem(StoreItemInfo storeItemInfo, bool isUsingCoins, bool isFree, Action<string, bool> callback, string nonce) {
			Debug.Log("SubmitPurchaseItem");
			Hashtable purchaseInfo = new Hashtable();
			// itemId is the item's purchase id from the map, or -1 for keys without one. The costs
			// are the item's current ones, so a flash sale item is sent with its discounted coin
			// cost.
			purchaseInfo["itemId"] = GetPurchaseIdFromMapBySaveKey(storeItemInfo.saveKey);
			purchaseInfo["coinCost"] = storeItemInfo.coinCost;
			purchaseInfo["grubCost"] = storeItemInfo.grubCost;
			purchaseInfo["purchaser"] = facebookId;
			purchaseInfo["isUsingCoins"] = isUsingCoins;
			purchaseInfo["isFree"] = isFree;
			purchaseInfo["nonce"] = nonce;
			
			string data = MiniJSON.jsonEncode(purchaseInfo);
			RC4 rc4 = new RC4(encryptedKey, data);
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
	
			string url = FacebookManager.PurchaseItemUrl + "?d=" + encryptedData;
	
			purchaseRequest = new WWW(url);
			
			yield return purchaseRequest;
			// On an HTTP error the purchase lock is released so the player can try again, and the
			// callback is not called.
			if(purchaseRequest.error != null) {
				LoadingDialog.Instance.Hide();
				SetPurchaseLock(false);
				OkayButtonDialog.Instance.Show("ERROR", "There was an issue processing this purchase.");
				yield break; // Stop! Don't pass this point on an Error!
			}
			
			// Free purchases, such as the one OnSavePurchaseItemNonceRetrieved sends with a null
			// callback, skip the callback. Paid purchases pass the response text and whether coins
			// were used.
			if(!isFree) {
				callback(purchaseRequest.text, isUsingCoins);
				purchaseRequest = null;
			} 
			
			LoadingDialog.Instance.Hide();
		}
	
		/// <summary>
		/// Encrypts the bare gift id string, not JSON, and sends it as g. The completion handler
		/// does nothing.
		/// </summary>
		IEnumerator SubmitGiftUsed(string id) {
			
			RC4 rc4 = new RC4(encryptedKey, id.ToString());
			string encryptedData = RC4.StrToHexStr(rc4.EnDeCrypt());
			
	    	WWW giftUseRequest = new WWW(GiftUsedUrl + "?g=" + encryptedData);
			Debug.Log(GiftUsedUrl + "?g=" + encryptedData);
			yield return giftUseRequest;
			OnGiftSubmitRequestComplete();
		}
		
		public void UseGift(string id) {
			StartCoroutine(SubmitGiftUsed(id));
		}
		
		private void OnGiftSubmitRequestComplete() {
		}
		
		/////////////////////
		///Button Effects////
		/////////////////////	
		
		public void onInboxButtonClicked() {
			Debug.Log("onInboxButtonClicked()");
			GetInboxContents();
			// SubmitRequestForInbox hides this dialog, and the panel itself opens from
			// OnInboxContentsLoaded once the event fires.
			LoadingDialog.Instance.Show("Retrieving Inbox...");
		}
		
		private void OnInboxContentsLoaded() {
			ShowBlackOverlay();
			uiPanelManager.BringIn("FacebookInboxPanel", UIPanelManager.MENU_DIRECTION.Auto);
		}
		
		private void OnGiftableFriendsLoaded() {
			uiPanelManager.BringIn("FacebookSendGiftsPanel", UIPanelManager.MENU_DIRECTION.Auto);
		}
		
		public void OnInfoButtonClicked() {
			Debug.Log("OnInfoButtonClicked()");
			ShowCreditsScreen();
		}
		
		public void onInviteButtonClicked() {
			Debug.Log("onInviteButtonClicked()");
			uiPanelManager.BringIn("FacebookInvitePanel", UIPanelManager.MENU_DIRECTION.Auto);
			ShowBlackOverlay();
		}

		/// <summary>
		/// The overlay appears at once, but the send-gifts panel opens only after the giftable
		/// friends have loaded.
		/// </summary>
		public void InvokeSendGiftsDialog() {
			ShowBlackOverlay();
			Instance.GetGiftableFriends();
		}
		
		public void OnSoundButtonClicked() {
			Debug.Log("OnSoundButtonClicked()");
			// Toggles between fully muted and full volume, so any other volume set earlier becomes
			// 1 on unmute.
			isSoundMuted = !isSoundMuted;
			if(isSoundMuted) {
				Debug.Log("Muted");
				GameState.Instance.MusicVolume = 0.0f;
				GameState.Instance.SoundVolume = 0.0f;
				SetMusicVolume(0.0f);
				SetSoundVolume(0.0f);
				soundDisabledSprite.transform.localScale = new Vector3(1,1,1);
			} else {
				Debug.Log("Unmuted");
				GameState.Instance.MusicVolume = 1.0f;
				GameState.Instance.SoundVolume = 1.0f;
				SetMusicVolume(1.0f);
				SetSoundVolume(1.0f);
				soundDisabledSprite.transform.localScale = new Vector3(0,0,0);
			}
		}

		public void SetMusicVolume(float volume) {
			GameState.Instance.MusicVolume = volume;
			
			AudioSource[] souceArray;
			GameObject musicPlayer = GameObject.Find("Music Player");
			if(musicPlayer != null) {
				souceArray = musicPlayer.GetComponents<AudioSource>();
				// Copies the Music Player's sources into MusicSources from index 2, then sets
				// every entry. The array needs room for 2 plus that count, and every entry must be
				// non-null. ignoreListenerVolume keeps these sources at the music volume when
				// SetSoundVolume changes AudioListener.volume.
				for( int i = 0; i < souceArray.Length; i++) {
					MusicSources[i+2] = souceArray[i];
				}

				for(int i = 0; i < MusicSources.Length; i++) {
					MusicSources[i].ignoreListenerVolume = true;
					MusicSources[i].volume = volume;
				}
			}
			
			// A local variable found by name, separate from the audioListener field. Its
			// MusicManager gets the same volume.
			GameObject audioListener = GameObject.Find("AudioListener");
			if(audioListener) {
				MusicManager mm = audioListener.GetComponent<MusicManager>();
				
				mm.volume = volume;
			}
		}
		public void SetSoundVolume(float volume) {
			GameState.Instance.SoundVolume = volume;
			// AudioListener.volume is global, so this scales every source that does not ignore the
			// listener volume.
			AudioListener.volume = volume;
		}
		
		public void OnGameplayPaused() {
			HideHudGear();
		}
		
		public void OnGameplayUnpaused() {
			ShowHudGear();
		}
		
		public void onStoreButtonClicked() {
			Debug.Log("onStoreButtonClicked()");
			BringInStore();
		}
		
		public void BringInStore() {
			uiPanelManager.BringIn("FacebookStorePanel", UIPanelManager.MENU_DIRECTION.Auto);
			// Found by name after BringIn, and ResetList is called every time the store opens.
			FacebookStorePanel fsp = GameObject.Find("FacebookStorePanel").GetComponentInChildren<FacebookStorePanel>();
			fsp.ResetList();
			ShowBlackOverlay();
		}
		
		public void BringInSherpaPopup() {
			sherpaPopup.Show();
			// Subscribed to FacebookStorePane.LevelBought in Start. The popup is shown at z -50,
			// and OnCancelSherpaPopupPressed moves it far away.
			sherpaPopup.gameObject.transform.position = new Vector3(0,0,-50);
		}
		
		public void OnCancelSherpaPopupPressed() {
			sherpaPopup.gameObject.transform.position = new Vector3(10000,10000,10000);
		}
		
		private void CloseSupplyDrop() {
			SupplyDropPopup.Instance.gameObject.transform.localPosition = new Vector3(1000,1000,1000);
		}
		
		/// <summary>
		/// Linear search over storeItems that returns the first item with the key, or null. Items
		/// without a key all share ObjectiveNone, so asking for ObjectiveNone returns the first
		/// such item.
		/// </summary>
		public StoreItemInfo GetStoreItemInfoBySaveKey(GameState.SaveKey saveKey) {
			int numItems = storeItems.Count;	
			for(int i = 0; i < numItems; i++) {
				StoreItemInfo item = storeItems[i];
				if(item.saveKey == saveKey) {
					return item;
				}
			}
			return null;
		}
		
		////////////////////////////////
		/// External JavaScript call ///
		////////////////////////////////
		public void sendInvitesViaMultiFriendSelector() {
			// Calls the JavaScript function of that name on the page hosting the web player;
			// nothing is returned to this code.
			Application.ExternalCall("sendInvitesViaMultiFriendSelector");
		}
	
		public void sendInviteToFriend(string fbId) {
			Debug.Log("Facebook ID:" + fbId);
			Application.ExternalCall("sendInviteToFriend", fbId);
		}
	
	
		////////////////////////////////////////
		/// Store Info loading and processing /// 
		////////////////////////////////////////
		private void getStoreInfoFromXml() {
			// Decodes the TextAsset bytes as UTF-8 and streams them with XmlReader. Each storeItem
			// element becomes one StoreItemInfo, in document order.
			Byte[] byteArray = storeInfoXml.bytes;
			String myContent = Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
			XmlReader xr = XmlReader.Create(new StringReader(myContent));
	
			while (xr.Read()) {
				if (xr.NodeType == XmlNodeType.Element && xr.LocalName == "storeItem") {
					StoreItemInfo item = new StoreItemInfo();
					// The saveKey attribute must be present. An empty value maps to ObjectiveNone,
					// while a missing attribute gives null, which Enum.Parse rejects.
					if(xr.GetAttribute("saveKey") != string.Empty) {
						item.saveKey = (GameState.SaveKey)(int)System.Enum.Parse(typeof(GameState.SaveKey), xr.GetAttribute("saveKey"));
					} else {
						item.saveKey = GameState.SaveKey.ObjectiveNone;
					}
					
					item.itemName = xr.GetAttribute("name");
					item.coinCost = int.Parse(xr.GetAttribute("coinCost"));
					item.grubCost = int.Parse(xr.GetAttribute("grubCost"));
					item.itemDescription = xr.GetAttribute("description");
					// storeCategory and itemType are parsed by enum member name, so the XML must
					// spell them exactly.
					item.storeCategory = (FacebookStorePanel.FacebookStoreCategory)System.Enum.Parse(typeof(FacebookStorePanel.FacebookStoreCategory), xr.GetAttribute("storeCategory"));
					item.itemType = (StoreItem.ItemType)System.Enum.Parse(typeof(StoreItem.ItemType), xr.GetAttribute("itemType"));
					item.isHidden = (xr.GetAttribute("isHidden") == "1");
					
					string thumbCoordString = xr.GetAttribute("thumbnailCoords");
					// thumbnailCoords holds four comma-separated numbers: x and y of the
					// bottom-left corner, then width and height, as in "0,0.5,0.25,0.25".
					string[] thumbCoordArray = thumbCoordString.Split(new string[]{","}, System.StringSplitOptions.None);
					item.thumbnailCoordsBottomLeft = new Vector2(float.Parse(thumbCoordArray[0]), float.Parse(thumbCoordArray[1]));
					item.thumbnailCoordsWidthHeight = new Vector2(float.Parse(thumbCoordArray[2]), float.Parse(thumbCoordArray[3]));
					item.materialIndex = int.Parse (xr.GetAttribute("materialIndex"));
					
					// The attribute is optional, and only "1" marks a flash sale candidate.
					// Candidates are also added to storeItems.
					if(xr.GetAttribute("isFlashSaleCandidate") != null) {
						item.isFlashSaleCandidate = (int.Parse(xr.GetAttribute("isFlashSaleCandidate")) == 1);							
						if(item.isFlashSaleCandidate)
							flashSaleCandidates.Add(item);
					}
					storeItems.Add(item);
				}
			}
		}
	
	
	
		/// <summary>
		/// Remove then Add makes this an upsert, since Dictionary.Add throws on an existing key.
		/// </summary>
		public void RegisterFriendInfoById(string id, FacebookFriendInfo info) {
			if(friendInfoRegistry.ContainsKey(id)) {
				friendInfoRegistry.Remove(id);
			}
			friendInfoRegistry.Add(id, info);
		}
	
		/// <summary>
		/// Returns null for unknown ids instead of throwing.
		/// </summary>
		public FacebookFriendInfo GetFriendInfoById(string id) {
			if(friendInfoRegistry.ContainsKey(id)) {
				Debug.Log("Found " + id);
				return friendInfoRegistry[id];
			} else {
				Debug.Log("Did not find " + id);
				return null;
			}
		}
		
		/// <summary>
		/// Searches only the ranked list, unlike GetFriendInfoById, and returns null before the
		/// first leaderboard response.
		/// </summary>
		public FacebookFriendInfo GetRankedFriendInfoById(string id) {
			if(rankedFriendsInfo == null) {
				return null;
			}
			int numFriends = rankedFriendsInfo.Count;
			Debug.Log("Num friends:" + numFriends);
			for(int i = 0; i < numFriends; i++) {
				Debug.Log(rankedFriendsInfo[i].facebookId);
				if(rankedFriendsInfo[i].facebookId == id) {
					return rankedFriendsInfo[i];
				}
			}
			return null;
		}
	
		/// <summary>
		/// Reverse lookup by a linear scan of purchaseIdMap. Save keys are unique in the map, so
		/// the Hashtable's enumeration order does not change the result.
		/// </summary>
		public int GetPurchaseIdFromMapBySaveKey(GameState.SaveKey saveKey) {
			foreach (DictionaryEntry entry in purchaseIdMap) {
				PurchaseSaveInfo psi = (PurchaseSaveInfo)entry.Value;
				if(psi.saveKey == saveKey) {
					return (int)entry.Key;
				}
			}
			return -1; // This happens when I supply "GameState.SaveKey.ObjectiveNone"
		}
		
		////////////////////////
		////Item Purchase/////// 
		////////////////////////
		private void OnSaveGiveCurrencyNonceRetrieved(string nonce) {
			// Reads the tentative amounts when the nonce arrives, not when the purchase succeeded,
			// and then zeroes them. They must stay unchanged until then.
			Debug.Log("OnSaveGiveCurrencyNonceRetrieved - " + TentativeCoinPurchaseAmount + "//" + TentativeGrubsPurchaseAmount);
			Instance.GiveCoinsAndGrubs(TentativeCoinPurchaseAmount, TentativeGrubsPurchaseAmount, nonce);
			TentativeCoinPurchaseAmount = 0;
			TentativeGrubsPurchaseAmount = 0;
		}
		
		private void OnSavePurchaseItemNonceRetrieved(string nonce) {
			Debug.Log("OnSavePurchaseItemNonceRetrieved");
			// Sends the item as a free purchase with a null callback; the item was already marked
			// owned locally.
			Instance.PurchaseItem(GetStoreItemInfoBySaveKey(TentativeItemToBuy), false, true, null, nonce, "Purchasing Item...");
			TentativeItemToBuy = GameState.SaveKey.ObjectiveNone;
		}
		
		/// <summary>
		/// Applies the purchase locally first, then requests one nonce for each server save needed.
		/// The currency save is requested if either amount is positive, and the item save if an
		/// item is set; each callback sends its part and clears its tentative value.
		/// </summary>
		public void OnCoinPurchaseSuccessful() {
			Debug.Log("OnCoinPurchaseSuccessful");
			GameState.Instance.Coins += TentativeCoinPurchaseAmount;
			GameState.Instance.GrubCount += TentativeGrubsPurchaseAmount;
			
			if(TentativeCoinPurchaseAmount > 0 || TentativeGrubsPurchaseAmount > 0) {
				Instance.GetNonce(OnSaveGiveCurrencyNonceRetrieved);
			}
			if(TentativeItemToBuy != GameState.SaveKey.ObjectiveNone) {
				GameState.Instance.SetBool(TentativeItemToBuy, true);
				Instance.GetNonce(OnSavePurchaseItemNonceRetrieved);
			}
			
			// Unlock the Purchase Lock
			SetPurchaseLock(false);
			
			FacebookStorePane.FireEventCoinsUpdated();
			FacebookStorePane.FireEventGrubsUpdated();
			FacebookStorePane.FireEventFacebookCreditsPurchaseSuccessful();
		}
		
		public void OnCoinPurchaseUnsuccessful() {
			Debug.Log("OnCoinPurchaseUnsuccessful");
			// Clears every tentative value, so a later success cannot apply this failed purchase.
			TentativeCoinPurchaseAmount = 0;
			TentativeGrubsPurchaseAmount = 0;
			TentativeItemToBuy = GameState.SaveKey.ObjectiveNone;
			FacebookStorePane.FireEventFacebookCreditsPurchaseFailed();
		}
		
		////////////////////////
		public void ShowGameLoadingPane() {
			// Only z changes, to 5 here and -2000 in HideGameLoadingPane; x and y are kept.
			gameLoadingPane.transform.position = new Vector3(gameLoadingPane.transform.position.x, gameLoadingPane.transform.position.y, 5.0f);
		}
		
		public void HideGameLoadingPane() {
			gameLoadingPane.transform.position = new Vector3(gameLoadingPane.transform.position.x, gameLoadingPane.transform.position.y, -2000f);
		}
		
		public void ShowHudGear() {
			// SetActiveRecursively switches the gear boxes and all their children. They are hidden
			// between runs and while gameplay is paused.
			gameplayGearBoxes.gameObject.SetActiveRecursively(true);
		}
		
		public void HideHudGear() {
			gameplayGearBoxes.gameObject.SetActiveRecursively(false);
		}
		
		////////////////////////////
		/// Encryption/Decryption //
		////////////////////////////
		
		private const string encryptedKey = "RC4_KEY_PLACEHOLDER";
		
		/// <summary>
		/// Static helper for hex-encoded responses. It does the same HexStrToStr then EnDeCrypt
		/// steps used inline elsewhere.
		/// </summary>
		public static string GetDecryptedString(string value) {
			RC4 rc4 = new RC4(encryptedKey, RC4.HexStrToStr(value));
			string dataString = rc4.EnDeCrypt();
			
			return dataString;
		}
		
		public void ShowCreditsScreen() {
			ShowBlackOverlay();
			creditsScreen.gameObject.SetActiveRecursively(true);
		}
		
		public void HideCreditsScreen() {
			HideBlackOverlay(); 
			creditsScreen.gameObject.SetActiveRecursively(false);
		}
		
		public void RefreshFriends() {
			// Re-applies the current leaderboard category, passing true as OnPlayerInfoRetrieved
			// does.
			FriendsDisplay.Instance.SetLeaderboardCategory(FriendsDisplay.Instance.CurrentLeaderboardCategory, true);
		}
		
		/// <summary>
		/// Runs after every save request completes and only logs.
		/// </summary>
		private void OnPlayerInfoSaved() {
			Debug.Log("OnPlayerInfoSaved");
		}
	}
