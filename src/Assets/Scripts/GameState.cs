/*
 * Holds the player's saved progress and settings, the build flags, the current run's values and
 * the game's static events, reached through one GameState object that the Instance getter creates
 * on first use. Every saved property goes through Name(key) to PlayerPrefs under the key's enum
 * name; longs are stored as strings, and objectives, characters, flags and gear are bools or ints
 * under their own keys. The FireEvent methods reset or record state before raising their event.
 * Notifications wait in a list until an OkayButtonDialog exists, then go through PopupQueue one
 * popup at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The player's progress and settings (kept in PlayerPrefs under the SaveKey names), the build
// flags, the run's values and the game's events.
public class GameState : MonoBehaviour
{
	// Ordinals are relied on: objectives at 29..60 (ObjectivesPanel), flags from 84 (Adventurer).
	public enum SaveKey
	{
		/// <summary>
		/// These 29 names take the implicit values 0 to 28, so SingleScore0's explicit 29 continues
		/// the count; a name added above it would share 29 with SingleScore0.
		/// </summary>
		ObjectiveNone, HighestScore, Coins, LongestRun, MostCoins, TotalDistance, TotalCoins, TotalScore,
		DistanceInCurrentLevel, CurrentLevel, CurrentCharacter, CurrentFlag, CurrentGear0, CurrentGear1,
		GrubCount, TotalGames, TotalJumps, TotalSlides, TotalDoubleJumps, AlligatorPitsJumped, HerculesUsed,
		MegaCoinLevel, CoinMagnetLevel, BoostLevel, CoinValueLevel,
		HatchetCount, HerculesCount, SpiritOfAdventureCount, HeadStartCount,
		// The 32 objectives, in FacebookManager's achievement order
		SingleScore0 = 29, ObjectiveOne = SingleScore0, SingleScore1, SingleScore2, SingleScore3, SingleScore4, SingleScore5, SingleScore6,
		NoPowerUp0, NoPowerUp1, TotalScore0, TotalScore1, TotalCoins0, TotalCoins1, TotalCoins2, TotalCoins3,
		Upgrade0, Upgrade1, Jump, Slide, AllEnvironments, Resurrect, HeadStart, SuperHeadStart, Consumables1, Consumables2,
		SuperResurrect, DoubleJump1, DoubleJump2, AlligatorJump1, AlligatorJump2, GearBought1, GearBought2,
		/// <summary>
		/// Follows GearBought2 (60), so the 32 objectives run from 29 to 60 and this key takes 61.
		/// </summary>
		SuperHeadStartCount, ResurrectCount, SuperChopperCount, SupplyDropsBought,
		Character0, Character1, Character2, Character3, Character4, Character5, Character6, Character7, Character8, Character9,
		CoinCounterfeit, PremiumCounterfeit, TotalGearBought, TotalSoAsBought, TotalIAPs,
		IsLikedOnFacebook, LikedF84GamesOnFacebook, AppStarts, LaunchCount,
		// The flags, in FacebookManager's purchase order (Adventurer.ParachuteTextures)
		FlagDefault = 84, FlagAustralia, FlagCanada, FlagChina, FlagDenmark, FlagFrance, FlagGermany, FlagGreece, FlagIreland,
		FlagItaly, FlagMexico, FlagNewZealand, FlagRussia, FlagSpain, FlagSwitzerland, FlagUK, FlagUSA,
		// The gear, in StoreItem.Gear order (SaveKeyStoreItemMap)
		GearCoinCounter, GearConstructionHat, GearHikingBoots, GearToboggan, GearFlare, GearGPS, GearMiningCart,
		GearKayak, GearTreasureMap, GearMarathonNumber, GearRocketShoes, GearSquirrelSuit, GearRib,
		/// <summary>
		/// Saved values are looked up by name, not by number, so renaming a key loses its saved
		/// value. Only CurrentFlag (stored as an int) and the index arithmetic below depend on the
		/// ordinals.
		/// </summary>
		TargetLaunchCountForRate, MusicVolume, SoundVolume, Sensitivity, IsTutorialActive, ZenModeActive,
		AreFriendMarkersActive, AreNotificationsEnabled, LastTimeExited, LastRibMinigamePlayTime, VungleRewardTimes,
		FSStartTime, FSSoldOut, FSPopupDisplayed, FSPremiumCurrency, FSIAP, FSReferenceString, FSPercentage, FSTimeSlot,
		DRConsecutiveRewards, DRLastRewardTime, DRNextRewardReference
	}
	
	/// <summary>
	/// The names build localization keys in NotificationText, for example
	/// "Notification.GearNote.Title", so renaming one changes which text it shows.
	/// </summary>
	public enum GameNotification
	{
		GearNote, TwitterNote, UpdateNote, MogaControllerDisconnected, IAPErrorNote, IAPPurchaseFailNote,
		IAPPurchaseSuccessNote, MaxVideosWatchedNote, VideoUnavailableNote
	}
	
	/// <summary>
	/// Bounds GetNextObjective's scan: ObjectiveOne (29) plus 32 stops after 60.
	/// </summary>
	public const int ObjectiveCount = 32;
	/// <summary>
	/// The hours that must pass after a rib minigame is started before it can be played again (see
	/// RibMinigameWait).
	/// </summary>
	private const double RibMinigameWaitHours = 24.0;
	
	// Build flags, set by the start
	public static bool FACEBOOK;
	public static bool NOOK;
	public static bool AMAZON;
	public static bool OUYA;
	public static bool ANDROID_FORTUMO_BILLING;
	
	public delegate void GameEventHandler();
	/// <summary>
	/// Static, so subscribers are not tied to any GameState object; each event is null while
	/// nothing is subscribed.
	/// </summary>
	public static event GameEventHandler StartNewGame;
	public static event GameEventHandler GameOver;
	public static event GameEventHandler OnMenuEntered;
	public static event GameEventHandler StartRibMinigame;
	
	private static GameState instance;
	public static GameState Instance
	{
		get
		{
			if(instance == null)
			{
				// Lazy creation: the first access makes a GameObject and loads it. Each creation
				// runs Load, which counts one app start.
				instance = new GameObject("GameState").AddComponent<GameState>();
				instance.Load();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Cleared by FireEventStartNewGame, so it holds only objectives earned during the current run.
	/// </summary>
	private List<SaveKey> objectivesLastEarned = new List<SaveKey>();
	private List<GameNotification> pendingNotifications = new List<GameNotification>();
	/// <summary>
	/// Not saved; every new GameState starts with it set to true.
	/// </summary>
	private bool isRibBuyable = true;
	
	private void Load()
	{
		// A missing CurrentLevel key marks a first run, which writes the starting values. Keys not
		// set here read as 0, false or null through the getters below.
		if(!PlayerPrefs.HasKey(Name(SaveKey.CurrentLevel)))
		{
			CurrentLevel = 1;
			SetBool(SaveKey.Character0, true);
			SetBool(SaveKey.FlagDefault, true);
			CurrentFlag = SaveKey.FlagDefault;
			MusicVolume = 1.0f;
			SoundVolume = 1.0f;
			Sensitivity = 0.5f;
			IsTutorialActive = true;
			AreFriendMarkersActive = true;
			AreNotificationsEnabled = true;
			TargetLaunchCountForRate = 3;
		}
		// GetInt gives 0 for a key that was never set, so the first run stores 1.
		AppStarts++;
	}
	
	#region Events
	public static void FireEventStartNewGame()
	{
		// The run values are zeroed before the event is raised, so handlers such as score counters
		// start from zero.
		Instance.CurrentScore = 0;
		Instance.CurrentDistance = 0;
		Instance.CurrentCoins = 0;
		Instance.objectivesLastEarned.Clear();
		if(StartNewGame != null)
		{
			StartNewGame();
		}
	}
	
	public static void FireEventGameOver()
	{
		if(GameOver != null)
		{
			GameOver();
		}
	}
	
	public static void FireEventMenuEntered()
	{
		if(OnMenuEntered != null)
		{
			OnMenuEntered();
		}
	}
	
	public static void FireEventStartRibMinigame()
	{
		// The start time is stored as ticks, as a string through SetLong, and flushed before
		// handlers run; RibMinigameWait measures the 24 hours from it.
		Instance.SetLong(SaveKey.LastRibMinigamePlayTime, DateTime.Now.Ticks);
		Instance.WriteSaveDataToMemCard();
		if(StartRibMinigame != null)
		{
			StartRibMinigame();
		}
	}
	#endregion
	
	#region Save data
	// The name a key is saved and looked up under (ObjectiveOne is another name of SingleScore0)
	private static string Name(SaveKey key)
	{
		// ObjectiveOne has the same value as SingleScore0, so this comparison also matches
		// ObjectiveOne. Both are pinned to "SingleScore0", because ToString of a value shared by
		// two names is not guaranteed to give a particular one.
		return key == SaveKey.SingleScore0 ? "SingleScore0" : key.ToString();
	}
	
	public int GetInt(SaveKey key)
	{
		// PlayerPrefs returns 0 for a key that was never set.
		return PlayerPrefs.GetInt(Name(key));
	}
	
	public void SetInt(SaveKey key, int value)
	{
		PlayerPrefs.SetInt(Name(key), value);
	}
	
	public bool GetBool(SaveKey key, bool defaultValue = false)
	{
		// A never-set key gives defaultValue; any stored nonzero int reads as true.
		return PlayerPrefs.GetInt(Name(key), defaultValue ? 1 : 0) != 0;
	}
	
	public void SetBool(SaveKey key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}
	
	public long GetLong(SaveKey key)
	{
		// PlayerPrefs holds only ints, floats and strings, so longs are kept as decimal text. A
		// never-set key reads 0, and text that is not a number makes long.Parse throw.
		string value = GetString(key);
		return value == null ? 0 : long.Parse(value);
	}
	
	public void SetLong(SaveKey key, long value)
	{
		SetString(key, value.ToString());
	}
	
	// Null when the key was never set
	public string GetString(SaveKey key)
	{
		// HasKey tells a never-set key (null) apart from a stored empty string.
		return PlayerPrefs.HasKey(Name(key)) ? PlayerPrefs.GetString(Name(key)) : null;
	}
	
	public void SetString(SaveKey key, string value)
	{
		PlayerPrefs.SetString(Name(key), value);
	}
	
	private float GetFloat(SaveKey key)
	{
		return PlayerPrefs.GetFloat(Name(key));
	}
	
	private void SetFloat(SaveKey key, float value)
	{
		PlayerPrefs.SetFloat(Name(key), value);
	}
	
	public void WriteSaveDataToMemCard()
	{
		// Writes pending PlayerPrefs changes to storage; the setters above only change them in
		// memory until this or Unity's own save on quit.
		PlayerPrefs.Save();
		// The Facebook build keeps the progress on the game server
		if(FACEBOOK && FacebookManager.Instance != null)
		{
			FacebookManager.Instance.GetNonce(FacebookManager.Instance.SavePlayerInfo);
		}
	}
	#endregion
	
	#region Progress
	/// <summary>
	/// Totals kept as longs (strings in PlayerPrefs) so they can grow past the int range.
	/// </summary>
	public long Coins { get { return GetLong(SaveKey.Coins); } set { SetLong(SaveKey.Coins, value); } }
	public long TotalCoins { get { return GetLong(SaveKey.TotalCoins); } set { SetLong(SaveKey.TotalCoins, value); } }
	public long MostCoins { get { return GetLong(SaveKey.MostCoins); } set { SetLong(SaveKey.MostCoins, value); } }
	public long LongestRun { get { return GetLong(SaveKey.LongestRun); } set { SetLong(SaveKey.LongestRun, value); } }
	public long TotalDistance { get { return GetLong(SaveKey.TotalDistance); } set { SetLong(SaveKey.TotalDistance, value); } }
	public long HighestScore { get { return GetLong(SaveKey.HighestScore); } set { SetLong(SaveKey.HighestScore, value); } }
	public long TotalScore { get { return GetLong(SaveKey.TotalScore); } set { SetLong(SaveKey.TotalScore, value); } }
	public long DistanceInCurrentLevel { get { return GetLong(SaveKey.DistanceInCurrentLevel); } set { SetLong(SaveKey.DistanceInCurrentLevel, value); } }
	public int CurrentLevel { get { return GetInt(SaveKey.CurrentLevel); } set { SetInt(SaveKey.CurrentLevel, value); } }
	public int GrubCount { get { return GetInt(SaveKey.GrubCount); } set { SetInt(SaveKey.GrubCount, value); } }
	public int TotalGames { get { return GetInt(SaveKey.TotalGames); } set { SetInt(SaveKey.TotalGames, value); } }
	public int TotalJumps { get { return GetInt(SaveKey.TotalJumps); } set { SetInt(SaveKey.TotalJumps, value); } }
	public int TotalSlides { get { return GetInt(SaveKey.TotalSlides); } set { SetInt(SaveKey.TotalSlides, value); } }
	public int DoubleJumpCount { get { return GetInt(SaveKey.TotalDoubleJumps); } set { SetInt(SaveKey.TotalDoubleJumps, value); } }
	public int TotalGatorsJumped { get { return GetInt(SaveKey.AlligatorPitsJumped); } set { SetInt(SaveKey.AlligatorPitsJumped, value); } }
	public int TotalHerculesUsed { get { return GetInt(SaveKey.HerculesUsed); } set { SetInt(SaveKey.HerculesUsed, value); } }
	public int TotalGearBought { get { return GetInt(SaveKey.TotalGearBought); } set { SetInt(SaveKey.TotalGearBought, value); } }
	public int TotalSoAsBought { get { return GetInt(SaveKey.TotalSoAsBought); } set { SetInt(SaveKey.TotalSoAsBought, value); } }
	public int TotalIAPs { get { return GetInt(SaveKey.TotalIAPs); } set { SetInt(SaveKey.TotalIAPs, value); } }
	public bool hasPlayed { get { return TotalGames > 0; } }
	#endregion
	
	#region Characters, flags, gear and items
	public int CurrentCharacter { get { return GetInt(SaveKey.CurrentCharacter); } set { SetInt(SaveKey.CurrentCharacter, value); } }
	/// <summary>
	/// Stored as the enum's int value, so the flag ordinals from 84 must stay fixed; a save missing
	/// this key reads 0, which is ObjectiveNone.
	/// </summary>
	public SaveKey CurrentFlag { get { return (SaveKey)GetInt(SaveKey.CurrentFlag); } set { SetInt(SaveKey.CurrentFlag, (int)value); } }
	public int MegaCoinLevel { get { return GetInt(SaveKey.MegaCoinLevel); } set { SetInt(SaveKey.MegaCoinLevel, value); } }
	public int CoinMagnetLevel { get { return GetInt(SaveKey.CoinMagnetLevel); } set { SetInt(SaveKey.CoinMagnetLevel, value); } }
	public int BoostLevel { get { return GetInt(SaveKey.BoostLevel); } set { SetInt(SaveKey.BoostLevel, value); } }
	public int CoinValueLevel { get { return GetInt(SaveKey.CoinValueLevel); } set { SetInt(SaveKey.CoinValueLevel, value); } }
	public int HatchetCount { get { return GetInt(SaveKey.HatchetCount); } set { SetInt(SaveKey.HatchetCount, value); } }
	public int HerculesCount { get { return GetInt(SaveKey.HerculesCount); } set { SetInt(SaveKey.HerculesCount, value); } }
	public int SpiritOfAdventureCount { get { return GetInt(SaveKey.SpiritOfAdventureCount); } set { SetInt(SaveKey.SpiritOfAdventureCount, value); } }
	public int HeadStartCount { get { return GetInt(SaveKey.HeadStartCount); } set { SetInt(SaveKey.HeadStartCount, value); } }
	public int SuperHeadStartCount { get { return GetInt(SaveKey.SuperHeadStartCount); } set { SetInt(SaveKey.SuperHeadStartCount, value); } }
	public int ResurrectCount { get { return GetInt(SaveKey.ResurrectCount); } set { SetInt(SaveKey.ResurrectCount, value); } }
	public int SuperChopperCount { get { return GetInt(SaveKey.SuperChopperCount); } set { SetInt(SaveKey.SuperChopperCount, value); } }
	public bool CoinCounterfeit { get { return GetBool(SaveKey.CoinCounterfeit); } set { SetBool(SaveKey.CoinCounterfeit, value); } }
	public bool PremiumCounterfeit { get { return GetBool(SaveKey.PremiumCounterfeit); } set { SetBool(SaveKey.PremiumCounterfeit, value); } }
	public bool IsLikedOnFacebook { get { return GetBool(SaveKey.IsLikedOnFacebook); } set { SetBool(SaveKey.IsLikedOnFacebook, value); } }
	public bool LikedF84GamesOnFacebook { get { return GetBool(SaveKey.LikedF84GamesOnFacebook); } set { SetBool(SaveKey.LikedF84GamesOnFacebook, value); } }
	/// <summary>
	/// Read-only here; owning the rib is the bool saved under the GearRib key.
	/// </summary>
	public bool HasRib { get { return GetBool(SaveKey.GearRib); } }
	public bool IsRibBuyable { get { return isRibBuyable; } set { isRibBuyable = value; } }
	
	public static int GetCharacterIndex(SaveKey key)
	{
		// Enum subtraction gives the offset: Character3 (68) minus Character0 (65) is 3.
		return key - SaveKey.Character0;
	}
	
	public StoreItem.Gear GetGearAtIndex(int index)
	{
		// Index 0 reads CurrentGear0 (12) and 1 reads CurrentGear1 (13); other indices land on
		// unrelated keys, such as 2 on GrubCount. An empty slot reads as gear value 0.
		return (StoreItem.Gear)GetInt(SaveKey.CurrentGear0 + index);
	}
	
	public void SetGearAtIndex(int index, StoreItem.Gear gear)
	{
		SetInt(SaveKey.CurrentGear0 + index, (int)gear);
	}
	
	public bool IsGearEquipped(StoreItem.Gear gear)
	{
		// The player has two gear slots, so equipped means being in either one.
		return GetGearAtIndex(0) == gear || GetGearAtIndex(1) == gear;
	}
	#endregion
	
	#region Settings
	public string Version { get { return "1.4"; } }
	/// <summary>
	/// GetFloat gives 0 for a never-set key; Load writes 1, 1 and 0.5 for these on a first run.
	/// </summary>
	public float MusicVolume { get { return GetFloat(SaveKey.MusicVolume); } set { SetFloat(SaveKey.MusicVolume, value); } }
	public float SoundVolume { get { return GetFloat(SaveKey.SoundVolume); } set { SetFloat(SaveKey.SoundVolume, value); } }
	public float Sensitivity { get { return GetFloat(SaveKey.Sensitivity); } set { SetFloat(SaveKey.Sensitivity, value); } }
	public bool IsTutorialActive { get { return GetBool(SaveKey.IsTutorialActive); } set { SetBool(SaveKey.IsTutorialActive, value); } }
	public bool ZenModeActive { get { return GetBool(SaveKey.ZenModeActive); } set { SetBool(SaveKey.ZenModeActive, value); } }
	public bool AreFriendMarkersActive { get { return GetBool(SaveKey.AreFriendMarkersActive); } set { SetBool(SaveKey.AreFriendMarkersActive, value); } }
	public bool AreNotificationsEnabled { get { return GetBool(SaveKey.AreNotificationsEnabled); } set { SetBool(SaveKey.AreNotificationsEnabled, value); } }
	public int AppStarts { get { return GetInt(SaveKey.AppStarts); } set { SetInt(SaveKey.AppStarts, value); } }
	public int LaunchCount { get { return GetInt(SaveKey.LaunchCount); } set { SetInt(SaveKey.LaunchCount, value); } }
	public int TargetLaunchCountForRate { get { return GetInt(SaveKey.TargetLaunchCountForRate); } set { SetInt(SaveKey.TargetLaunchCountForRate, value); } }
	#endregion
	
	#region Flash sale and daily reward
	/// <summary>
	/// The string values read null until first set.
	/// </summary>
	public string FSStartTime { get { return GetString(SaveKey.FSStartTime); } set { SetString(SaveKey.FSStartTime, value); } }
	public bool FSSoldOut { get { return GetBool(SaveKey.FSSoldOut); } set { SetBool(SaveKey.FSSoldOut, value); } }
	public bool FSPopupDisplayed { get { return GetBool(SaveKey.FSPopupDisplayed); } set { SetBool(SaveKey.FSPopupDisplayed, value); } }
	public bool FSPremiumCurrency { get { return GetBool(SaveKey.FSPremiumCurrency); } set { SetBool(SaveKey.FSPremiumCurrency, value); } }
	public bool FSIAP { get { return GetBool(SaveKey.FSIAP); } set { SetBool(SaveKey.FSIAP, value); } }
	public string FSReferenceString { get { return GetString(SaveKey.FSReferenceString); } set { SetString(SaveKey.FSReferenceString, value); } }
	public float FSPercentage { get { return GetFloat(SaveKey.FSPercentage); } set { SetFloat(SaveKey.FSPercentage, value); } }
	public int FSTimeSlot { get { return GetInt(SaveKey.FSTimeSlot); } set { SetInt(SaveKey.FSTimeSlot, value); } }
	public int DRConsecutiveRewards { get { return GetInt(SaveKey.DRConsecutiveRewards); } set { SetInt(SaveKey.DRConsecutiveRewards, value); } }
	public string DRLastRewardTime { get { return GetString(SaveKey.DRLastRewardTime); } set { SetString(SaveKey.DRLastRewardTime, value); } }
	public string DRNextRewardReference { get { return GetString(SaveKey.DRNextRewardReference); } set { SetString(SaveKey.DRNextRewardReference, value); } }
	#endregion
	
	#region The run
	/// <summary>
	/// Kept only in memory for the current run and zeroed by FireEventStartNewGame.
	/// </summary>
	public long CurrentScore { get; set; }
	public long CurrentDistance { get; set; }
	public int CurrentCoins { get; set; }
	#endregion
	
	#region Objectives
	// The objectives earned since the run started
	public List<SaveKey> ObjectivesLastEarned { get { return objectivesLastEarned; } }
	
	public bool GetIsObjectiveEarned(SaveKey key)
	{
		return GetBool(key);
	}
	
	public void SetIsObjectiveEarned(SaveKey key, bool earned)
	{
		// Recorded only on a false-to-true change, so calling again for an earned objective adds
		// no duplicate; setting false does not remove it from the list.
		if(earned && !GetBool(key))
		{
			objectivesLastEarned.Add(key);
		}
		SetBool(key, earned);
	}
	
	public SaveKey GetNextObjective()
	{
		// Scans 29 to 60 in order and returns the first unearned key. If SingleScore0 to
		// SingleScore2 are earned, it returns SingleScore3; if all 32 are earned, ObjectiveNone.
		for(SaveKey key = SaveKey.ObjectiveOne; key < SaveKey.ObjectiveOne + ObjectiveCount; key++)
		{
			if(!GetBool(key))
			{
				return key;
			}
		}
		return SaveKey.ObjectiveNone;
	}
	
	public string GetObjectiveTitle(SaveKey key)
	{
		// Goes through Name, so ObjectiveOne and SingleScore0 both give
		// "Objective.SingleScore0.Title".
		return Localization.instance.Get("Objective." + Name(key) + ".Title");
	}
	
	public string GetObjectiveDescription(SaveKey key)
	{
		return Localization.instance.Get("Objective." + Name(key) + ".Description");
	}
	
	// Index into ObjectiveItem.Icons: 0 is the locked icon, 1 the objective's badge
	public int GetObjectiveIconIndex(SaveKey key)
	{
		// Every key gets index 1, whatever it is and whether or not it is earned.
		return 1;
	}
	#endregion
	
	#region Rib minigame
	private TimeSpan RibMinigameWait
	{
		// Last start plus 24 hours, minus now. Started at 10:00 and now 16:30 leaves 17:30. Never
		// played reads 0 ticks (year 1), so the wait is hugely negative.
		get { return new DateTime(GetLong(SaveKey.LastRibMinigamePlayTime)).AddHours(RibMinigameWaitHours) - DateTime.Now; }
	}
	
	public bool IsRibMinigameAvailable()
	{
		// Available once the wait has run out, and also on a save that never recorded a play.
		return RibMinigameWait.Ticks <= 0;
	}
	
	// The wait until the rib minigame can be played again
	public string FormattedLastRibMinigamePlayTime
	{
		get
		{
			TimeSpan wait = RibMinigameWait;
			// Hours come from TotalHours, so they are not cut at a day: a wait of 17 h 30 min 5 s
			// shows "17:30:05"; an available minigame shows an empty string.
			return wait.Ticks <= 0 ? string.Empty : string.Format("{0:00}:{1:00}:{2:00}", (int)wait.TotalHours, wait.Minutes, wait.Seconds);
		}
	}
	#endregion
	
	#region Notifications
	public void DisplayInGameNotification(GameNotification notification)
	{
		// Queued first, so a notification raised before any dialog exists is kept for a later
		// CheckForNotification.
		pendingNotifications.Add(notification);
		CheckForNotification();
	}
	
	// Shows, one at a time, the notifications that could not be shown yet
	public void CheckForNotification()
	{
		// With no dialog yet, the pending notifications stay listed until a later call finds one.
		if(OkayButtonDialog.Instance == null)
		{
			return;
		}
		foreach(GameNotification notification in pendingNotifications)
		{
			// Each notification is handed to PopupQueue with this object and the name of the
			// method that shows it; the list is then emptied, so each is handed over only once.
			PopupQueue.addToQueue(this, "ShowNotification", notification);
		}
		pendingNotifications.Clear();
	}
	
	private void ShowNotification(GameNotification notification)
	{
		// The dialog gets OnNotificationClosed by name; that method raises PopupQueue's
		// popup-removed event.
		OkayButtonDialog.Instance.Show(NotificationText(notification, ".Title"), NotificationText(notification, ".Text"), this, "OnNotificationClosed");
	}
	
	private void OnNotificationClosed()
	{
		PopupQueue.FireEventPopupRemoved();
	}
	
	private string NotificationText(GameNotification notification, string part)
	{
		// Builds the key from the enum name, for example "Notification.IAPErrorNote.Text".
		return Localization.instance.Get("Notification." + notification + part);
	}
	#endregion
}
